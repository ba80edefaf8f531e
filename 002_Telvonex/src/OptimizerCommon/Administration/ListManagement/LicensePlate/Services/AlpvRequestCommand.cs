/*
 * Declares three internal request commands: New, Upload and Save.
 */
namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate.Services
{
    internal enum AlpvRequestCommand
    {
        New,
        Upload,
        Save
    }
}
