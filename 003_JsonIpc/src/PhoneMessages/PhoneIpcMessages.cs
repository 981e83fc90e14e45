/*
 * Declares the message contracts sent to the phone, each deriving from JsonMessage and setting
 * messageIdentifier to its class name without the JsonMessage_ prefix. OpenSettings, Foreground,
 * Shutdown and UpdateCalllists have no DataMember, so their JSON carries only what the base class
 * contributes, and the identifier alone acts as the command. The other classes add named fields,
 * serialized by JsonSerializer.Serialize.
 */
using System.Runtime.Serialization;

namespace JsonIpc.PhoneMessages
{
    /*
 * JsonMessage classes to be send to the phone
 */
    [DataContract]
    public class JsonMessage_OpenSettings : JsonMessage
    {
        public JsonMessage_OpenSettings()
        {
            messageIdentifier = "OpenSettings";
        }
    }

    [DataContract]
    public class JsonMessage_ChangeSkin : JsonMessage
    {
        [DataMember(Name = "Name")]
        public string Name { get; set; }

        public JsonMessage_ChangeSkin()
        {
            messageIdentifier = "ChangeSkin";
        }
    }

    [DataContract]
    public class JsonMessage_Chat : JsonMessage
    {
        [DataMember(Name = "OtherParty")]
        public string OtherParty { get; set; }

        [DataMember(Name = "DisplayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "Message")]
        public string Message { get; set; }

        public JsonMessage_Chat()
        {
            messageIdentifier = "Chat";
        }
    }

    [DataContract]
    public class JsonMessage_Dial : JsonMessage
    {
        [DataMember(Name = "Number")]
        public string Number { get; set; }

        public JsonMessage_Dial()
        {
            messageIdentifier = "Dial";
        }
    }

    [DataContract]
    public class JsonMessage_Foreground : JsonMessage
    {
        public JsonMessage_Foreground()
        {
            messageIdentifier = "Foreground";
        }
    }

    [DataContract]
    public class JsonMessage_SetPhoneState : JsonMessage
    {
        [DataMember(Name = "Number")]
        public string Number { get; set; }

        /// <summary>
        /// The property is State but the JSON key is Status, so the receiving side must read
        /// Status, whereas JsonMessage_OnPhonestateNotification uses the key State for its int.
        /// </summary>
        [DataMember(Name = "Status")]
        public int State { get; set; }

        public JsonMessage_SetPhoneState()
        {
            messageIdentifier = "SetPhoneState";
        }
    }

    [DataContract]
    public class JsonMessage_Shutdown : JsonMessage
    {
        public JsonMessage_Shutdown()
        {
            messageIdentifier = "Shutdown";
        }
    }

    [DataContract]
    public class JsonMessage_UpdateSpeeddial : JsonMessage
    {
        /// <summary>
        /// Id has no initializer, so an unset Id goes out as 0, just as unset Intern and Dialnow go
        /// out as false.
        /// </summary>
        [DataMember(Name = "Id")]
        public int Id { get; set; }

        [DataMember(Name = "Label")]
        public string Label { get; set; }

        /// <summary>
        /// Jid and Number are separate keys. Both are always sent, as null when unassigned, because
        /// DataContractJsonSerializer emits default values unless EmitDefaultValue is false.
        /// </summary>
        [DataMember(Name = "Jid")]
        public string Jid { get; set; }

        [DataMember(Name = "Number")]
        public string Number { get; set; }

        [DataMember(Name = "Intern")]
        public bool Intern { get; set; }

        [DataMember(Name = "Dialnow")]
        public bool Dialnow { get; set; }

        public JsonMessage_UpdateSpeeddial()
        {
            messageIdentifier = "UpdateSpeeddial";
        }
    }

    [DataContract]
    public class JsonMessage_UpdateCalllists : JsonMessage
    {
        public JsonMessage_UpdateCalllists()
        {
            messageIdentifier = "UpdateCalllists";
        }
    }
}
