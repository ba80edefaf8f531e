/*
 * Serializable container that maps device id strings to their report settings, starting with an
 * empty map.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Util.Reports
{
	[DataContract]
	internal class ReportWizardSettings
	{
		public ReportWizardSettings()
		{
			DeviceSettings = new Dictionary<string, ReportDeviceSettings>();
		}

		[DataMember]
		public Dictionary<string, ReportDeviceSettings> DeviceSettings { get; set; }
	}
}
