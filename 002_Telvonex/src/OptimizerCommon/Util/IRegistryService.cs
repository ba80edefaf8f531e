/*
 * Reads, writes and deletes named string and bool values; each read takes a default value, and
 * isUserSpecific, false unless given, selects a per-user store.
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
