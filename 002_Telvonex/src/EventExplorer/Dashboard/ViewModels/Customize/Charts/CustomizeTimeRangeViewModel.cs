using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.EventExplorer.Dashboard.ViewModels.Time;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts
{
    /// <summary>
    /// View model for the panel that lets the user choose the time range of the selected template.
    /// </summary>
    internal class CustomizeTimeRangeViewModel: ObservableObject
    {
        #region Private properties
        
        private TimeInfoViewModel selectedTimeInfoVM;
        private Telvonex.OptimizerCommon.Util.Data.TimeRange absoluteTimeRangeLocal;
        private Telvonex.OptimizerCommon.Util.Data.TimeRange savedAbsoluteTimeRangeLocal;
        private bool isTimeRangePopupOpen;
        private bool isActive;
        #endregion

        #region Constructors and initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="templateVM">The ChartTemplateViewModel for the Template currently being edited.</param>
        /// <param name="chartDescription">The ChartDescription for the Template currently being edited.</param>
        public CustomizeTimeRangeViewModel(
            ChartTemplateViewModel templateVM,
            ChartDescription chartDescription)
        {
            //Create collection of the time info view models
            TimeInfoVMs = TimeInfoViewModel.ChartOptions.ToList();

            // Only the first saved time range is considered; any further items are ignored.
            var timeRange = chartDescription.TimeRanges?.Items?.FirstOrDefault();
            var kind = timeRange?.KindDescription.Kind ?? Data.TimeRangeKind.None;

            //If the saved time kind indicates another kind than those supported by this UI, fall back to the default UI kind instead.
            if (!TimeInfoVMs.Any(s => s.Kind == kind))
                kind = Data.TimeRangeKind.None;

            //Select the initial time info
            this.selectedTimeInfoVM = TimeInfoVMs.First(tr => tr.Kind == kind);

            //Initialize the properties
            IsActive               = this.selectedTimeInfoVM.Kind != Data.TimeRangeKind.None;

            //If the saved time info is the absolute option, create the absolute time range
            if(kind == Data.TimeRangeKind.Absolute)
            {
                // An Absolute entry missing either bound leaves AbsoluteTimeRangeLocal at its
                // default value. IsAbsolute is still true in that case.
                if (timeRange.AbsoluteFrom != null)
                    if (timeRange.AbsoluteTo != null)
                    {
                        // Bounds are stored as UTC and shown in local time; TimeRangeDescription
                        // converts them back with ToUniversalTime.
                        AbsoluteTimeRangeLocal = new Telvonex.OptimizerCommon.Util.Data.TimeRange(
                           timeRange.AbsoluteFrom.Value.ToLocalTime(),
                           timeRange.AbsoluteTo.Value.ToLocalTime());
                        // This snapshot is what CancelAbsoluteTimeRange restores.
                        savedAbsoluteTimeRangeLocal = AbsoluteTimeRangeLocal;
                    }
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets the view models of all supported times.
        /// </summary>
        public IList<TimeInfoViewModel> TimeInfoVMs { get; }

        /// <summary>
        /// Gets or sets the selected time info view model.
        /// </summary>
        public TimeInfoViewModel SelectedTimeInfoVM
        {
            get => selectedTimeInfoVM;
            set
            {
                if(SetProperty(ref selectedTimeInfoVM, value))
                {
                    // Choosing Absolute always starts from the last 24 hours, replacing any loaded
                    // range. The saved snapshot is untouched, so Cancel restores the loaded range.
                    if(selectedTimeInfoVM.Kind == Data.TimeRangeKind.Absolute)
                    {
                        AbsoluteTimeRangeLocal = new Telvonex.OptimizerCommon.Util.Data.TimeRange(DateTime.Now.AddDays(-1), DateTime.Now);
                        IsTimeRangePopupOpen = true;
                    }
                    // IsAbsolute and IsValid derive from the selection, so they are raised by
                    // hand.
                    OnPropertyChanged(nameof(IsAbsolute));
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        /// <summary>
        /// Gets a flag that indicates if absolute times have been selected.
        /// </summary>
        public bool IsAbsolute => SelectedTimeInfoVM.Kind == Data.TimeRangeKind.Absolute;

        /// <summary>
        /// Gets a flag that indicates if the instance is in a valid state.
        /// </summary>
        public bool IsValid => !IsActive
                                || (SelectedTimeInfoVM != null && SelectedTimeInfoVM.Kind != Data.TimeRangeKind.None);

        /// <summary>
        /// Gets or sets a flag that indicates if a custom time range should be used.
        /// </summary>
        public bool IsActive
        {
            get => isActive;
            set
            {
                try
                {
                    SetProperty(ref isActive, value);
                    // IsValid is raised even when the value did not change; this is harmless but
                    // fires an extra notification.
                    OnPropertyChanged(nameof(IsValid));
                }
                catch(Exception e)
                {
                    Tracker.Instance.TrackException(e);
                }
            }
        }

        /// <summary>
        /// Gets the TimeRangeDescription.
        /// </summary>
        public TimeRangeDescription TimeRangeDescription
        {
            get
            {
                if (!IsActive)
                    return new TimeRangeDescription();
                // For a preset, only the kind is stored; for Absolute, the staged local bounds are
                // converted to UTC.
                if (!IsAbsolute)
                    return new TimeRangeDescription(new TimeRangeKindDescription(SelectedTimeInfoVM.Kind));
                else
                    return new TimeRangeDescription(
                        new OptimizerCommon.Util.Data.TimeRange(
                            AbsoluteTimeRangeLocal.From.ToUniversalTime(),
                            AbsoluteTimeRangeLocal.To.ToUniversalTime()));
            }
        }

        /// <summary>
        /// Gets or sets whether or not the Time Range popup is visible or not.
        /// </summary>
        public bool IsTimeRangePopupOpen
        {
            get => isTimeRangePopupOpen;
            set => SetProperty(ref isTimeRangePopupOpen, value);
        }

        /// <summary>
        /// Gets or sets the local version of the absolute TimeRange.
        /// </summary>
        public Telvonex.OptimizerCommon.Util.Data.TimeRange AbsoluteTimeRangeLocal
        {
            get => absoluteTimeRangeLocal;
            set
            {
                // Both display strings are raised even if SetProperty saw no change.
                SetProperty(ref absoluteTimeRangeLocal, value);
                OnPropertyChanged(nameof(AbsoluteTimeRangeLocalString));
                OnPropertyChanged(nameof(AbsoluteTimeRangeDurationString));
            }
        }

        /// <summary>
        /// Gets the from-to times of the absolute local time range as a string.
        /// </summary>
        public string AbsoluteTimeRangeLocalString
        {
            get
            {
                if (AbsoluteTimeRangeLocal.IsEmpty)
                    return Properties.Resources.DashboardTimeRangeCustomizationEmpty;

                return string.Format("{0} -> {1}", AbsoluteTimeRangeLocal.From, AbsoluteTimeRangeLocal.To);
            }
        }

        /// <summary>
        /// Gets the duration of the absolute local time range as a string.
        /// </summary>
        public string AbsoluteTimeRangeDurationString
        {
            get
            {
                if (AbsoluteTimeRangeLocal.IsEmpty)
                    return string.Empty;

                // Each unit is shown only when nonzero, using the singular resource for exactly 1.
                // For example, 1 day 2 hours 0 minutes gives the Day and Hours parts joined by ",
                // ".
                var duration = AbsoluteTimeRangeLocal.Duration;
                // The Days, Hours and Minutes components are used, so seconds are dropped; a
                // 30-second range yields an empty string.
                var parts = new string[] { duration.Days > 1 ? string.Format(Telvonex.EventExplorer.Properties.Resources.DashboardTimeRangeCustomizationDays, duration.Days) :
                                                        (duration.Days == 1 ? Telvonex.EventExplorer.Properties.Resources.DashboardTimeRangeCustomizationDay : null),
                                     duration.Hours > 1 ? string.Format(Telvonex.EventExplorer.Properties.Resources.DashboardTimeRangeCustomizationHours, duration.Hours) :
                                                        (duration.Hours == 1 ? Telvonex.EventExplorer.Properties.Resources.DashboardTimeRangeCustomizationHour : null),
                                     duration.Minutes > 1 ? string.Format(Telvonex.EventExplorer.Properties.Resources.DashboardTimeRangeCustomizationMinutes, duration.Minutes) :
                                                        (duration.Minutes == 1 ? Telvonex.EventExplorer.Properties.Resources.DashboardTimeRangeCustomizationMinute : null)
                };

                return string.Join(", ", parts.Where(part => part != null));
            }
        }

        /// <summary>
        /// Applies the staged TimeRange.
        /// </summary>
        public void ApplyAbsoluteTimeRange()
        {
            // Committing copies the staged range into the snapshot, so a later Cancel returns
            // here.
            savedAbsoluteTimeRangeLocal = AbsoluteTimeRangeLocal;
            IsTimeRangePopupOpen = false;
        }

        /// <summary>
        /// Cancels the staged TimeRange.
        /// </summary>
        public void CancelAbsoluteTimeRange()
        {
            // Cancel reverts to the last applied or loaded range, not to the range the popup
            // opened with.
            AbsoluteTimeRangeLocal = savedAbsoluteTimeRangeLocal;
            IsTimeRangePopupOpen = false;
        }
        #endregion
    }
}
