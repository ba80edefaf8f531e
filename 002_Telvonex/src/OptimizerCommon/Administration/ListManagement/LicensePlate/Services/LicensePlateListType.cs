namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate.Services
{
    /// <summary>
    /// Kind of license plate list; Custom covers lists that are neither allow nor block.
    /// </summary>
    internal enum LicensePlateListType
    {
        Allow,
        Block,
        Custom
    }
}
