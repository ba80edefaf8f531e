using System;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util.ErrorHandling
{
    /// <summary>
    /// Exceptions of the host's SDK, raised for states of the host system rather than faults of
    /// the plug-in.
    /// </summary>
    internal static class MilestoneExceptions
    {
        public static bool IsKnownType(Exception ex) => ex is MIPException;
    }
}
