/*
 * Colors a video object can carry. Each EnumMember value gives the member's serialized text
 * separately from its C# name, so renaming a member keeps that text.
 */
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
	public enum KnownColor
	{
		[EnumMember(Value = "Unknown")]
		Unknown = 0,
		[EnumMember(Value = "White")]
		White = 1,
		[EnumMember(Value = "Black")]
		Black = 2,
		[EnumMember(Value = "Gray")]
		Gray = 3,
		[EnumMember(Value = "Red")]
		Red = 4,
		[EnumMember(Value = "Blue")]
		Blue = 5,
		[EnumMember(Value = "Green")]
		Green = 6,
		[EnumMember(Value = "Yellow")]
		Yellow = 7,
	}
}
