namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
	/// <summary>
	/// Interface for a condition in a recursive pattern.
	/// </summary>
	internal interface ICondition
	{
		/// <summary>
		/// Property name  - the key against we match the value(s)
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Is this event matching any values?
		/// </summary>
		/// <param name="itemHolder">Holder of values to test.</param>
		bool MatchAny(SimpleItemList itemHolder);
	}
}
