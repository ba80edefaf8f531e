namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
	/// <summary>
	/// Represents the method that will handle a match event
	/// with a MatchEventArgs instance.
	/// </summary>
	internal delegate void MatchEventHandler(object sender, MatchEventArgs e);
}
