using System;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence
{
    /// <summary>
    /// A generic implementation of `IObjectStoreService` that encapsulates the storage of objects using the Milestone interface.
    /// 
    /// Load() will attempt to load an instance of a type T from a Milestone configuration.
    /// 
    /// Save() will attempt to save an instance of a type T to a Milestone configuration.
    /// </summary>
    /// <typeparam name="T">The type of the object being persisted.</typeparam>
    class MilestoneObjectStoreService<T> : IObjectStoreService<T>
    {
        /// <summary>
        /// Identifies the configuration entry; userPrivate selects per-user storage instead of
        /// shared storage.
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
                // Throws instead of returning false when the application is logged out.
                return TryLoad(out _);
            }
        }

        public virtual T Load()
        {
            if (TryLoad(out T dataObject))
            {
                return dataObject;
            }
            else
            {
                // A missing entry yields a new instance from the parameterless constructor, so T
                // must have one.
                return (T)Activator.CreateInstance(typeof(T));
            }
        }

        public virtual bool Save(T dataObject)
        {
            // The object is serialized to text and parsed again because the Milestone
            // configuration call takes an XmlElement.
            var serializationObject = new DataContractSerializer(typeof(T));

            var strBuilder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(strBuilder))
            {
                serializationObject.WriteObject(writer, dataObject);
                writer.Flush();

                // Load the serialized object into a new XmlDocument.
                var settingsDoc = new XmlDocument();
                settingsDoc.LoadXml(strBuilder.ToString());

                XmlElement dataElement = FindFirstElement(settingsDoc);
                Configuration.Instance.SaveOptionsConfiguration(id, userPrivate, dataElement);
            }

            // Always returns true; failures surface as exceptions.
            return true;
        }

        private bool TryLoad(out T dataObject)
        {
            if (!EnvironmentManager.Instance.ApplicationLoggedOn)
            {
                // Thrown before any lookup, so Load and Exists both fail while logged out.
                throw new Exception("Data not available from storage when logged out");
            }
            dataObject = default(T);

            var nodeObject = Configuration.Instance.GetOptionsConfiguration(id, userPrivate);
            if (nodeObject != null)
            {
                var serializationObject = new DataContractSerializer(typeof(T));
                using (var reader = new XmlNodeReader(nodeObject))
                {
                    // Deserialization errors from a corrupt or foreign entry are not caught and
                    // propagate to the caller.
                    dataObject = (T)serializationObject.ReadObject(reader);
                    if (dataObject != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tries to find the first element in an XML tree. In practice, this should be the root element.
        /// 
        /// When the node itself is an element, it is returned. Otherwise the first element among its
        /// direct child nodes is returned.
        /// </summary>
        /// <param name="node">The XML document/node to search.</param>
        /// <returns>The first found element. Throws exception if this element cannot be found.</returns>
        private XmlElement FindFirstElement(XmlNode node)
        {
            // An XmlDocument is not an XmlElement, so a document always goes through the child
            // loop and yields its root element.
            if (node is XmlElement element)
            {
                return element;
            }
            else
            {
                foreach (var childNode in node.ChildNodes)
                {
                    if (childNode is XmlElement childElement && childElement.NodeType == XmlNodeType.Element)
                    {
                        return childElement;
                    }
                }
            }

            throw new Exception("Could not find XML root element");
        }

    }
}
