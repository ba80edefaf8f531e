/*
 * Maps one filter value string to another string form.
 */
namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public interface IFilterValueConverter
    {
        string GetValue(string value);
    }
}
