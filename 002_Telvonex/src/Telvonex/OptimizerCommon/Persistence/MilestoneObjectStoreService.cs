/*
 * Stores and reads one object of type T as XML in the XProtect options configuration under a fixed
 * Guid, either shared or per user. Save serializes the object with DataContractSerializer into a
 * string, reparses it into an XmlDocument and passes the root element to SaveOptionsConfiguration.
 * TryLoad fetches the stored node and deserializes it. Exists and Load both go through TryLoad, so
 * they require a logged-on application and throw otherwise.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence
{
    /// <summary>
    /// Generic class for persisting and retrieving data to/from Milestone's storage
    /// </summary>
    /// <typeparam name="T">Class that will be serialized to storage. MUST be decorated with [DataContract]</typeparam>
    internal class MilestoneObjectStoreService<T> : IObjectStoreService<T>
    {
        /// <summary>
        /// Key of the options entry; together with userPrivate it selects which stored XML is read
        /// and written.
        /// </summary>
        private readonly Guid id;
        private readonly bool userPrivate;

        public MilestoneObjectStoreService(Guid id, bool userPrivate = false)
        {
            this.id = id;
            this.userPrivate = userPrivate;
        }

        public virtual bool Exists
        {
            get
            {
                // Deserializes the stored object just to learn whether one is there.
                return TryLoad(out var _);
            }
        }

        public virtual T Load()
        {
            if (TryLoad(out var preferences))
            {
                return preferences;
            }
            else
            {
                // Falls back to a newly constructed T when nothing is stored, so T needs a public
                // parameterless constructor.
                return (T)Activator.CreateInstance(typeof(T));
            }
        }

        /// <summary>
        /// Returns true once SaveOptionsConfiguration returns; failures show up only as exceptions.
        /// </summary>
        public virtual bool Save(T dataObject)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            StringBuilder result = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(result))
            {
                serializer.WriteObject(writer, dataObject);
                writer.Flush();
                // The serialized text is reparsed because the configuration call takes an
                // XmlElement, not a string.
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(result.ToString());
                XmlElement x = FindFirstElement(xmlDocument);
                Configuration.Instance.SaveOptionsConfiguration(this.id, this.userPrivate, x);
            }

            return true;
        }

        private bool TryLoad(out T dataObject)
        {
            if (!EnvironmentManager.Instance.ApplicationLoggedOn)
            {
                throw new Exception("Data not available from storage when logged out");
            }
            dataObject = default(T);
            // A null result means nothing has been saved under this key and userPrivate pair, so
            // TryLoad reports false.
            var xml = Configuration.Instance.GetOptionsConfiguration(this.id, this.userPrivate);
            if (xml != null)
            {
                var s = new DataContractSerializer(typeof(T));
                using (XmlNodeReader reader = new XmlNodeReader(xml))
                {
                    dataObject = (T)s.ReadObject(reader);
                    if (dataObject != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Given the XmlDocument, which is not itself an element, it returns the first element
        /// child and skips the XML declaration the writer emits. It throws if the document has no
        /// element.
        /// </summary>
        private XmlElement FindFirstElement(XmlNode node)
        {
            XmlElement root = node as XmlElement;
            if (root != null)
            {
                return root;
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                XmlElement xmlChild = child as XmlElement;
                if (xmlChild != null && xmlChild.NodeType == XmlNodeType.Element)
                {
                    return xmlChild;
                }
            }
            throw new Exception("Could not find XML root element");
        }
    }
}
