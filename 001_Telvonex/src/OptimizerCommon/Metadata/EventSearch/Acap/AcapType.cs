/*
 * Enumerates the Acap kinds a search can target; Unknown is zero.
 */
namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
	public enum AcapType
	{
		Unknown,
		Alpv,
		FfGroup,
		FfGroupCammra,
		Vaxtor,
		VaxtorContainer,
		SpeedMonitor,
	}
}
