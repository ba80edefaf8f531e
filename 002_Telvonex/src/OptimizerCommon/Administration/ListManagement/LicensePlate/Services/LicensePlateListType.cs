namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    /// <summary>
    /// Kind of license plate list; Custom covers lists that are neither allow nor block. None
    /// marks a plate that is not on the list; WhiteList is the allow list.
    /// </summary>
    internal enum LicensePlateListType
    {
        Allow,
        Block,
        Custom,
        None,
        Unspecified,
        WhiteList = Allow
    }
}
