using System.Windows;

namespace Telvonex.EventExplorer.Dashboard.UI.Customize.Charts
{
    /// <summary>
    /// Template icons, looked up by ChartTypeToIconConverter as "TemplateIcon" + chart kind.
    /// </summary>
    public partial class Icons : ResourceDictionary
    {
    }
}
