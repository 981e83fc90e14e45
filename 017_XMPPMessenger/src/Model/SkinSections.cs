/*
 * Plain classes that XmlSerializer fills from the skin file, one per section of the Skin. Each
 * property reads the child element named in its attribute, so names in the file must match
 * exactly. Colors are kept as the element's text and are not parsed here.
 */
using System.Xml.Serialization;

namespace XMPPMessenger.Model
{
    // Sections of the skin file (Skin); an element missing from the file leaves its property null.

    public class MessageSkin
    {
        /// <summary>
        /// A double is a value type, so when this element is missing it stays 0 rather than null.
        /// </summary>
        [XmlElement("MessageCornerRadius")]
        public double MessageCornerRadius { get; set; }
        /// <summary>
        /// Holds the raw text of the element; this class does not check that it is a valid color.
        /// </summary>
        [XmlElement("IncomingMessageBackgroundColor")]
        public string IncomingMessageBackgroundColor { get; set; }
        [XmlElement("OutgoingMessageBackgroundColor")]
        public string OutgoingMessageBackgroundColor { get; set; }
        [XmlElement("IncomingMessageForegroundColor")]
        public string IncomingMessageForegroundColor { get; set; }
        [XmlElement("OutgoingMessageForegroundColor")]
        public string OutgoingMessageForegroundColor { get; set; }
    }

    public class PresenceSkin
    {
        [XmlElement("PresenceAvailableColor")]
        public string PresenceAvailableColor { get; set; }
        [XmlElement("PresenceAwayColor")]
        public string PresenceAwayColor { get; set; }
        [XmlElement("PresenceDndColor")]
        public string PresenceDndColor { get; set; }
        [XmlElement("PresenceOnPhoneColor")]
        public string PresenceOnPhoneColor { get; set; }
        /// <summary>
        /// This element name has no "Color" suffix, unlike its neighbours; the skin file has to use
        /// it exactly as written.
        /// </summary>
        [XmlElement("PresenceUnknown")]
        public string PresenceUnknown { get; set; }
    }

    public class ContactsSkin
    {
        [XmlElement("ContactNameColor")]
        public string ContactNameColor { get; set; }
        [XmlElement("ContactNameActiveColor")]
        public string ContactNameActiveColor { get; set; }
        [XmlElement("ContactAddressColor")]
        public string ContactAddressColor { get; set; }
        [XmlElement("ContactAddressActiveColor")]
        public string ContactAddressActiveColor { get; set; }
        [XmlElement("ContactStateActiveColor")]
        public string ContactStateActiveColor { get; set; }
        [XmlElement("ContactStateInactiveColor")]
        public string ContactStateInactiveColor { get; set; }
        [XmlElement("ContactStateNoJidColor")]
        public string ContactStateNoJidColor { get; set; }
        [XmlElement("ContactStateUnknownColor")]
        public string ContactStateUnknownColor { get; set; }
    }

    public class ChatSkin
    {
        /// <summary>
        /// One color for each of the four Message.SentStateType values: Sent, Delivered, Read and
        /// Error.
        /// </summary>
        [XmlElement("MessageSentColor")]
        public string MessageSentColor { get; set; }
        [XmlElement("MessageDeliveredColor")]
        public string MessageDeliveredColor { get; set; }
        [XmlElement("MessageReadColor")]
        public string MessageReadColor { get; set; }
        [XmlElement("MessageErrorColor")]
        public string MessageErrorColor { get; set; }
    }

    /// <summary>
    /// No properties, so XmlSerializer reads this section as an empty object and ignores any child
    /// elements.
    /// </summary>
    public class CommonSkin
    {
    }

    /// <summary>
    /// Also empty, so any content in this section of the file is skipped the same way.
    /// </summary>
    public class SettingsSkin
    {
    }
}
