// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Drawing;

namespace VideoOS.Platform.Client
{
    /// <summary>
    /// A kind of view item; the host asks it for one manager per view item shown.
    /// </summary>
    public abstract class ViewItemPlugin
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public virtual Image Icon => null;

        public virtual bool HideSetupItem => false;

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        public abstract ViewItemManager GenerateViewItemManager();
    }
}
