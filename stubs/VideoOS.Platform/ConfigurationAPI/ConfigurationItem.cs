// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.ConfigurationAPI
{
    /// <summary>
    /// One node of the configuration API's tree. Children holds what was fetched, when
    /// ChildrenFilled is set.
    /// </summary>
    public class ConfigurationItem
    {
        internal ConfigurationItem(string path, string itemType, params Property[] properties)
        {
            Path = path;
            ItemType = itemType;
            Properties = properties;
        }

        public string Path { get; }

        public string ItemType { get; }

        public Property[] Properties { get; }

        public ConfigurationItem[] Children { get; set; }

        public bool ChildrenFilled { get; set; }
    }

    public class Property
    {
        internal Property(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; }
    }

    /// <summary>
    /// Restricts a tree read to items of one type. The property filters are not applied.
    /// </summary>
    public class ItemFilter
    {
        public ItemFilter(string itemType, PropertyFilter[] propertyFilters)
        {
        }
    }

    public class PropertyFilter
    {
    }

    /// <summary>
    /// A failure of the configuration API; the plug-in only catches it.
    /// </summary>
    public class ConfigurationFaultException
    {
        public class ServerExceptionFault
        {
        }
    }
}
