/*
 * Wraps a dashboard for the shared-dashboard list. It reads Id, name, description and charts
 * straight from the dashboard and adds an IsVisibleInList flag that raises change notifications,
 * which the list view model watches to update its count.
 */
using System;
using System.Collections.Generic;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Telvonex.EventExplorer.Dashboard.ViewModels
{
    internal class SharedDashboardViewModel : ObservableObject
    {
        private bool isVisibleInList;
        private Data.Dashboard dashboard;

        public SharedDashboardViewModel(Data.Dashboard dashboard, bool isVisibleInList)
        {
            this.dashboard = dashboard;
            // Set through the property, but the list subscribes only after construction, so no
            // handler sees this first value.
            IsVisibleInList = isVisibleInList;
        }

        public Guid Id => dashboard.Id;
        public string Name => dashboard.Name;
        public string Description => dashboard.Description;
        public IList<Chart> Charts => dashboard.Charts;

        public bool IsVisibleInList
        {
            get => isVisibleInList;
            set => SetProperty(ref isVisibleInList, value);
        }
    }

}
