/*
 * Dashboards and their charts are read and changed through one shared store, with a whole
 * load-modify-save cycle under a lock. Every public method takes storeLock and loads the full
 * collection from DashboardStore. The methods that write save the whole collection back, so calls
 * on this instance cannot interleave their cycles. Before changing a dashboard, the code requires
 * its owner identity to match the current user's identity, which is read once from the master
 * site's login settings and then cached. Charts are found by Id across all dashboards.
 */
using System;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Templates;
using VideoOS.Platform.Login;

namespace Telvonex.EventExplorer.Dashboard.Services
{
    internal class DashboardCustomizationService : IDashboardCustomizationService
    {
        /// <summary>
        /// Per-instance lock, so it serializes only the calls made on this service object.
        /// </summary>
        private readonly object storeLock = new object();
        /// <summary>
        /// Cache of the signed-in user's identity; stays null until the first permission check
        /// fills it.
        /// </summary>
        private string currentUser = null;

        /// <summary>
        /// Adds the chart to the given dashboard, or replaces the chart with the same Id. Throws
        /// ArgumentException for an unknown dashboard and UnauthorizedAccessException for a
        /// non-owner; nothing is saved when either is thrown.
        /// </summary>
        public void AddOrReplaceChart(Guid dashboardId, ChartDescription chartDescription)
        {
            lock (storeLock)
            {
                var dashboardCollection = DashboardStore.Instance.Load();
                var dashboardDescription = dashboardCollection.Dashboards.FirstOrDefault(d => d.Id == dashboardId);
                if (dashboardDescription == null)
                    throw new ArgumentException("Can't find dashboard from guid");
                // The check runs before any change to the loaded collection, so a rejected call
                // leaves the store untouched.
                ValidateWritePermissions(dashboardDescription);
                var charts = dashboardDescription.Charts;
                var existingChartDescription = charts.FirstOrDefault(c => c.Id == chartDescription.Id);
                if (existingChartDescription == null)
                {
                    charts.Add(chartDescription);
                }
                else
                {
                    // Replacing at the same index keeps the chart order, so a chart at position 2
                    // stays at position 2.
                    var index = charts.IndexOf(existingChartDescription);
                    charts[index] = chartDescription;
                }

                DashboardStore.Instance.Save(dashboardCollection);
            }
        }

        /// <summary>
        /// Searches every dashboard without a permission check and returns the first match; when
        /// there is no match it returns a new, empty ChartDescription rather than null.
        /// </summary>
        public ChartDescription GetChartDescription(Guid chartDescriptionId)
        {
            lock (storeLock)
            {
                var dashboardCollection = DashboardStore.Instance.Load();
                return dashboardCollection.Dashboards.SelectMany(d => d.Charts).FirstOrDefault(c => c.Id == chartDescriptionId) ?? new ChartDescription();
            }
        }

        public void RemoveChart(Guid chartDescriptionId)
        {
            lock (storeLock)
            {
                var dashboardCollection = DashboardStore.Instance.Load();
                // The owning dashboard is found by chart membership, so callers need only the
                // chart Id.
                var dashboardDescription = dashboardCollection.Dashboards.FirstOrDefault(d => d.Charts.Any(c => c.Id == chartDescriptionId));
                if (dashboardDescription == null)
                    throw new ArgumentException("Can't find dashboard from chart id");
                ValidateWritePermissions(dashboardDescription);
                var charts = dashboardDescription.Charts;
                var chartToRemove = charts.FirstOrDefault(c => c.Id == chartDescriptionId);
                if (chartToRemove != null)
                {
                    charts.Remove(chartToRemove);
                    DashboardStore.Instance.Save(dashboardCollection);
                }
            }
        }

        /// <summary>
        /// Returns null when no dashboard matches.
        /// </summary>
        public DashboardDescription GetDashboardDescription(Guid dashboardId)
        {
            lock (storeLock)
            {
                var dashboardCollection = DashboardStore.Instance.Load();
                return dashboardCollection.Dashboards.FirstOrDefault(d => d.Id == dashboardId);
            }
        }

        public void AddOrReplaceDashboard(DashboardDescription dashboardDescription)
        {
            lock (storeLock)
            {
                var dashboardCollection = DashboardStore.Instance.Load();
                var dashboard = dashboardCollection.Dashboards.FirstOrDefault(d => d.Id == dashboardDescription.Id);
                if (dashboard == null)
                {
                    // For a new dashboard, the owner in the incoming description is checked, so a
                    // caller can add only dashboards owned by their own identity.
                    ValidateWritePermissions(dashboardDescription);
                    dashboardCollection.Dashboards.Add(dashboardDescription);
                }
                else
                {
                    // For an existing dashboard, the stored dashboard's owner is checked, not the
                    // incoming one.
                    ValidateWritePermissions(dashboard);
                    var index = dashboardCollection.Dashboards.IndexOf(dashboard);
                    dashboardCollection.Dashboards[index] = dashboardDescription;
                }

                DashboardStore.Instance.Save(dashboardCollection);
            }
        }

        public void RemoveDashboard(Guid dashboardId)
        {
            lock (storeLock)
            {
                var dashboardCollection = DashboardStore.Instance.Load();
                var dashboard = dashboardCollection.Dashboards.FirstOrDefault(d => d.Id == dashboardId);
                if (dashboard != null)
                {
                    ValidateWritePermissions(dashboard);
                    dashboardCollection.Dashboards.Remove(dashboard);
                }

                // Saves even when no dashboard matched and nothing was removed.
                DashboardStore.Instance.Save(dashboardCollection);
            }
        }

        private void ValidateWritePermissions(DashboardDescription currentDashboard)
        {
            // String inequality here is ordinal and case-sensitive, so identities that differ only
            // in case are not treated as the same owner.
            if (currentDashboard.OwnerIdentity != GetCurrentUserIdentity())
            {
                // currentUser is already set here, because the condition above called
                // GetCurrentUserIdentity.
                throw new UnauthorizedAccessException("'" + currentUser + "' doesn't have write permissions to " + currentDashboard.Name);
            }
        }
        
        private string GetCurrentUserIdentity()
        {
            // The lookup repeats on each call while the cached value is null or empty.
            if (string.IsNullOrEmpty(currentUser))
            {
                currentUser = LoginSettingsCache.GetLoginSettings(VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId).UserIdentity;
            }
            return currentUser;
        }
    }
}
