/*
 * Formats a filter value with its first character upper-case and the rest lower-case, e.g. "hELLO"
 * becomes "Hello"; null or empty gives an empty string.
 */
namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public class SentenceCaseFilterValueConverter : IFilterValueConverter
    {
        public string GetValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            return value.Substring(0, 1).ToUpper() + value.Substring(1, value.Length - 1).ToLower();
        }
    }
}
