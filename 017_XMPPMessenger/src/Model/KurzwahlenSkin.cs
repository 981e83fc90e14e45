/*
 * XML-serializable set of colour values for the Kurzwahlen list, its entries and presence markers.
 * Each property maps to an element of the same name and keeps the colour as an unparsed string.
 */
using System.Xml.Serialization;

namespace XMPPMessenger.Model
{
    public class KurzwahlenSkin
    {
        [XmlElement("KurzwahlenListBackgroundColor")]
        public string KurzwahlenListBackgroundColor { get; set; }
        [XmlElement("KurzwahlBackgroundColor")]
        public string KurzwahlBackgroundColor { get; set; }
        [XmlElement("PresenceMarkerForegroundColor")]
        public string PresenceMarkerForegroundColor { get; set; }
        [XmlElement("PresenceMarkerBackgroundColor")]
        public string PresenceMarkerBackgroundColor { get; set; }
        
    }
}
