/*
 * Implemented by UI parts that can restyle themselves for a given Theme.
 */
namespace Telvonex.OptimizerCommon.UI
{
    internal interface ISupportTheme
    {
        void ApplyTheme(Theme theme);
    }
}
