/*
 * Drives the dashboard welcome screen. It splits a localized paragraph into the text before,
 * inside and after a link. It shows the screen only when the client is online and the screen has
 * not been dismissed before, and it persists the dismissal in the search options store. The
 * documentation command opens the online guide page chosen by its parameter.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Telvonex.OptimizerCommon.Util;
using Telvonex.EventExplorer.Properties;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels
{
    internal class DashboardWelcomeScreenVM : ObservableObject
    {
        [Localizable(false)] 
        private const string LinkParagraphTextRegexPattern = @"([^(]+)\[(.+)\]([^$]+)";
        private bool show;

        public DashboardWelcomeScreenVM()
        {
            SetWelcomeText();
            CloseCommand = CreateCloseCommand();
            OpenDocumentationCommand = CreateDocumentationLinkCommand();

            // Show and HasShownDashboardScreen start as opposites: offline mode or a stored
            // dismissal hides the screen.
            Show = !VideoOS.Platform.EnvironmentManager.Instance.SmartClientInOfflineMode && !TelvonexEventExplorerDefinition.SearchOptionsStore.Options.HasShownDashboardWelcomeScreen;
            HasShownDashboardScreen = VideoOS.Platform.EnvironmentManager.Instance.SmartClientInOfflineMode || TelvonexEventExplorerDefinition.SearchOptionsStore.Options.HasShownDashboardWelcomeScreen;
        }

        public bool HasShownDashboardScreen { get; private set; }

        public bool Show
        {
            get => show;
            set
            {
                if (show != value)
                {
                    SetProperty(ref show, value);
                }
            }
        }

        public string LinkParagraphTextPrefix { get; set; }
        public string LinkParagraphTextLinkText { get; set; }
        public string LinkParagraphTextSuffix { get; set; }

        public ICommand CloseCommand { get; }

        public ICommand OpenDocumentationCommand { get; }

        public RelayCommand CreateCloseCommand()
        {
            return new RelayCommand(() =>
            {
                try
                {
                    Show = false;
                    HasShownDashboardScreen = true;
                    // Raised by hand because HasShownDashboardScreen is an auto-property without
                    // change notification.
                    OnPropertyChanged(nameof(HasShownDashboardScreen));
                    // Persisting the flag keeps the screen hidden in later sessions. Save errors
                    // are tracked after the screen is already hidden.
                    TelvonexEventExplorerDefinition.SearchOptionsStore.Options.HasShownDashboardWelcomeScreen = true;
                    TelvonexEventExplorerDefinition.SearchOptionsStore.Save();
                }
                catch (System.Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            });
        }

        public RelayCommand<string> CreateDocumentationLinkCommand()
        {
            return new RelayCommand<string>(param =>
            {
                Process.Start(OptimizerUserGuide.GetOnlineGuideUrl(param));
            });
        }

        private void SetWelcomeText()
        {
            var match = Regex.Match(Resources.DashboardWelcomeScreenManualText, LinkParagraphTextRegexPattern);
            if (match.Success)
            {
                LinkParagraphTextPrefix = match.Groups[1].Value;
                LinkParagraphTextLinkText = match.Groups[2].Value;
                LinkParagraphTextSuffix = match.Groups[3].Value;
            }
        }
    }

}
