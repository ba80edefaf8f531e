/*
 * Holds the dashboard's time-range choice: a preset or custom entry in TimeInfoVMs, a live toggle,
 * and an absolute range edited in a popup. The constructor adds a custom entry when a valid stored
 * UTC range is given, and selects it if the incoming selection is absolute. Changing the selection
 * or the live flag raises SelectionChanged and sends SavePropertyMessage through
 * WeakReferenceMessenger. The absolute range is kept twice in local time. AbsoluteTimeRangeLocal
 * is the popup's working copy and savedAbsoluteTimeRangeLocal is the applied one. Apply copies
 * working to saved and replaces the custom entry; Cancel copies saved back to working.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Messages;
using Telvonex.EventExplorer.Dashboard.ViewModels.Time;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.OptimizerCommon.UI.Wpf.Controls;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels
{
    internal class TimeSelectionViewModel : ObservableObject
    {
        /// <summary>
        /// Length of the fallback custom range, which ends at the current time when nothing has
        /// been saved.
        /// </summary>
        private const int DefaultAbsoluteRangeHours = 24;

        private bool isLiveSelected;
        private TimeInfoViewModel selectedTimeInfoVM = TimeInfoViewModel.Default;
        private string currentTimeRange;
        private bool isTimeRangeSelectionEnabled;
        private bool isLiveToggleEnabled;
        private TimeRange savedAbsoluteTimeRangeLocal;
        private TimeRange absoluteTimeRangeLocal;
        private bool isTimeRangePopupOpen;
        /// <summary>
        /// The custom entry currently in TimeInfoVMs; it stays null until a stored range is loaded
        /// or a range is applied.
        /// </summary>
        private TimeInfoViewModel customTimeInfoVM;

        /// <summary>
        /// Initializes a <see cref="TimeSelectionViewModel"/> instance.
        /// </summary>
        /// <param name="selectedTimeInfoVM">Selected time info.</param>
        /// <param name="isLiveSelected">True if live is selected.</param>
        /// <param name="absoluteTimeRangeFromUtc">Custom range start time in UTC.</param>
        /// <param name="absoluteTimeRangeToUtc">Custom range end time in UTC.</param>
        public TimeSelectionViewModel(TimeInfoViewModel selectedTimeInfoVM, bool isLiveSelected, DateTime? absoluteTimeRangeFromUtc = null, DateTime? absoluteTimeRangeToUtc = null)
        {
            // A selection is required; null throws at once.
            this.selectedTimeInfoVM = selectedTimeInfoVM ?? throw new ArgumentNullException((nameof(selectedTimeInfoVM)));
            this.isLiveSelected = isLiveSelected;
            // The global options are copied into a new collection, so adding and removing the
            // custom entry leaves the shared option list unchanged.
            TimeInfoVMs = new(TimeInfoViewModel.GlobalOptions);
            CommandItems = new(new[]
            {
                new CommandListItem(Properties.Resources.DashboardSpecifyCustomTimeRange, new RelayCommand(OpenCustomTimeRangeDialog))
            });

            if (TryGetValidAbsoluteRange(absoluteTimeRangeFromUtc, absoluteTimeRangeToUtc, out TimeRange rangeLocal))
            {
                savedAbsoluteTimeRangeLocal = rangeLocal;
                absoluteTimeRangeLocal = rangeLocal;
                customTimeInfoVM = TimeInfoViewModel.CreateCustom(savedAbsoluteTimeRangeLocal, BuildCustomDisplayName(savedAbsoluteTimeRangeLocal));
                TimeInfoVMs.Add(customTimeInfoVM);
                // An incoming absolute selection is swapped for the rebuilt custom entry so the
                // selected item is the one in the list. With an invalid stored range it is kept,
                // and GenerateSelectedTimeInfo seeds a 24-hour range.
                if (this.selectedTimeInfoVM.Kind == TimeRangeKind.Absolute)
                {
                    this.selectedTimeInfoVM = customTimeInfoVM;
                }
            }
        }

        public event EventHandler SelectionChanged;

        public TimeInfoViewModel SelectedTimeInfoVM
        {
            get => selectedTimeInfoVM;
            set
            {
                // Notifications, SelectionChanged and the save message happen only when the value
                // actually changes.
                if (SetProperty(ref selectedTimeInfoVM, value))
                {
                    OnPropertyChanged(nameof(CurrentTimeRange));
                    OnPropertyChanged(nameof(IsLiveToggleEnabled));
                    SelectionChanged?.Invoke(this, EventArgs.Empty);

                    // The kind is persisted as its integer value under the key "TimeRangeKind".
                    WeakReferenceMessenger.Default.Send(new SavePropertyMessage(nameof(TimeRangeKind), (int)selectedTimeInfoVM.Kind));
                }
            }
        }

        /// <summary>
        /// Live applies only when the user chose it and the toggle is enabled.
        /// </summary>
        public bool IsLive => IsLiveSelected && IsLiveToggleEnabled;

        public bool IsLiveSelected
        {
            get => isLiveSelected;
            set
            {
                if (SetProperty(ref isLiveSelected, value))
                {
                    SelectionChanged?.Invoke(this, EventArgs.Empty);
                    WeakReferenceMessenger.Default.Send(new SavePropertyMessage(nameof(IsLive), isLiveSelected));
                }
            }
        }

        public bool IsLiveToggleEnabled
        {
            get => isLiveToggleEnabled;
            set => SetProperty(ref isLiveToggleEnabled, value);
        }

        public ObservableCollection<TimeInfoViewModel> TimeInfoVMs { get; }

        public ObservableCollection<CommandListItem> CommandItems { get; }

        public string CurrentTimeRange
        {
            get => currentTimeRange;
            set => SetProperty(ref currentTimeRange, value);
        }

        public bool IsTimeRangePopupOpen
        {
            get => isTimeRangePopupOpen;
            set => SetProperty(ref isTimeRangePopupOpen, value);
        }

        public TimeRange AbsoluteTimeRangeLocal
        {
            get => absoluteTimeRangeLocal;
            set => SetProperty(ref absoluteTimeRangeLocal, value);
        }

        public bool IsTimeRangeSelectionEnabled
        {
            get => isTimeRangeSelectionEnabled;
            set => SetProperty(ref isTimeRangeSelectionEnabled, value);
        }

        public TimeInfo GenerateSelectedTimeInfo()
        {
            // Absolute selections use the saved copy, not the popup's working copy, so unapplied
            // edits never reach the dashboard; an empty saved range is first seeded with the
            // default.
            if (SelectedTimeInfoVM?.Kind == TimeRangeKind.Absolute)
            {
                EnsureCustomAbsoluteTimeRangeInitialized();

                TimeRange rangeUtc = new(savedAbsoluteTimeRangeLocal.From.ToUniversalTime(), savedAbsoluteTimeRangeLocal.To.ToUniversalTime());
                return new TimeInfo(new TimeRangeCollection(rangeUtc), false);
            }

            return SelectedTimeInfoVM.GenerateTimeInfo();
        }

        public void ApplyAndSelectAbsoluteTimeRange()
        {
            // The working copy becomes the applied range.
            savedAbsoluteTimeRangeLocal = AbsoluteTimeRangeLocal;

            var previousCustomTimeInfoVM = customTimeInfoVM;
            var replacedCustomTimeInfoVM = TimeInfoViewModel.CreateCustom(savedAbsoluteTimeRangeLocal, BuildCustomDisplayName(savedAbsoluteTimeRangeLocal));
            // The new entry is added and selected before the old one is removed, so a custom entry
            // stays in the list while the selection moves.
            if (replacedCustomTimeInfoVM != previousCustomTimeInfoVM)
            {
                customTimeInfoVM = replacedCustomTimeInfoVM;
                TimeInfoVMs.Add(customTimeInfoVM);
                SelectedTimeInfoVM = customTimeInfoVM;

                if (previousCustomTimeInfoVM != null)
                {
                    TimeInfoVMs.Remove(previousCustomTimeInfoVM);
                }
            }

            // Covers the case where the new entry compares equal to the old one, keeping that
            // entry selected; SetProperty does nothing if it already is.
            SelectedTimeInfoVM = customTimeInfoVM;
            PersistCustomAbsoluteRange();
            IsTimeRangePopupOpen = false;
        }

        public void CancelAbsoluteTimeRange()
        {
            // Discards popup edits by restoring the applied range.
            AbsoluteTimeRangeLocal = savedAbsoluteTimeRangeLocal;
            IsTimeRangePopupOpen = false;
        }

        [System.ComponentModel.Localizable(false)]
        public void UpdateTimeRangeLabel()
        {
            var range = GenerateSelectedTimeInfo().TimeRanges;
            // Uses the current culture's short date (d) and short time (t) for both ends, joined
            // by an en dash.
            CurrentTimeRange = string.Format("{0:d} ", range.From.ToLocalTime()) +
                               string.Format("{0:t} – ", range.From.ToLocalTime()) +
                               string.Format("{0:d} ", range.To.ToLocalTime()) +
                               string.Format("{0:t}", range.To.ToLocalTime());
        }

        /// <summary>
        /// The popup opens on the applied range, seeded first if none exists.
        /// </summary>
        private void OpenCustomTimeRangeDialog()
        {
            try
            {
                EnsureCustomAbsoluteTimeRangeInitialized();
                AbsoluteTimeRangeLocal = savedAbsoluteTimeRangeLocal;
                IsTimeRangePopupOpen = true;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private string BuildCustomDisplayName(TimeRange rangeLocal)
        {
            // Days, Hours and Minutes are components, not totals. A range of 1 day 2 h 30 min
            // gives the singular day text, hours with 2 and minutes with 30, joined with ", ".
            // Zero parts are dropped, seconds are ignored, and a range under a minute gives empty
            // duration text.
            var duration = rangeLocal.Duration;
            var durationParts = new List<string>
            {
                duration.Days > 1
                    ? string.Format(Properties.Resources.DashboardTimeRangeCustomizationDays, duration.Days)
                    : duration.Days == 1
                        ? Properties.Resources.DashboardTimeRangeCustomizationDay
                        : null,
                duration.Hours > 1
                    ? string.Format(Properties.Resources.DashboardTimeRangeCustomizationHours, duration.Hours)
                    : duration.Hours == 1
                        ? Properties.Resources.DashboardTimeRangeCustomizationHour
                        : null,
                duration.Minutes > 1
                    ? string.Format(Properties.Resources.DashboardTimeRangeCustomizationMinutes, duration.Minutes)
                    : duration.Minutes == 1
                        ? Properties.Resources.DashboardTimeRangeCustomizationMinute
                        : null,
            };

            string durationText = string.Join(", ", durationParts.Where(part => part != null));
            return string.Format(Properties.Resources.DashboardCustomTimeRangeDisplay, durationText);
        }

        private void EnsureCustomAbsoluteTimeRangeInitialized()
        {
            // An already saved range is kept; otherwise the last 24 hours up to now in local time
            // are used.
            if (!savedAbsoluteTimeRangeLocal.IsEmpty)
            {
                return;
            }

            DateTime endLocal = DateTime.Now;
            savedAbsoluteTimeRangeLocal = new TimeRange(endLocal.AddHours(-DefaultAbsoluteRangeHours), endLocal);
        }

        private void PersistCustomAbsoluteRange()
        {
            // Both bounds are stored as UTC ticks so the saved values do not depend on the local
            // time zone.
            WeakReferenceMessenger.Default.Send(new SavePropertyMessage(
                "AbsoluteTimeRangeFromUtcTicks",
                savedAbsoluteTimeRangeLocal.From.ToUniversalTime().Ticks));
            WeakReferenceMessenger.Default.Send(new SavePropertyMessage(
                "AbsoluteTimeRangeToUtcTicks",
                savedAbsoluteTimeRangeLocal.To.ToUniversalTime().Ticks));
        }

        private bool TryGetValidAbsoluteRange(DateTime? fromUtc, DateTime? toUtc, out TimeRange rangeLocal)
        {
            rangeLocal = TimeRange.Empty;
            // Either bound missing, or the start after the end, rejects the range and leaves it
            // Empty; equal bounds are accepted.
            if (fromUtc == null || toUtc == null || fromUtc.Value > toUtc.Value)
            {
                return false;
            }

            // Converted to local time because both working copies are kept in local time.
            rangeLocal = new TimeRange(fromUtc.Value.ToLocalTime(), toUtc.Value.ToLocalTime());
            return true;
        }
    }
}
