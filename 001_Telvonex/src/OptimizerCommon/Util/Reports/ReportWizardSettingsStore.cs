/*
 * Keeps report wizard settings for each device inside one stored ReportWizardSettings object,
 * keyed by the device's ObjectId string.
 */
using Telvonex.OptimizerCommon.Persistence;
using System;
using System.ComponentModel;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util.Reports
{
	[Localizable(false)]
	internal class ReportWizardSettingsStore : MilestoneObjectStoreService<ReportWizardSettings>
	{
		public ReportWizardSettingsStore()
			: base(new Guid("95889AE6-CB00-4D0E-92F2-41567D6D0740"), true, "ReportWizardSettings")
		{
		}

		/// <summary>
		/// A missing entry gives a fresh default with a 100 ms step, which is not saved.
		/// </summary>
		public ReportDeviceSettings GetDeviceSettings(FQID fqid)
		{
			ReportWizardSettings settings = Load();
			string id = GetDeviceId(fqid);
			if (settings.DeviceSettings.ContainsKey(id))
			{
				return settings.DeviceSettings[id];
			}

			return new ReportDeviceSettings();
		}

		/// <summary>
		/// Loads the whole object, replaces or adds this device's entry, and saves everything back.
		/// </summary>
		public void SetDeviceSettings(FQID fqid, ReportDeviceSettings settings)
		{
			ReportWizardSettings wizardSettings = Load();
			string id = GetDeviceId(fqid);
			wizardSettings.DeviceSettings[id] = settings;
			Save(wizardSettings);
		}

		private string GetDeviceId(FQID fqid)
		{
			return fqid.ObjectId.ToString();
		}
	}
}
