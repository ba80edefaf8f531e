using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
	internal enum MessageType
	{
		/// <summary>
		/// Queries and results alternate: a query has an odd value and its result the next even
		/// value.
		/// </summary>
		[EnumMember(Value = "Unknown")]
		Unknown = 0,

		//Request metadata discovery over a time interval.
		[EnumMember(Value = "DiscoveryQuery")]
		DiscoveryQuery = 1,

		//Return metadata discovery.
		[EnumMember(Value = "DiscoveryResult")]
		DiscoveryResult = 2,

		//Request a precise metadata search.
		[EnumMember(Value = "DataQuery")]
		DataQuery = 3,

		//Return metadata search result.
		[EnumMember(Value = "DataResult")]
		DataResult = 4,
	}
}
