using System;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// The version of the host client the plug-in runs in: the version of the host's SDK assembly.
    /// </summary>
    internal static class XProtectVersionService
    {
        public static bool IsSameOrNewerClientVersion(Version version)
        {
            return typeof(EnvironmentManager).Assembly.GetName().Version >= version;
        }
    }
}
