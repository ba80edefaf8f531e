using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Properties;
using System;
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.Data
{
    /// <summary>
    /// Describes a dashboard, a container for charts.
    /// </summary>
    internal class Dashboard
    {
        /// <summary>
        /// Parameterless constructor, creates an empty charts collection.
        /// </summary>
        public Dashboard() { }

        /// <summary>
        /// Constructs a instance of the <see cref="Dashboard"/> class.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="type"></param>
        /// <param name="ownerIdentity"></param>
        /// <param name="charts"></param>
        /// <param name="isEditable"></param>
        /// <param name="isShared"></param>
        public Dashboard(Guid id, string name, string description, DashboardType type,
            string ownerIdentity, IList<Chart> charts, bool isEditable, bool isShared)
        {
            // Charts is stored as given and replaces the default empty list. A null argument
            // therefore leaves Charts null.
            Id = id;
            Name = name;
            Description = description;
            Type = type;
            OwnerIdentity = ownerIdentity;
            Charts = charts;
            IsEditable = isEditable;
            IsShared = isShared;
        }

        /// <summary>
        /// Id of the dashboard. Used internally to identify the dashboard.
        /// </summary>
        public Guid Id { set; get; }

        /// <summary>
        /// The name to display for the dashboard.
        /// </summary>
        public string Name { set; get; }

        /// <summary>
        /// A detailed description of the dashboards purpose.
        /// </summary>
        public string Description { get; }

        public DashboardType Type { get; }

        public string OwnerIdentity { get; }

        /// <summary>
        /// The string that is used to display the dashboard name on UI.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // A read-only dashboard always uses the read-only format, even when it is shared.
                // The shared format applies only to editable dashboards.
                if (IsEditable)
                {
                    return IsShared ? string.Format(Resources.DashboardDisplayNameShared, Name) : Name;
                }
                return string.Format(Resources.DashboardDisplayNameReadOnly, Name);
            }
        }

        /// <summary>
        /// A list of configured charts.
        /// </summary>
        public IList<Chart> Charts { get; } = new List<Chart>();

        /// <summary>
        /// The may be either read-only or editable by the user.
        /// Only editable charts can be saved again, i.e. after adding new charts, applying new filters, etc.
        /// </summary>
        public bool IsEditable { set; get; }

        /// <summary>
        /// Dashboards may be shared with all users or visible to the user only.
        /// </summary>
        public bool IsShared { get; set; }
    }
}
