/*
 * Describes a skin for XmlSerializer, with a name and version as attributes and one child element
 * for each area of the interface.
 */
using log4net;
using System;
using System.Xml.Serialization;

namespace XMPPMessenger.Model
{
    public class Skin
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Version")]
        public string Version { get; set; }

        /// <summary>
        /// The XML element and attribute names are given explicitly, so the properties can be
        /// renamed without breaking existing skin files, but changing these strings would.
        /// </summary>
        [XmlElement("Verlauf")]
        public VerlaufSkin Verlauf { get; set; }

        [XmlElement("Kurzwahlen")]
        public KurzwahlenSkin Kurzwahlen { get; set; }

        [XmlElement("Message")]
        public MessageSkin Message { get; set; }

        [XmlElement("Presence")]
        public PresenceSkin Presence { get; set; }

        [XmlElement("Contacts")]
        public ContactsSkin Contacts { get; set; }

        [XmlElement("Chat")]
        public ChatSkin Chat { get; set; }

        [XmlElement("Common")]
        public CommonSkin Common { get; set; }

        [XmlElement("Settings")]
        public SettingsSkin Settings { get; set; }

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
