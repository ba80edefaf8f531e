/*
 * Lists three filter kinds: PlateText, Direction and LpImage.
 */
namespace Telvonex.EventExplorer.LpTab
{
    public enum AcapFilterType
    {
        PlateText,
        Direction,
        LpImage
    }
}
