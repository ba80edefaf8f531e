namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
	public interface IAcapFilterDefinition
	{
		/// <summary>
		/// Gets the string from servers' Analytics Event table.
		/// </summary>
		string MetadataKey { get; }

		/// <summary>
		/// Converts the filter values into <see cref="MetadataKey"/> values.
		/// </summary>
		IFilterValueConverter Converter { get; }

		/// <summary>
		/// Takes a filter value and returns the string to match against MetadataKey.
		/// </summary>
		string GetValue(string value);
	}
}
