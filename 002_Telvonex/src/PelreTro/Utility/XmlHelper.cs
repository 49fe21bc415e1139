using System.Xml;

namespace PelreTro.Utility
{
    static class XmlHelper
    {
        /// <summary>
        /// Creates an XmlElement containing a root node and a child element.
        /// The root node is usefull when processing the res
        /// </summary>
        internal static XmlElement ToXml(string key, string value)
        {
            var xmlDocument = new XmlDocument();
            var root = xmlDocument.CreateElement("root");
            xmlDocument.AppendChild(root);

            var element = xmlDocument.CreateElement(key);
            element.InnerText = value;
            root.AppendChild(element);

            return root;

        }

        /// <summary>
        /// Returns the fallback only when the node is null; a node that exists but is empty returns
        /// an empty string.
        /// </summary>
        internal static string GetInnerText(XmlNode xmlNode, string defaultValue)
        {
            if (xmlNode != null)
            {
                return xmlNode.InnerText;
            }
            return defaultValue;
        }
    }
}
