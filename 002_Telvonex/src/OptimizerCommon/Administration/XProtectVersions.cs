using System;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Host client releases whose features the plug-in checks for.
    /// </summary>
    internal static class XProtectVersions
    {
        public static readonly Version Version2024R2 = new Version(24, 2);
    }
}
