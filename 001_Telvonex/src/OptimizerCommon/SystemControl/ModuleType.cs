/*
 * Module kinds with fixed integer values, with Unknown as zero.
 */
namespace Telvonex.OptimizerCommon.SystemControl
{
	public enum ModuleType
	{
		Unknown = 0,
		OptimizerClientPlugins = 1,
		BodyWornExtension = 2,
		EventPlugin = 3,
		MetadataProcessor = 4,
	}
}
