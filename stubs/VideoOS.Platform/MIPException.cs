// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;

namespace VideoOS.Platform
{
    /// <summary>
    /// A host failure. The plug-in only catches it.
    /// </summary>
    public class MIPException : Exception
    {
        internal MIPException(string message)
            : base(message)
        {
        }
    }
}
