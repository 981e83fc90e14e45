/*
 * Defines a message with no fields of its own, whose constructor only sets the inherited
 * identifier to "RequestXMPPConnectionState".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace XMPPMessenger.IPC.Message
{
    
    [DataContract]
    public class JsonMessage_RequestXMPPConnectionState : JsonMessage
    {
        public JsonMessage_RequestXMPPConnectionState()
        {
            messageIdentifier = "RequestXMPPConnectionState";
        }

    }
}
