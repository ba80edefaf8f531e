/*
 * Lists vehicle categories for analytics, with Unknown as zero.
 */
namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
	public enum VehicleType
	{
		Unknown,
		Bus,
		Car,
		Truck,
		Bicycle,
		Motorcycle,
		Bike
	}
}
