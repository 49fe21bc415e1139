/*
 * Root type XmlSerializer uses for the list reply: a <reply> element whose repeated <application>
 * children, with no wrapper element, become ApplicationsList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    [Serializable]
    [XmlRoot("reply")]
    public class ApplicationListResponse
    {
        [XmlElement("application")]
        public List<ApplicationInfo> ApplicationsList { get; set; }
    }
}
