/*
 * Reads, writes and deletes named string and boolean settings. Reads take a default value, and
 * every call takes an isUserSpecific flag that defaults to false.
 */
namespace Telvonex.OptimizerCommon.Util
{
	internal interface IRegistryService
	{
		string ReadString(string name, string defaultValue, bool isUserSpecific = false);
		void WriteString(string name, string value, bool isUserSpecific = false);
		bool ReadBool(string name, bool defaultValue, bool isUserSpecific = false);
		void WriteBool(string name, bool boolean, bool isUserSpecific = false);
		void DeleteValue(string name, bool isUserSpecific = false);
	}
}
