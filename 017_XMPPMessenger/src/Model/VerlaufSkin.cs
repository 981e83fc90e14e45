/*
 * XML-serializable colour settings for the Verlauf list and its items. XmlSerializer maps each
 * property to an element of the same name. Values stay plain strings, so nothing here checks their
 * format.
 */
using System.Xml.Serialization;

namespace XMPPMessenger.Model
{
    public class VerlaufSkin
    {
        [XmlElement("VerlaufListBackgroundColor")]
        public string VerlaufListBackgroundColor { get; set; }

        [XmlElement("VerlaufBackgroundColor")]
        public string VerlaufBackgroundColor { get; set; }

        [XmlElement("VerlaufMissedCallTextColor")]
        public string VerlaufMissedCallTextColor { get; set; }

        [XmlElement("VerlaufTextColor")]
        public string VerlaufTextColor { get; set; }

        [XmlElement("VerlaufUnreadChatTextColor")]
        public string VerlaufUnreadChatTextColor { get; set; }

        [XmlElement("ItemActionButtonColor")]
        public string ItemActionButtonColor { get; set; }

        [XmlElement("ItemActionButtonHighlightColor")]
        public string ItemActionButtonHighlightColor { get; set; }

        /// <summary>
        /// These element names match the presence-marker colours in KurzwahlenSkin, but each skin
        /// object holds and serializes its own copy.
        /// </summary>
        [XmlElement("PresenceMarkerForegroundColor")]
        public string PresenceMarkerForegroundColor { get; set; }

        [XmlElement("PresenceMarkerBackgroundColor")]
        public string PresenceMarkerBackgroundColor { get; set; }
    }
}
