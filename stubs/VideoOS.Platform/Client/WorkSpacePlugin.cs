// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Drawing;

namespace VideoOS.Platform.Client
{
    /// <summary>
    /// A workspace (a tab of the client). The plug-in fills ViewAndLayoutItem in Init; the host
    /// then shows one view item per layout rectangle.
    /// </summary>
    public abstract class WorkSpacePlugin
    {
        protected WorkSpacePlugin()
        {
            ViewAndLayoutItem = new ViewAndLayoutItem(new FQID(null, Guid.NewGuid(), Kind.View), null);
        }

        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public virtual Image Icon => null;

        public virtual bool IsSetupStateSupported => false;

        public ViewAndLayoutItem ViewAndLayoutItem { get; }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }
    }
}
