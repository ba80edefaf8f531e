/*
 * Keeps report settings per device FQID and the directory reports are saved to, with a getter and
 * setter for each.
 */
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util.Reports
{
    internal interface IReportWizardSettingsStore
    {
        ReportDeviceSettings GetDeviceSettings(FQID fqid);
        string GetReportSaveDirectoryPath();
        void SetDeviceSettings(FQID fqid, ReportDeviceSettings settings);
        void SetReportSaveDirectoryPath(string path);
    }
}
