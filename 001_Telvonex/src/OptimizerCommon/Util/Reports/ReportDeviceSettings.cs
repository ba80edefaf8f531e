/*
 * Per-device report option, serialized as a data contract, holding a step size in milliseconds
 * that defaults to 100.
 */
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Util.Reports
{
	[DataContract]
	internal class ReportDeviceSettings
	{
		public ReportDeviceSettings()
		{
			StepSizeMs = 100;
		}

		public ReportDeviceSettings(double stepSizeMs)
		{
			StepSizeMs = stepSizeMs;
		}

		[DataMember]
		public double StepSizeMs { get; set; }
	}
}
