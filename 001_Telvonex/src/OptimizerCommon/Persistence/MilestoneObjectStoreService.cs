/*
 * Persists one object of type T in the VMS options configuration under a fixed Guid, either shared
 * or private to the user. Save serializes with DataContractSerializer to XML and hands the root
 * element to SaveOptionsConfiguration. Load and Exists read that element back through TryLoad and
 * deserialize it. Load falls back to a new T when nothing is stored. Every read throws while the
 * application is logged out, including Exists. The name appears only in log messages.
 */
using Telvonex.LoggerRegistryConfig;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence
{
    [Localizable(false)]
    internal class MilestoneObjectStoreService<T> : IObjectStoreService<T>
    {
        /// <summary>
        /// The id and userPrivate pair selects the storage slot for both reading and writing, so
        /// loading must use the same values as saving. The name falls back to the Guid string.
        /// </summary>
        public MilestoneObjectStoreService(Guid id, bool userPrivate = false, string name = null)
        {
            this.id = id;
            this.userPrivate = userPrivate;
            this.name = string.IsNullOrEmpty(name) ? id.ToString() : name;
        }

        private readonly Guid id;
        private readonly bool userPrivate;
        private readonly string name;

        /// <summary>
        /// Controls only the LogDebug messages. Exceptions still propagate regardless of this
        /// setting.
        /// </summary>
        public bool DebugLogging { get; set; } = true;

        public virtual bool Exists
        {
            get
            {
                // Performs a full read and deserialization just to report presence.
                // Deserialization errors and the logged-out exception propagate from here.
                return TryLoad(out _, out _);
            }
        }

        public virtual T Load()
        {
            if (TryLoad(out var dataObject, out var size))
            {
                LogDebug($"MilestoneObjectStoreService: Successfully read object " +
                    $"({name}, LoggedOn: {EnvironmentManager.Instance.ApplicationLoggedOn}, " +
                    $"Size: {size})");
                return dataObject;
            }

            LogDebug($"MilestoneObjectStoreService: Created new data object " +
                $"({name}, LoggedOn: {EnvironmentManager.Instance.ApplicationLoggedOn})");

            // Requires T to have a public parameterless constructor, otherwise Activator throws.
            // The new object is not stored until Save is called.
            return (T)Activator.CreateInstance(typeof(T));
        }

        public virtual bool Save(T dataObject)
        {
            var dcs = new DataContractSerializer(typeof(T));

            var xmlSb = new StringBuilder();
            // The XmlWriter writes into the StringBuilder. Flush must run before xmlSb is read, or
            // buffered output would be missing from the text.
            using (var writer = XmlWriter.Create(xmlSb))
            {
                dcs.WriteObject(writer, dataObject);
                writer.Flush();

                var xmlDoc = new XmlDocument();
                // The XML is reparsed into an XmlDocument so it can be passed to the configuration
                // API as an XmlElement.
                xmlDoc.LoadXml(xmlSb.ToString());

                // An XmlDocument node is not itself an element, so FindFirstElement returns its
                // first element child, the serialized root.
                var dataRoot = FindFirstElement(xmlDoc);

                Configuration.Instance.SaveOptionsConfiguration(id, userPrivate, dataRoot);

                LogDebug($"MilestoneObjectStoreService: Successfully wrote object " +
                    $"({name}, LoggedOn: {EnvironmentManager.Instance.ApplicationLoggedOn}, " +
                    $"Size: {dataRoot.OuterXml.Length})");
            }

            // Always returns true. Failures surface as exceptions instead.
            return true;
        }

        private bool TryLoad(out T dataObject, out int size)
        {
            // Checked before any read, so Load and Exists fail fast while logged out.
            if (!EnvironmentManager.Instance.ApplicationLoggedOn)
            {
                throw new Exception("Data not available from storage when logged out");
            }

            dataObject = default(T);

            // Returns null when nothing has been stored yet, which leads to the false result
            // below.
            var dataRoot = Configuration.Instance.GetOptionsConfiguration(id, userPrivate);

            if (dataRoot != null)
            {
                var dcs = new DataContractSerializer(typeof(T));

                using (var reader = new XmlNodeReader(dataRoot))
                {
                    // XML that does not match the data contract of T makes ReadObject throw. The
                    // exception passes up to Load or Exists.
                    dataObject = (T)dcs.ReadObject(reader);

                    if (dataObject != null)
                    {
                        size = dataRoot.OuterXml.Length;
                        return true;
                    }
                }
            }

            // Reached when nothing is stored or deserialization yields null. dataObject then keeps
            // its default value.
            size = 0;
            return false;
        }

        private XmlElement FindFirstElement(XmlNode node)
        {
            if (node is XmlElement elem)
            {
                return elem;
            }

            // Searches only direct children and returns the first element. For a document holding
            // an XML declaration followed by the root, the declaration is skipped and the root is
            // returned.
            foreach (XmlNode n in node.ChildNodes)
            {
                if (n is XmlElement parentOptionsElem && parentOptionsElem.NodeType == XmlNodeType.Element)
                {
                    return parentOptionsElem;
                }
            }

            throw new Exception("Could not find XML root element");
        }

        private void LogDebug(string text)
        {
            if (DebugLogging)
            {
                Log.Debug(text);
            }
        }
    }
}
