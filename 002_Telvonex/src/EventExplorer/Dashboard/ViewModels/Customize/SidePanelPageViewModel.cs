/*
 * Base class for one page of a multi-page side panel. Each of its four commands raises a matching
 * event that the owning panel listens to. Derived pages choose which buttons show and when the
 * commands may run.
 */
using System;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize
{
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using VideoOS.Platform.Proxy.AlarmClient;

    abstract class SidePanelPageViewModel : ObservableObject
    {
        public event EventHandler               Apply;
        public event EventHandler               Cancel;
        public event EventHandler               NextPage;
        public event EventHandler               PreviousPage;

        public SidePanelPageViewModel()
        {
            // CanExecute is evaluated through the virtual Can* methods, so derived overrides
            // apply. The toolkit's RelayCommand re-queries them only when NotifyCanExecuteChanged
            // is called.
            NextPageCommand         = CreateCommand(() => NextPage?.Invoke(this, EventArgs.Empty),           this.CanNextPage);
            PreviousPageCommand     = CreateCommand(() => PreviousPage?.Invoke(this, EventArgs.Empty),       this.CanPreviousPage);
            ApplyCommand            = CreateCommand(() => Apply?.Invoke(this, EventArgs.Empty),              this.CanApply);
            // Cancel can always run, regardless of page state.
            CancelCommand           = CreateCommand(() => Cancel?.Invoke(this, EventArgs.Empty),             () => true);
        }

        public RelayCommand            NextPageCommand     { get; }
        public RelayCommand            PreviousPageCommand { get; }
        public RelayCommand            ApplyCommand        { get; }
        public RelayCommand            CancelCommand       { get; }

        /// <summary>
        /// All buttons are hidden by default; a page must override these to show any.
        /// </summary>
        public virtual bool             HasPreviousPageButton   => false;
        public virtual bool             HasNextPageButton       => false;
        public virtual bool             HasApplyButton          => false;
        public virtual bool             HasCancelButton         => false;

        protected virtual bool CanPreviousPage()    => true;
        protected virtual bool CanNextPage()        => true;
        protected virtual bool CanApply()           => true;

        /// <summary>
        /// Wraps the action so an exception thrown by an event handler is reported to the tracker
        /// instead of escaping the command. The UI sees nothing of it, and the panel's state stays
        /// where the handler left it.
        /// </summary>
        private RelayCommand CreateCommand(Action action, Func<bool> canExecute)
        {
            return new RelayCommand
                (
                    () =>
                    {
                        try
                        {
                            action();
                        }
                        catch (Exception e)
                        {
                            Tracker.Instance.TrackException(e);
                        }
                    },
                    canExecute
                );
        }
    }
}
