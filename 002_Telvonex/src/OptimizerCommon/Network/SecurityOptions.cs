/*
 * Bit flags for connection security settings that combine freely; None clears all.
 */
using System;

namespace Telvonex.OptimizerCommon.Network
{
    [Flags]
    internal enum SecurityOptions
    {
        None,
        ForceDigest = (1 << 0),
        ForceHttps = (1 << 1),
        ValidateCertificate = (1 << 2),
        ValidateHostname = (1 << 3)
    }
}
