// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;

namespace VideoOS.Platform
{
    /// <summary>
    /// The kinds of items, as fixed ids.
    /// </summary>
    public static class Kind
    {
        public static readonly Guid Server = new Guid("20873565-3f02-473a-b104-c2a8f8fea718");
        public static readonly Guid Camera = new Guid("a1c65e1b-7aad-4f93-9bdd-78b32b54b774");
        public static readonly Guid Metadata = new Guid("67a1580f-8bc2-4a03-8799-62203320fae2");
        public static readonly Guid Microphone = new Guid("a27a4f5f-7e3e-4e87-9a7f-7f399ce8649f");
        public static readonly Guid Speaker = new Guid("71448c8a-35e0-4373-8f03-61530ff13a21");
        public static readonly Guid InputEvent = new Guid("91ee56b6-ae6e-48f1-b7e9-38d218a01389");
        public static readonly Guid Output = new Guid("f9a12a13-1003-4f39-a516-b8786db29c25");
        public static readonly Guid View = new Guid("7debea31-4bcb-4f8b-a84d-775b44843a99");
        public static readonly Guid ViewItemInstance = new Guid("bb71b11e-6c55-4210-9135-1c60cc8ca386");
        public static readonly Guid Window = new Guid("632ea06d-b23b-4082-8c6a-dcd66732abb2");

        // The stand-in's own kinds: the items ClientControl.GetWorkSpaceItems returns, this
        // process's messaging end point, and playback controllers.
        internal static readonly Guid WorkSpace = new Guid("ef8d1ffd-05b3-4e34-b6bb-ddd08b2033a9");
        internal static readonly Guid EndPoint = new Guid("cc294525-cedf-4331-99e0-8ddc4cc937b5");
        internal static readonly Guid PlaybackController = new Guid("98e0f105-b53b-4235-985f-1723766b339b");
    }
}
