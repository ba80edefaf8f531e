using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CommunityToolkit.Mvvm.Messaging;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.ViewModels;
using Telvonex.EventExplorer.Dashboard.ViewModels.Customize;
using VideoOS.Platform.StandIn;

namespace Telvonex.Tests.Dashboard.Workspace
{
    /// <summary>
    /// A site of two cameras with metadata, and an operator view holding the first; the dashboard
    /// repository over a fresh store.
    /// </summary>
    public class WorkspaceSite : IDisposable
    {
        public static readonly Guid GateId = Guid.NewGuid();
        public static readonly Guid YardId = Guid.NewGuid();
        public static readonly Guid EntrancesViewId = Guid.NewGuid();

        public WorkspaceSite()
        {
            var folder = TestSite.NewFolder(
                $"{{ \"cameras\": [ {{ \"id\": \"{GateId}\", \"name\": \"Gate\" }}, {{ \"id\": \"{YardId}\", \"name\": \"Yard\" }} ], " +
                $"\"metadata\": [ {{ \"id\": \"{Guid.NewGuid()}\", \"name\": \"Gate metadata\", \"camera\": \"{GateId}\" }}, " +
                $"{{ \"id\": \"{Guid.NewGuid()}\", \"name\": \"Yard metadata\", \"camera\": \"{YardId}\" }} ], " +
                $"\"views\": [ {{ \"id\": \"{Guid.NewGuid()}\", \"name\": \"Site views\", \"children\": [ {{ \"id\": \"{EntrancesViewId}\", \"name\": \"Entrances\", \"items\": [ \"{GateId}\" ] }} ] }} ] }}");
            SiteFolder.Load(folder, Path.Combine(folder, "state"));
            ForgetStore();
            DashboardRepository.Init(new List<Guid>());
        }

        /// <summary>
        /// The store gives a user the default dashboards on its first use in the process; it is
        /// forgotten so that each site's first use does that.
        /// </summary>
        public void Dispose() => ForgetStore();

        internal static void ForgetStore() =>
            typeof(DashboardStore).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        /// <summary>
        /// Applies the side panel's current page and gives the panel's result.
        /// </summary>
        internal static SidePanelResult Apply(SidePanelViewModel panel)
        {
            SidePanelResult result = null;
            panel.Completed += (s, r) => result = r;
            panel.CurrentPageVM.ApplyCommand.Execute(null);
            return result;
        }
    }

    /// <summary>
    /// The view-item settings the view models send while it is listening.
    /// </summary>
    internal class SavedProperties : IDisposable
    {
        public SavedProperties()
        {
            WeakReferenceMessenger.Default.Register<SavePropertyMessage>(this, (r, m) => Values[m.PropertyName] = m.Value);
        }

        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public void Dispose() => WeakReferenceMessenger.Default.UnregisterAll(this);
    }
}
