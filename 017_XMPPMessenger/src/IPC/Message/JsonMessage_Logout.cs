/*
 * Defines a message with no fields of its own, whose constructor only sets the inherited
 * identifier to "Logout".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
namespace XMPPMessenger.IPC.Message
{

        [DataContract]
        public class JsonMessage_Logout : JsonMessage
        {
           public JsonMessage_Logout()
           {
            messageIdentifier = "Logout";
           }
        }

}
