/*
 * Holds a process-wide snapshot of the dashboards loaded through DashboardFactory, plus the ids of
 * the shared dashboards the user chose to show. Init must run before Instance is read, because
 * Instance throws otherwise; Init builds the repository and loads the dashboards straight away.
 * Calling Init again replaces the instance, and handlers attached to the old instance no longer
 * receive events. Refresh reloads the dashboards and raises DashboardsChanged, while SetVisibility
 * raises VisibilityChanged only when the id set really changes. The query methods filter the
 * snapshot by owner and sort by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Templates;

namespace Telvonex.EventExplorer.Dashboard.Services
{
    [Localizable(false)]
    internal class DashboardRepository
    {
        static DashboardRepository instance;

        DashboardFactory dashboardFactory;

        IList<Data.Dashboard> allDashboards;

        DashboardRepository(IList<Guid> sharedDashboardsVisible)
        {
            SharedDashboardsVisible = sharedDashboardsVisible;
            dashboardFactory = new DashboardFactory();
            // Refresh raises DashboardsChanged here too, but no handler can be attached to the
            // instance yet.
            Refresh();
        }

        public event EventHandler DashboardsChanged;

        public event EventHandler VisibilityChanged;

        public static DashboardRepository Instance
        {
            get
            {
                if (instance == null)
                    throw new InvalidOperationException(nameof(DashboardRepository) + " must be initialized");

                return instance;
            }
        }

        public IList<Guid> SharedDashboardsVisible { get; private set; }

        public static void Init(IList<Guid> sharedDashboardsVisible)
        {
            instance = new DashboardRepository(sharedDashboardsVisible);
        }

        public IList<Data.Dashboard> GetMyDashboards()
        {
            // Ownership is checked against DashboardDescription.CurrentOwnerIdentity, not against
            // the identity that DashboardFactory caches.
            return allDashboards
                .Where(d => d.OwnerIdentity == DashboardDescription.CurrentOwnerIdentity)
                .OrderBy(d => d.Name).ToList();
        }

        public IList<Data.Dashboard> GetSharedDashboards()
        {
            return allDashboards
                .Where(d => d.OwnerIdentity != DashboardDescription.CurrentOwnerIdentity)
                .OrderBy(d => d.Name).ToList();
        }

        public IList<Data.Dashboard> GetDefaultDashboards()
        {
            // Default dashboards are rebuilt from the prototypes on every call and are never
            // cached in allDashboards.
            return dashboardFactory.GetDefaultDashboardPrototypes();
        }

        public IList<Data.Dashboard> GetVisibleDashboards()
        {
            // The user's own dashboards are always included; other dashboards appear only when
            // their id is in SharedDashboardsVisible.
            return allDashboards
                .Where(d => d.OwnerIdentity == DashboardDescription.CurrentOwnerIdentity || SharedDashboardsVisible.Contains(d.Id))
                .OrderBy(d => d.Name).ToList();
        }

        public void SetVisibility(IList<Guid> sharedDashboardsVisible)
        {
            // The lists are compared as sets by count plus containment. Example: old [a, b] and
            // new [b, a] count as unchanged and raise no event.
            if (sharedDashboardsVisible.Count == SharedDashboardsVisible.Count &&
                sharedDashboardsVisible.All(SharedDashboardsVisible.Contains))
            {
                return;
            }

            // The caller's list reference is stored as is.
            SharedDashboardsVisible = sharedDashboardsVisible;

            VisibilityChanged?.Invoke(this, new EventArgs());
        }

        public void Refresh()
        {
            allDashboards = dashboardFactory.GetStoredDashboards();

            DashboardsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
