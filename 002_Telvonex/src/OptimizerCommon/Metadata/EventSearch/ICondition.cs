/*
 * Names a condition and tests whether it matches any entry of a SimpleItemList.
 */
namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    internal interface ICondition
    {
        string Name { get; }

        bool MatchAny(SimpleItemList itemHolder);
    }
}
