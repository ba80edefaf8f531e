/*
 * Hint for a light or dark theme; None, the zero value, gives no hint.
 */
namespace Telvonex.OptimizerCommon.UI
{
    internal enum ThemeHint
    {
        None,
        Light,
        Dark
    }
}
