// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;

namespace VideoOS.Platform
{
    /// <summary>
    /// Names one server of the site. Two ids are equal when they name the same server.
    /// </summary>
    public class ServerId
    {
        internal ServerId(Guid id, string serverHostname, string serverType)
        {
            Id = id;
            ServerHostname = serverHostname;
            ServerType = serverType;
        }

        internal Guid Id { get; }

        public string ServerHostname { get; }

        public string ServerType { get; }

        public override bool Equals(object obj)
        {
            return obj is ServerId other && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
