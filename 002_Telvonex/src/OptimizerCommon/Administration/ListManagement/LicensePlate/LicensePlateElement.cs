namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    /// <summary>
    /// One plate on a list, with the list's type.
    /// </summary>
    internal class LicensePlateElement
    {
        public string LicensePlate { get; set; }

        public LicensePlateListType ListType { get; set; }

        public string Owner { get; set; }

        public string Comment { get; set; }
    }
}
