/*
 * Declares the callback signature for match events, taking a sender and MatchEventArgs.
 */
namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    internal delegate void MatchEventHandler(object sender, MatchEventArgs e);
}
