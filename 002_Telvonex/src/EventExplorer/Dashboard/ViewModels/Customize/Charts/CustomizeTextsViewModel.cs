/*
 * Holds the editable title, subtitle and info text of a chart, each as an edit value paired with
 * an active flag. Title, Subtitle and InfoText return null while their flag is off, matching how
 * the constructor treats a null ChartDescription text as not customized. Default title and
 * subtitle are built from the template for the filter option currently selected in the parent's
 * CustomizeFilterVM. That filter view model must therefore exist before this one is constructed or
 * a default is read.
 */
using Telvonex.EventExplorer.Dashboard.Templates;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using static Telvonex.EventExplorer.Dashboard.Data.Charts.ChartComponent;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts
{
    /// <summary>
    /// View model for the <see cref="CustomizeTextsControl"/> panel.
    /// </summary>
    internal class CustomizeTextsViewModel: ObservableObject
    {
        #region Private properties
        private readonly ChartTemplate template;
        /// <summary>
        /// Kept only to read the live filter selection when building default texts.
        /// </summary>
        private readonly CustomizeTemplateViewModel customizeTemplateVM;
        private string title;
        private string subtitle;
        private string infoText;
        private bool isTitleActive;
        private bool isInfoTextActive;
        private bool isSubtitleActive;
        #endregion

        #region Constructors and initialization
        public CustomizeTextsViewModel(ChartTemplateViewModel templateVM,
                                       CustomizeTemplateViewModel customizeTemplateVM,
                                       ChartDescription chartDescription)
        {
            template = templateVM.Template;
            this.customizeTemplateVM = customizeTemplateVM;

            // Fields are assigned directly rather than through the properties, so the
            // IsTitleActive setter cannot overwrite a saved title with the default. Example: a
            // saved Title "Sales" gives EditTitle "Sales" and IsTitleActive true, while a null
            // Title gives the default text with IsTitleActive false.
            title = chartDescription.Title ?? template.CreateDefaultTitle(GetCurrentFilterOption());
            subtitle = chartDescription.Subtitle ?? template.CreateDefaultSubtitle(GetCurrentFilterOption());
            infoText = chartDescription.InfoText ?? template.DefaultInfoText;

            isTitleActive = chartDescription.Title != null;
            isSubtitleActive = chartDescription.Subtitle != null;
            isInfoTextActive = chartDescription.InfoText != null;
        }
        #endregion

        #region Public properties
        public string EditTitle
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public string EditSubtitle
        {
            get => subtitle;
            set => SetProperty(ref subtitle, value);
        }

        public string EditInfoText
        {
            get => infoText;
            set => SetProperty(ref infoText, value);
        }

        /// <summary>
        /// An active title that was cleared returns the empty string, not null, so it stays
        /// customized as blank.
        /// </summary>
        public string Title => IsTitleActive ? EditTitle : null;

        public string Subtitle => IsSubtitleActive ? EditSubtitle : null;

        public string InfoText => IsInfoTextActive ? EditInfoText : null;

        /// <summary>
        /// Recomputed on each read from the current filter; this class raises no change
        /// notification for it.
        /// </summary>
        public string DefaultTitle => template.CreateDefaultTitle(GetCurrentFilterOption());

        public string DefaultSubtitle => template.CreateDefaultSubtitle(GetCurrentFilterOption());

        public string DefaultInfoText => template.DefaultInfoText;

        public bool IsTitleActive
        {
            get => isTitleActive;
            set
            {
                // EditTitle is reset to the current default only when the flag actually changes to
                // true, so re-enabling discards any earlier edit. Turning the flag off keeps the
                // edit text.
                if (SetProperty(ref isTitleActive, value) && isTitleActive)
                    EditTitle = template.CreateDefaultTitle(GetCurrentFilterOption());
            }
        }

        public bool IsSubtitleActive
        {
            get => isSubtitleActive;
            set
            {
                if (SetProperty(ref isSubtitleActive, value) && isSubtitleActive)
                    EditSubtitle = template.CreateDefaultSubtitle(GetCurrentFilterOption());
            }
        }

        /// <summary>
        /// Unlike title and subtitle, enabling the info text keeps the existing edit text.
        /// </summary>
        public bool IsInfoTextActive
        {
            get => isInfoTextActive;
            set => SetProperty(ref isInfoTextActive, value);
        }

        /// <summary>
        /// Gets the ICommand to clear the title.
        /// </summary>
        public ICommand ClearTitleCommand
        {
            // A new command is built on each read. Exceptions go to the tracker instead of
            // propagating to the binding.
            get => new RelayCommand(() =>
            {
                try
                {
                    EditTitle = string.Empty; ;
                }
                catch (Exception e)
                {
                    Tracker.Instance.TrackException(e);
                }
            });
        }

        /// <summary>
        /// Gets the ICommand to clear the subtitle.
        /// </summary>
        public ICommand ClearSubtitleCommand
        {
            get => new RelayCommand(() =>
            {
                try
                {
                    EditSubtitle = string.Empty; ;
                }
                catch (Exception e)
                {
                    Tracker.Instance.TrackException(e);
                }
            });
        }

        /// <summary>
        /// Gets the ICommand to clear the info text.
        /// </summary>
        public ICommand ClearInfoTextCommand
        {
            get => new RelayCommand(() =>
            {
                try
                {
                    EditInfoText = string.Empty; ;
                }
                catch (Exception e)
                {
                    Tracker.Instance.TrackException(e);
                }
            });
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Picks the option whose Id matches the parent's selected filter, else the template's
        /// first option, else FilterOption.Empty.
        /// </summary>
        private FilterOption GetCurrentFilterOption()
        {
            IList<FilterOption> filterOptions = template.FilterOptions;
            Guid selectedFilterId = customizeTemplateVM.CustomizeFilterVM.SelectedFilterId;
            return filterOptions.FirstOrDefault(ft => ft.Id == selectedFilterId)
                ?? filterOptions.FirstOrDefault()
                ?? FilterOption.Empty;
        }
        #endregion
    }
}
