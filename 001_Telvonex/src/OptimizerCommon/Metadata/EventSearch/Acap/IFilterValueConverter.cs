/*
 * Contract for turning one filter value string into another string.
 */
namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
	public interface IFilterValueConverter
	{
		string GetValue(string value);
	}
}
