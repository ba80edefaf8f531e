/*
 * Maps five module types to resource strings, and any other value to its enum name, which Module
 * uses to detect the fallback.
 */
namespace Telvonex.OptimizerCommon.SystemControl
{
	internal static class ModuleTypeDescription
	{
		public static string AsDisplayString(this ModuleType type)
		{
			switch (type)
			{
				case ModuleType.Unknown:
					return ResourcesCommon.ModuleTypeUnknownPlugin;
				case ModuleType.OptimizerClientPlugins:
					return ResourcesCommon.ModuleTypeClientPlugins;
				case ModuleType.BodyWornExtension:
					return ResourcesCommon.ModuleTypeBodyWornExtension;
				case ModuleType.EventPlugin:
					return ResourcesCommon.ModuleTypeEventServerPlugin;
				case ModuleType.MetadataProcessor:
					return ResourcesCommon.ModuleTypeMetadataProcessor;
				default:
					return type.ToString();
			}
		}
	}
}
