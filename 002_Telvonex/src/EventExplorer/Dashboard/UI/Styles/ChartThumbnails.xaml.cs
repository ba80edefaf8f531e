using System.Windows;

namespace Telvonex.EventExplorer.Dashboard.UI.Styles
{
    /// <summary>
    /// Chart thumbnails, looked up by ChartToThumbnailConverter as "Thumbnail" + chart kind.
    /// </summary>
    public partial class ChartThumbnails : ResourceDictionary
    {
    }
}
