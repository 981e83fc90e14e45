/*
 * Defines a message with no fields of its own, whose constructor only sets the inherited
 * identifier to "Login".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
namespace XMPPMessenger.IPC.Message
{

        [DataContract]
        public class JsonMessage_Login : JsonMessage
        {
            public JsonMessage_Login()
            {
            messageIdentifier = "Login";
        }
        }

 }
