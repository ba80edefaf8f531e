namespace Telvonex.EventExplorer.Dashboard.ViewModels.CameraViews
{
    /// <summary>
    /// Type of camera views
    /// </summary>
    public enum CameraViewType
    {
        /// <summary>
        /// Operator's own views or all cameras.
        /// </summary>
        OperatorView,
        AllCamerasView
    }
}
