using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence
{
    /// <summary>
    /// Options of type T kept as XmlSerializer XML in the host's options configuration under id,
    /// per user when userPrivate is set. Options is read on first use; a new T when none is stored.
    /// </summary>
    [Localizable(false)]
    internal class MilestoneUserOptionsStore<T> where T : new()
    {
        private readonly Guid id;
        private readonly bool userPrivate;
        private T options;

        public MilestoneUserOptionsStore(Guid id, bool userPrivate)
        {
            this.id = id;
            this.userPrivate = userPrivate;
        }

        public bool Exists => Configuration.Instance.GetOptionsConfiguration(id, userPrivate) != null;

        public T Options
        {
            get
            {
                if (options == null)
                {
                    var node = Configuration.Instance.GetOptionsConfiguration(id, userPrivate);
                    options = node == null ? new T() : (T)new XmlSerializer(typeof(T)).Deserialize(new XmlNodeReader(node));
                }
                return options;
            }
        }

        public void Save()
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, Options);
            var document = new XmlDocument();
            document.LoadXml(writer.ToString());
            Configuration.Instance.SaveOptionsConfiguration(id, userPrivate, document.DocumentElement);
        }
    }
}
