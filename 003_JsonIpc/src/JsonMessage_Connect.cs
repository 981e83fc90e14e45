/*
 * Message carrying server, user name, password and working folder strings plus an integer Port,
 * sent under the identifier "Connect". Port defaults to 0 until set.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_Connect : JsonMessage
    {
        [DataMember(Name = "Server")]
        public string Server { get; set; }

        [DataMember(Name = "Username")]
        public string Username { get; set; }

        [DataMember(Name = "Password")]
        public string Password { get; set; }

        [DataMember(Name = "WorkingFolder")]
        public string WorkingFolder { get; set; }

        [DataMember(Name = "Port")]
        public int Port { get; set; }

        public JsonMessage_Connect() : base()
        {
            messageIdentifier = "Connect";
        }
    }
}
