using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    /// <summary>
    /// A plate list and the cameras that hold it.
    /// </summary>
    internal class LicensePlateList
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public List<FQID> Devices { get; } = new List<FQID>();

        public List<LicensePlateElement> Elements { get; } = new List<LicensePlateElement>();
    }
}
