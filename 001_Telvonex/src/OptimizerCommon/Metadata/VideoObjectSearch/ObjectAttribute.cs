/*
 * Bit flags naming object attributes that can be combined: for example, ObjectType | Color is 5,
 * and None is 0.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
	[DataContract]
	[Flags]
	public enum ObjectAttribute
	{
		[EnumMember(Value = "None")]
		None = 0,
		[EnumMember(Value = "ObjectType")]
		ObjectType = 1,
		[EnumMember(Value = "VehicleType")]
		VehicleType = 2,
		[EnumMember(Value = "Color")]
		Color = 4,
	}
}
