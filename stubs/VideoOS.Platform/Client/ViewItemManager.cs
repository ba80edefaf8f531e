// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System.Collections.Generic;

namespace VideoOS.Platform.Client
{
    /// <summary>
    /// One view item: its properties (the view item's Properties, given by the host before
    /// PropertiesLoaded) and its user control.
    /// </summary>
    public class ViewItemManager
    {
        public ViewItemManager(string type)
        {
        }

        internal Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Null when the key is not set.
        /// </summary>
        public string GetProperty(string key)
        {
            return Properties.TryGetValue(key, out var value) ? value : null;
        }

        public void SetProperty(string key, string value)
        {
            Properties[key] = value;
        }

        /// <summary>
        /// The properties are the view item's own, so they are kept as they are set.
        /// </summary>
        public void SaveProperties()
        {
        }

        public virtual void PropertiesLoaded()
        {
        }

        public virtual ViewItemUserControl GenerateViewItemUserControl()
        {
            return null;
        }

        public virtual ViewItemWpfUserControl GenerateViewItemWpfUserControl()
        {
            return null;
        }
    }
}
