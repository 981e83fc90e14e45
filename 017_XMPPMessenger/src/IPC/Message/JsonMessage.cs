/*
 * Turns IPC messages into text and back, where the text is a plain identifier prefix followed
 * directly by a JSON object. Serialize writes the messageIdentifier prefix and then the JSON for
 * the object's runtime type. Deserialize splits the text at the first brace and uses the prefix to
 * choose a message subclass. It then deserializes the JSON into that subclass and stores the
 * prefix back on the result. Failures are logged and give an empty string or null rather than an
 * exception.
 */
using XMPPMessenger.Tools;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace XMPPMessenger.IPC.Message
{
    [DataContract]
    public class JsonMessage
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Prefix written before the JSON and restored from it on read; a null value adds nothing
        /// to the output.
        /// </summary>
        protected string messageIdentifier;

        public string Serialize()
        {
            try
            {
                Type type = GetType();
                // Closes the generic Serialize over the runtime type, so a subclass is serialized
                // as itself rather than as JsonMessage.
                MethodInfo method = typeof(JsonSerializer).GetMethod("Serialize").MakeGenericMethod(type);

                // For example, identifier "Login" and JSON {"a":1} give Login{"a":1}.
                return this.messageIdentifier +  (string)method.Invoke(null, new object[] { this});
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }


            return string.Empty;
        }

        public static JsonMessage Deserialize(string json)
        {
            try
            {
                string strIdentifier = string.Empty;
                // Splits at the first brace: "Chat{...}" gives ind 4, identifier "Chat" and body
                // "{...}".
                int ind = json.IndexOf("{");
                if (ind != -1)
                {
                    strIdentifier = json.Substring(0, ind);
                }

                // Text with no brace, or one that starts with a brace, has no identifier and is
                // rejected.
                if (String.IsNullOrEmpty(strIdentifier))
                {
                    return null;
                }

                json = json.Substring(ind);

                // An unknown identifier gives a null type, so MakeGenericMethod throws and the
                // catch returns null.
                Type t = GetTypeForIdentifier(strIdentifier);

                JsonMessage ret = (JsonMessage)Convert.ChangeType(typeof(JsonSerializer).GetMethod("Deserialize").MakeGenericMethod(t).Invoke(null, new object[] {json }), t);

                if (ret != null)
                {
                    // The identifier comes from the prefix, not the JSON body, so it is set again
                    // here.
                    ret.messageIdentifier = strIdentifier;
                    return ret;
                }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }

            return null;
        }

        /// <summary>
        /// Maps each of fifteen identifiers to a subclass by full type name; a new message kind
        /// needs its own case here.
        /// </summary>
        private static Type GetTypeForIdentifier(string identifier)
        {
            switch (identifier)
            {
                case "Chat":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_Chat");
                case "Shutdown":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_Shutdown");
                case "Login":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_Login");
                case "Logout":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_Logout");
                case "Dial":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_Dial");
                case "Presence":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_Presence");
                case "UpdateSpeeddial":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_UpdateSpeeddial");
                case "UpdateCalllists":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_UpdateCalllists");
                case "PhoneState":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_PhoneState");
                case "Message":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_Message");
                case "XMPPConnected":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_XMPPConnected");
                case "Foreground":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_Foreground");
                case "ShowNotification":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_ShowNotification");
                case "RequestXMPPConnectionState":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_RequestXMPPConnectionState");
                case "ChangeSkin":
                    return Type.GetType("XMPPMessenger.IPC.Message.JsonMessage_ChangeSkin");
                // Unrecognised identifiers yield null, which Deserialize turns into a null result.
                default:
                    return null;
            }
        }
    }
}
