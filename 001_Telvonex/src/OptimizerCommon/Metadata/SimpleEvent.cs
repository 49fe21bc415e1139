/*
 * XmlSerializer mappings for one ONVIF tt:Message: optional Source, Key and Data lists of
 * name/value SimpleItems, plus the UtcTime and PropertyOperation attributes. The topic comes from
 * the enclosing notification and is set after deserialization. ToString builds display text with
 * the topic, minus namespace prefixes, on one line. Every item follows as Name=Value, each
 * followed by "; ".
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata
{
    // XML will look something like
    //    <wsnt: NotificationMessage>
    //      < wsnt:Topic Dialect = "http://www.onvif.org/ver10/tns/topicExpression/ConcreteSet">
    //         tns1:Device/Trigger/axtev:DigitalInput//.
    //      </wsnt:Topic>
    //      <wsnt:Message>
    //          <tt:Message UtcTime = "2019-01-14T15:54:46.287Z" PropertyOperation="Changed">
    //              <tt:Source>
    //                  <tt:SimpleItem Name="port" Value="0"></tt:SimpleItem>
    //              </tt:Source>
    //              <tt:Data>
    //                  <tt:SimpleItem Name="state" Value="1"></tt:SimpleItem>
    //              </tt:Data>
    //          </tt:Message>
    //      </wsnt:Message>
    //   </wsnt: NotificationMessage>

    // <Message xmlns="http://www.onvif.org/ver10/schema" UtcTime="2019-01-14T15:54:46.287Z" PropertyOperation="Changed">
    [XmlRoot(ElementName = "Message", Namespace = "http://www.onvif.org/ver10/schema")]
    public class SimpleEvent
    {
        [XmlElement("Source")]
        public SimpleItemList Source { get; set; }
        [XmlElement("Key")]
        public SimpleItemList Key { get; set; }
        [XmlElement("Data")]
        public SimpleItemList Data { get; set; }

        [XmlIgnore]
        public string Topic { get; set; }

        [XmlAttribute("UtcTime")]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Events whose operation is "Initialized" are rejected by EventRule.Match.
        /// </summary>
        [XmlAttribute("PropertyOperation")]
        public string PropertyOperation { get; set; }
        
        public override string ToString()
        {
            // Each prefix ending in a colon is removed, so tns1:Device/Trigger/axtev:DigitalInput
            // becomes Device/Trigger/DigitalInput.
            string ret = Regex.Replace(Topic, @"[^/:]+:", string.Empty) + "\n";

            if (Source != null)
            {
                foreach (var item in Source.Items)
                {
                    ret += item + "; ";
                }
            }
            if (Key != null)
            {
                foreach (var item in Key.Items)
                {
                    ret += item + "; ";
                }
            }
            if (Data != null)
            {
                foreach (var item in Data.Items)
                {
                    ret += item + "; ";
                }
            }
            return ret;
        }
    }

    public class SimpleItem
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlAttribute("Value")]
        public string Value { get; set; }

        private readonly int maxTextDisplayLength = 72;

        public override string ToString()
        {
            // Values longer than 72 characters keep their first 69 plus "...", so a 100-character
            // value shows as 72 characters.
            if (Value.Length > maxTextDisplayLength)
            {
                return Name + "=" + this.Value.Substring(0, maxTextDisplayLength - 3) + "...";
            }
            return Name + "=" + Value;
        }
    }

    public class SimpleItemList
    {
        /// <summary>
        /// Repeated SimpleItem elements map straight into Items with no wrapper element, matching
        /// the direct children of Source, Key or Data.
        /// </summary>
        [XmlElement("SimpleItem", typeof(SimpleItem))]
        public System.Collections.Generic.List<SimpleItem> Items { get; set; }
    }
}
