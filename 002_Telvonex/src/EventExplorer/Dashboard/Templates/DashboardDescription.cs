using Telvonex.EventExplorer.Dashboard.Templates.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using VideoOS.Platform.Login;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
    /// <summary>
    /// Serialized through DataContract, so the DataMember names are the stored keys and renaming a
    /// field does not break saved data, but renaming a Name value does.
    /// </summary>
    [DataContract]
    internal class DashboardDescription
    {
        [DataMember(Name = "Id")]
        private Guid id;

        [DataMember(Name = "Name")]
        private string name;

        /// <summary>
        /// Stored as an int rather than the enum so that an unknown value read from storage does
        /// not fail deserialization; the Type property maps it back.
        /// </summary>
        [DataMember(Name = "Type")]
        private int type;

        [DataMember(Name = "SharedWith")]
        private List<string> sharedWith;

        [DataMember(Name = "IsAdminOnly")]
        private bool isAdminOnly;

        [DataMember(Name = "OwnerIdentity")]
        private string ownerIdentity;

        [DataMember(Name = "Layout")]
        private LayoutDescription layout;

        [DataMember(Name = "Description")]
        private string description;

        /// <summary>
        /// Initialized here, but DataContract deserialization skips field initializers and
        /// constructors, so a stored dashboard without Charts comes back with null.
        /// </summary>
        [DataMember(Name = "Charts")]
        private List<ChartDescription> charts = new List<ChartDescription>();

        /// <summary>
        /// Default constructor sets unique Id and current user identity
        /// </summary>
        public DashboardDescription()
        {
            // Every new dashboard gets a fresh id; the other constructor overwrites it only when a
            // non-empty id is passed.
            id = Guid.NewGuid();
            // Reads the login settings of the current site, so constructing a dashboard needs a
            // logged-in MIP environment.
            ownerIdentity = CurrentOwnerIdentity;
        }

        /// <param name="id">Optional dashboard id. If not specified, a new Guid is assigned</param>
        /// <param name="name">Name of the dashboard</param>
        /// <param name="description">Description of the dashboard</param>
        /// <param name="type">Is it Admin dashboard or operator dashboard</param>
        /// <param name="charts">Optional list of dashboard charts</param>
        /// <param name="layout">Optional dashboard layout</param>
        /// <param name="sharedWith">Optional list of identities this dashboard is shared with</param>
        /// <param name="isAdminOnly">Optional flag indicating if the dashboard is for admin users only</param>
        public DashboardDescription(Guid id = default(Guid), string name = null, string description = null, DashboardType type = DashboardType.None, List<ChartDescription> charts = null, LayoutDescription layout = null, List<string> sharedWith = null, bool isAdminOnly = false)
            : this()
        {
            // Guid.Empty means "not given", so an empty id can never be assigned and a new one is
            // kept instead.
            if (id != default(Guid))
            {
                this.id = id;
            }

            // A null list keeps the empty list from the field initializer, so Charts is never null
            // for constructed instances.
            if (charts != null)
            {
                this.charts = charts;
            }

            this.layout = layout;
            this.name = name;
            this.description = description;
            this.type = (int)type;
            // SharedWith is never null after construction; an empty list means shared with no one.
            this.sharedWith = sharedWith ?? new List<string>();
            this.isAdminOnly = isAdminOnly;
        }

        /// <summary>
        /// A copy for the current user: a new id, new chart ids (a chart id finds its dashboard in
        /// the store) and the layout over them; the same name, description and charts; not shared,
        /// not admin-only, of type None.
        /// </summary>
        public DashboardDescription(DashboardDescription dashboardToClone)
            : this()
        {
            var clonedCharts = dashboardToClone.Charts.ToDictionary(c => c.Id, c => new ChartDescription(c));
            this.charts = clonedCharts.Values.ToList();
            this.layout = dashboardToClone.Layout?.SimpleLayout == null ? null : new LayoutDescription(new SimpleLayoutModel(
                dashboardToClone.Layout.SimpleLayout.ChartIdList.Select(id => clonedCharts.TryGetValue(id, out ChartDescription c) ? c.Id : id).ToList()));
            this.name = dashboardToClone.Name;
            this.description = dashboardToClone.Description;
            this.sharedWith = new List<string>();
        }

        /// <summary>
        /// SharedWith value that stands for all users
        /// </summary>
        public static string Everyone => @"6D7878A3-D644-4610-B893-FA0B472FE6E0";

        /// <summary>
        /// Evaluated on every access, so it follows the current site rather than a cached value.
        /// </summary>
        public static string CurrentOwnerIdentity => LoginSettingsCache
            .GetLoginSettings(VideoOS.Platform.EnvironmentManager.Instance.CurrentSite.ServerId).UserIdentity;

        public Guid Id => id;
        public string Name => name;
        public string Description => description;
        /// <summary>
        /// Values not defined in DashboardType, for example from newer saved data, are reported as
        /// None.
        /// </summary>
        public DashboardType Type => Enum.IsDefined(typeof(DashboardType), type) ? (DashboardType)type : DashboardType.None;
        public List<ChartDescription> Charts => charts;
        public LayoutDescription Layout => layout;
        public List<string> SharedWith => sharedWith;
        public bool IsAdminOnly => isAdminOnly;

        /// <summary>
        /// Identity of the user that created this dashboard
        /// </summary>
        public string OwnerIdentity => ownerIdentity;

        /// <summary>
        /// Deserialization bypasses the constructors, so data saved without SharedWith would
        /// otherwise leave it null.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (this.sharedWith == null)
            {
                this.sharedWith = new List<string>();
            }
        }
    }
}
