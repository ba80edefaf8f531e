/*
 * Immutable record of a module announcing itself: its type, a display name derived from that type,
 * its version and an optional status.
 */
using System;
using System.ComponentModel;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.Hello
{
    [Localizable(false)]
    internal class HelloMessageData
    {
        public HelloMessageData(ModuleType moduleType, Version moduleVersion, string status = null)
        {
            // The name is computed from the type rather than transmitted. A parsed message gets
            // the local description of the received type.
            ModuleName = moduleType.GetDescription();
            KnownModuleType = moduleType;
            ModuleVersion = moduleVersion;
            Status = status;
        }

        public string ModuleName { get; }
        public ModuleType KnownModuleType { get; }
        public Version ModuleVersion { get; }
        public string Status { get; }

        public override string ToString()
        {
            // Status is left out. A null version prints as empty parentheses.
            return $"Module: {ModuleName} ({ModuleVersion})";
        }
    }
}
