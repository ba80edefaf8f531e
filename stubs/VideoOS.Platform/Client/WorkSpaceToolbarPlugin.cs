// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Client
{
    /// <summary>
    /// A button on the toolbar of the workspaces (and their states) the place definition names.
    /// The host makes one instance per window.
    /// </summary>
    public abstract class WorkSpaceToolbarPlugin
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public WorkSpaceToolbarPlaceDefinition WorkSpaceToolbarPlaceDefinition { get; } = new WorkSpaceToolbarPlaceDefinition();

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        public abstract WorkSpaceToolbarPluginInstance GenerateWorkSpaceToolbarPluginInstance();
    }

    public class WorkSpaceToolbarPlaceDefinition
    {
        internal WorkSpaceToolbarPlaceDefinition()
        {
        }

        public List<Guid> WorkSpaceIds { get; set; } = new List<Guid>();

        public List<WorkSpaceState> WorkSpaceStates { get; set; } = new List<WorkSpaceState>();
    }

    /// <summary>
    /// The button in one window: the host calls Init with the window item, shows Title while
    /// Visible, and calls Activate on a click.
    /// </summary>
    public abstract class WorkSpaceToolbarPluginInstance
    {
        public string Title { get; set; }

        public bool Visible { get; set; }

        public virtual void Init(Item window)
        {
        }

        public virtual void Activate()
        {
        }

        public virtual void Close()
        {
        }
    }
}
