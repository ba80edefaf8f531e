/*
 * Carries the outcome of a side panel: whether it was applied, plus an optional error.
 */
using System;


namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize
{
    class SidePanelResult : EventArgs
    {
        /// <summary>
        /// Shared instance that every cancel reports.
        /// </summary>
        public static readonly SidePanelResult Cancelled = new SidePanelResult(false);

        public SidePanelResult(bool applied, Exception error = null)
        {
            this.Applied = applied;
            this.Error = error;
        }

        public bool Applied { get; }

        public bool HasError => this.Error != null;

        public Exception Error { get; }
    }
}
