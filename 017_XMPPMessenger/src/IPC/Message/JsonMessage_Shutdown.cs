/*
 * Defines a message with no fields of its own, tagged "Shutdown"; XmppNamedPipeClient closes the
 * main window when it receives one.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
namespace XMPPMessenger.IPC.Message
{

        [DataContract]
        public class JsonMessage_Shutdown : JsonMessage
        {
           public JsonMessage_Shutdown()
           {
            messageIdentifier = "Shutdown";
           }
        }

}
