/*
 * Declares the data contracts for callback notifications, one class per event. Each class derives
 * from JsonMessage, and its constructor sets messageIdentifier to the class name without the
 * JsonMessage_ prefix. Of each class's own members, only properties marked DataMember become JSON
 * keys, under the Name given, so changing a Name changes the wire format on both sides.
 * JsonSerializer.Serialize and Deserialize move these classes to and from JSON text. DataContract
 * deserialization does not run constructors, so a received instance holds messageIdentifier only
 * if the base class maps it as a data member.
 */
using System;
using System.Runtime.Serialization;

namespace JsonIpc
{
    namespace Callbacks
    {
        [DataContract]
        public class JsonMessage_OnChatStateNotification : JsonMessage
        {
            [DataMember(Name = "From")]
            public string From { get; set; }

            /// <summary>
            /// State travels as a bare int, and the serializer passes any value through unchecked,
            /// so only the code that reads it gives each number a meaning.
            /// </summary>
            [DataMember(Name = "State")]
            public int State { get; set; }

            /// <summary>
            /// Every class here follows this pattern: the constructor only sets the identifier, so
            /// an instance built with new carries it before any property is assigned.
            /// </summary>
            public JsonMessage_OnChatStateNotification()
            {
                messageIdentifier = "OnChatStateNotification";
            }
        }

        [DataContract]
        public class JsonMessage_OnConnected : JsonMessage
        {
            [DataMember(Name = "Jid")]
            public string Jid { get; set; }

            public JsonMessage_OnConnected()
            {
                messageIdentifier = "OnConnected";
            }
        }

        [DataContract]
        public class JsonMessage_OnConnectionFailed : JsonMessage
        {
            [DataMember(Name = "Reason")]
            public string Reason { get; set; }

            public JsonMessage_OnConnectionFailed()
            {
                messageIdentifier = "OnConnectionFailed";
            }
        }

        [DataContract]
        public class JsonMessage_OnDeliveryReceipt : JsonMessage
        {
            [DataMember(Name = "OtherParty")]
            public string OtherParty { get; set; }

            [DataMember(Name = "MessageId")]
            public string MessageId { get; set; }

            /// <summary>
            /// DataContractJsonSerializer writes DateTime in its \/Date(milliseconds)\/ form, not
            /// ISO 8601, so the peer must parse that form; the same holds for every DateTime member
            /// in this file.
            /// </summary>
            [DataMember(Name = "Timestamp")]
            public DateTime Timestamp { get; set; }

            public JsonMessage_OnDeliveryReceipt()
            {
                messageIdentifier = "OnDeliveryReceipt";
            }
        }

        [DataContract]
        public class JsonMessage_OnDisconnected : JsonMessage
        {
            [DataMember(Name = "Reason")]
            public string Reason { get; set; }

            /// <summary>
            /// A missing key leaves an int member such as ReasonCode at 0, because no constructor
            /// or initializer runs on deserialization, so 0 cannot be told apart from an absent
            /// value.
            /// </summary>
            [DataMember(Name = "ReasonCode")]
            public int ReasonCode { get; set; }

            public JsonMessage_OnDisconnected()
            {
                messageIdentifier = "OnDisconnected";
            }
        }

        [DataContract]
        public class JsonMessage_OnFileMessage : JsonMessage
        {
            /// <summary>
            /// A missing string key leaves the property null, not empty, since nothing here assigns
            /// a default.
            /// </summary>
            [DataMember(Name = "MessageId")]
            public string MessageId { get; set; }

            [DataMember(Name = "OtherParty")]
            public string OtherParty { get; set; }

            [DataMember(Name = "Filepath")]
            public string Filepath { get; set; }

            [DataMember(Name = "Filename")]
            public string Filename { get; set; }

            /// <summary>
            /// Filesize is an int, so it cannot hold values above 2,147,483,647.
            /// </summary>
            [DataMember(Name = "Filesize")]
            public int Filesize { get; set; }

