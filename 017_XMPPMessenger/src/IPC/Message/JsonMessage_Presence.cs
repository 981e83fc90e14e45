/*
 * Carries a presence update for one Jid: integer Status and Source codes, a status text and a
 * ValidUntil value of type long, each serialised under its own property name.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
namespace XMPPMessenger.IPC.Message
{

        [DataContract]
        public class JsonMessage_Presence : JsonMessage
        {


            [DataMember(Name = "Jid")]
            public string Jid { get; set; }

            [DataMember(Name = "Status")]
            public int Status { get; set; }

            [DataMember(Name = "StatusMessage")]
            public string StatusMessage { get; set; }

            [DataMember(Name = "Source")]
            public int Source { get; set; }

            [DataMember(Name = "ValidUntil")]
            public long ValidUntil { get; set; }

            /// <summary>
            /// Stores the arguments unchanged, so the caller decides what the codes and ValidUntil
            /// mean, then tags the message "Presence".
            /// </summary>
            public JsonMessage_Presence(string jid, int status, string statusMessage, int source, long validUntil)
            {
                Jid = jid;
                Status = status;
                StatusMessage = statusMessage;
                Source = source;
                ValidUntil = validUntil;
                messageIdentifier = "Presence";
            }


        }

}
