namespace Telvonex.OptimizerCommon.UI.Wpf.Theme
{
    /// <summary>
    /// The plug-in assemblies that hold themed XAML resources.
    /// </summary>
    internal enum OptimizerAssembly
    {
        LPV
    }
}
