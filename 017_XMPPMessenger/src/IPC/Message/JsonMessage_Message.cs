/*
 * Carries an outgoing text message: recipient Jid, Text, Subject and SentTime, each serialised
 * under its own property name.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace XMPPMessenger.IPC.Message
{
 
    [DataContract]
    public class JsonMessage_Message : JsonMessage
    {
        [DataMember(Name = "Jid")]
        public string Jid { get; set; }

        [DataMember(Name = "Text")]
        public string Text { get; set; }

        [DataMember(Name = "Subject")]
        public string Subject { get; set; }

        [DataMember(Name = "SentTime")]
        public DateTime SentTime { get; set; }


        /// <summary>
        /// All four values are stored as given, with no checks, and the identifier is fixed to
        /// "Message".
        /// </summary>
        public JsonMessage_Message(string jid, string text, string subject, DateTime sentTime)
        {
            Jid = jid;
            Text = text;
            Subject = subject;
            SentTime = sentTime;
            messageIdentifier = "Message";
        }


    }
}
