/*
 * Wraps a dashboard as a selectable item, passing its id, name, description and charts straight
 * through from the wrapped dashboard.
 */
using System;
using System.Collections.Generic;


namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Dashboards
{
    using CommunityToolkit.Mvvm.ComponentModel;
    using Data.Charts;

    class ClonableDashboardViewModel : ObservableObject
    {
        private bool isSelected;

        private Data.Dashboard      dashboard;

        public ClonableDashboardViewModel(Data.Dashboard dashboard)
        {
            this.dashboard  = dashboard;
        }

        /// <summary>
        /// Only selection is stored here; SetProperty raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public bool                 IsSelected          { get => this.isSelected; set => this.SetProperty(ref this.isSelected, value); }
        public Guid                 Id                  => this.dashboard.Id;
        public string               Name                => this.dashboard.Name;
        public string               Description         => this.dashboard.Description;
        public IList<Chart>         Charts              => this.dashboard.Charts;
    }
}