            [DataMember(Name = "Senttime")]
            public DateTime Senttime { get; set; }

            [DataMember(Name = "Sibling")]
            public bool Sibling { get; set; }

            [DataMember(Name = "AttachmentDescriptor")]
            public string AttachmentDescriptor { get; set; }

            public JsonMessage_OnFileMessage()
            {
                messageIdentifier = "OnFileMessage";
            }
        }

        [DataContract]
        public class JsonMessage_OnHealthStatus : JsonMessage
        {
            [DataMember(Name = "Reason")]
            public string Reason { get; set; }

            [DataMember(Name = "Error")]
            public string Error { get; set; }

            [DataMember(Name = "Type")]
            public string Type { get; set; }

            [DataMember(Name = "Code")]
            public int Code { get; set; }

            public JsonMessage_OnHealthStatus()
            {
                messageIdentifier = "OnHealthStatus";
            }
        }

        [DataContract]
        public class JsonMessage_OnPhonestateNotification : JsonMessage
        {
            [DataMember(Name = "Number")]
            public string Number { get; set; }

            [DataMember(Name = "State")]
            public int State { get; set; }

            public JsonMessage_OnPhonestateNotification()
            {
                messageIdentifier = "OnPhonestateNotification";
            }
        }

        [DataContract]
        public class JsonMessage_OnPresenceNotification : JsonMessage
        {
            [DataMember(Name = "From")]
            public string From { get; set; }

            [DataMember(Name = "Message")]
            public string Message { get; set; }

            [DataMember(Name = "State")]
            public int State { get; set; }

            [DataMember(Name = "Source")]
            public int Source { get; set; }
            
            [DataMember(Name = "OnPhone")]
            public bool OnPhone { get; set; }

            public JsonMessage_OnPresenceNotification()
            {
                messageIdentifier = "OnPresenceNotification";
            }
        }

        /// <summary>
        /// Its data members match JsonMessage_OnDeliveryReceipt key for key, so JSON from these two
        /// classes differs only in whatever the base class JsonMessage adds.
        /// </summary>
        [DataContract]
        public class JsonMessage_OnReadReceipt : JsonMessage
        {
            [DataMember(Name = "OtherParty")]
            public string OtherParty { get; set; }

            [DataMember(Name = "MessageId")]
            public string MessageId { get; set; }

            [DataMember(Name = "Timestamp")]
            public DateTime Timestamp { get; set; }

            public JsonMessage_OnReadReceipt()
            {
                messageIdentifier = "OnReadReceipt";
            }
        }

        [DataContract]
        public class JsonMessage_OnSubscriptionRequest : JsonMessage
        {
            [DataMember(Name = "From")]
            public string From { get; set; }

            [DataMember(Name = "Message")]
            public string Message { get; set; }

            public JsonMessage_OnSubscriptionRequest()
            {
                messageIdentifier = "OnSubscriptionRequest";
            }
        }

        [DataContract]
        public class JsonMessage_OnTextMessage : JsonMessage
        {
            [DataMember(Name = "MessageId")]
            public string MessageId { get; set; }

            [DataMember(Name = "OtherParty")]
            public string OtherParty { get; set; }

            [DataMember(Name = "Text")]
            public string Text { get; set; }

            [DataMember(Name = "Subject")]
            public string Subject { get; set; }

            [DataMember(Name = "Senttime")]
            public DateTime Senttime { get; set; }

            [DataMember(Name = "Sibling")]
            public bool Sibling { get; set; }

            [DataMember(Name = "Secure")]
            public bool Secure { get; set; }

            /// <summary>
            /// Error here is a bool, while JsonMessage_OnHealthStatus declares Error as a string,
            /// so the same JSON key carries different types in the two messages.
            /// </summary>
            [DataMember(Name = "Error")]
            public bool Error { get; set; }

            public JsonMessage_OnTextMessage()
            {
                messageIdentifier = "OnTextMessage";
            }
        }
    }
}
