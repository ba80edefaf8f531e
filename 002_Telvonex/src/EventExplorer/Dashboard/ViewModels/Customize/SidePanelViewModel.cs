/*
 * Hosts an ordered set of side-panel pages. It moves between them in response to their navigation
 * events and turns a page's apply or cancel into a single Completed event. Pages must be
 * registered through AddPage, whose call order fixes the navigation order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize
{
    using CommunityToolkit.Mvvm.ComponentModel;

    abstract class SidePanelViewModel : ObservableObject
    {
        private SidePanelPageViewModel      currentPageVM;
        private IList<SidePanelPageViewModel> pageVMs = new List<SidePanelPageViewModel>();

        public SidePanelViewModel()
        {
            
        }

        public event EventHandler<SidePanelResult>  Completed;

        public SidePanelPageViewModel CurrentPageVM
        {
            // Until a page is explicitly set, the first registered page is current; with no pages
            // this is null.
            get => this.currentPageVM ?? this.pageVMs.FirstOrDefault();
            set => SetProperty(ref this.currentPageVM, value);
        }

        /// <summary>
        /// Derived panels perform the actual work here and report success or error in the result.
        /// </summary>
        protected abstract SidePanelResult OnApply();  

        /// <summary>
        /// Subscribes to the page's events before storing it. The cancel handler ignores which page
        /// sent it and reports the shared Cancelled result.
        /// </summary>
        protected void AddPage(SidePanelPageViewModel pageVM)
        {
            pageVM.NextPage         += Page_NextPage;
            pageVM.PreviousPage     += Page_PreviousPage;
            pageVM.Apply            += Page_Apply;
            pageVM.Cancel           += (o, e) =>
                {
                    this.Completed?.Invoke(this, SidePanelResult.Cancelled);
                };

            pageVMs.Add(pageVM);
        }

        private void Page_PreviousPage(object sender, EventArgs e)
        {
            // Navigation is relative to the page that raised the event, not to CurrentPageVM. On
            // the first page (index 0) nothing changes.
            int index = this.pageVMs.IndexOf(sender as SidePanelPageViewModel);

            if ( index > 0 )
            {
                this.CurrentPageVM = this.pageVMs[index - 1];
            }
        }

        private void Page_NextPage(object sender, EventArgs e)
        {
            int index = this.pageVMs.IndexOf(sender as SidePanelPageViewModel);

            // On the last page nothing changes. With three pages, Next from index 2 is ignored.
            if ( index < pageVMs.Count - 1 )
            {
                this.CurrentPageVM = this.pageVMs[index + 1];
            }
        }

        private void Page_Apply(object sender, EventArgs e)
        {
            // OnApply runs synchronously, and Completed fires with its result only after it
            // returns. If OnApply throws, Completed is not raised, and the page command's wrapper
            // tracks the exception.
            SidePanelResult result = this.OnApply();

            Completed?.Invoke(this, result);
        }
    }
}
