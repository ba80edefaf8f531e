using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
	/// <summary>
	/// The concrete object type for a video object.
	/// </summary>
	internal enum ObjectClassType
	{
		// ONVIF specific object type mapped on class types.
		[EnumMember(Value = "Unknown")]
		Unknown = 0,
		/// <summary>
		/// Values 0 to 5 follow ONVIF object types; keep their numbers stable.
		/// </summary>
		[EnumMember(Value = "Other")]
		Other = 1,
		[EnumMember(Value = "Human")]
		Human = 2,
		[EnumMember(Value = "Vehicle")]
		Vehicle = 3,
		[EnumMember(Value = "Animal")]
		Animal = 4,
		[EnumMember(Value = "Face")]
		Face = 5,

		//XProtect internal types.
		[EnumMember(Value = "LicensePlate")]
		LicensePlate = 6,
		/// <summary>
		/// Vehicle subtypes are separate class types here, distinct from the VehicleType enum's
		/// numbering.
		/// </summary>
		[EnumMember(Value = "Bus")]
		Bus = 7,
		[EnumMember(Value = "Car")]
		Car = 8,
		[EnumMember(Value = "Truck")]
		Truck = 9,
		[EnumMember(Value = "Bike")]
		Bike = 10,
	}
}
