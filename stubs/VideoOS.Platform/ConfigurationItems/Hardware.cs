// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.StandIn;

namespace VideoOS.Platform.ConfigurationItems
{
    /// <summary>
    /// A camera's configuration; its hardware path is "Hardware[camera id]", since each camera of
    /// the site stands on hardware of its own.
    /// </summary>
    public class Camera
    {
        public Camera(FQID fqid)
        {
            ParentItemPath = "Hardware[" + fqid.ObjectId + "]";
        }

        public string ParentItemPath { get; }
    }

    /// <summary>
    /// A camera's hardware and the inputs on it (the site's "inputs" naming that camera).
    /// </summary>
    public class Hardware
    {
        public Hardware(ServerId serverId, string path)
        {
            var cameraId = Guid.Parse(path.Substring(path.IndexOf('[') + 1).TrimEnd(']'));
            SiteFolder.Site.Hardware.TryGetValue(cameraId, out var devices);
            var inputs = (devices ?? new List<Item>()).Where(d => d.FQID.Kind == Kind.InputEvent);
            InputEventFolder = new InputEventFolder(inputs.Select(i => new InputEvent(i.FQID.ObjectId.ToString())).ToList());
        }

        public InputEventFolder InputEventFolder { get; }
    }

    public class InputEventFolder
    {
        internal InputEventFolder(ICollection<InputEvent> inputEvents)
        {
            InputEvents = inputEvents;
        }

        public ICollection<InputEvent> InputEvents { get; }
    }

    public class InputEvent
    {
        internal InputEvent(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }
}
