/*
 * Converts messages to and from a text form made of a type identifier immediately followed by a
 * JSON object, for example "Ping{...}". Serialize prefixes the instance's identifier to the output
 * of JsonSerializer's generic Serialize, which it invokes by reflection with the runtime subclass
 * as type argument. Deserialize reverses this: it splits the text at the first "{", maps the
 * prefix to a subclass through GetTypeForIdentifier, and calls JsonSerializer's generic
 * Deserialize with that type. The shared state is the protected messageIdentifier, which each
 * subclass constructor sets and Deserialize overwrites with the parsed prefix. Both directions
 * swallow every exception and report failure only as an empty string or null.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace JsonIpc
{
    /// <summary>
    /// Subclasses derive from this type. Each one sets messageIdentifier in its constructor to the
    /// same string used as its case label in GetTypeForIdentifier; if the two differ, its
    /// serialized form cannot be read back.
    /// </summary>
    [DataContract]
    public class JsonMessage
    {
        /// <summary>
        /// Identifier written before the JSON body. It has no DataMember attribute and reaches the
        /// text only through the prefix added in Serialize.
        /// </summary>
        protected string messageIdentifier;

        /// <summary>
        /// Returns the identifier plus the JSON, or an empty string if reflection or the serializer
        /// throws, so callers must treat an empty result as failure. If messageIdentifier is null,
        /// the result is just the JSON, because string concatenation treats null as empty.
        /// </summary>
        public string Serialize()
        {
            try
            {
                // GetType yields the runtime subclass, so the serializer gets that type as its
                // argument instead of JsonMessage.
                Type t = GetType();
                // The method is looked up by name at run time because the type argument is only
                // known from GetType; MakeGenericMethod closes the generic method over it.
                MethodInfo serialFunc = typeof(JsonSerializer).GetMethod("Serialize").MakeGenericMethod(t); 
                // Invoked as a static method with a null target and this instance as the only
                // argument. The identifier is prepended with no separator, so it must not contain
                // "{" or Deserialize will split it in the wrong place.
                return messageIdentifier + (string)serialFunc.Invoke(null, new object[] { this });
            }
            catch (Exception)
            {

            }
            // Reached only when the try block threw.
            return string.Empty;
        }

        /// <summary>
        /// Returns null for null input, for text without a usable prefix, for an identifier with no
        /// matching type, and for any exception raised while deserializing.
        /// </summary>
        public static JsonMessage Deserialize(string json)
        {
            if (json == null)
                return null;

            try
            {
                string messageType = string.Empty;

                // The first "{" ends the identifier. For "Bool{\"Value\":true}" the index is 4,
                // which gives messageType "Bool".
                int index = json.IndexOf("{");
                if (index != -1)
                    messageType = json.Substring(0, index);

                // This check covers both text with no "{" at all (index -1) and text that starts
                // with "{" (index 0), since either case leaves the prefix empty.
                if (string.IsNullOrEmpty(messageType))
                    return null;

                // Keeps everything from the brace onward; for the example above this is
                // "{\"Value\":true}".
                json = json.Substring(index);

                // An unknown identifier yields null, which makes MakeGenericMethod below throw;
                // the catch then turns that into a null result.
                Type t = GetTypeForIdentifier(messageType);
                // Uses the same reflection pattern as Serialize, but the type comes from the
                // identifier instead of from an existing instance.
                object obj = typeof(JsonSerializer).GetMethod("Deserialize").MakeGenericMethod(t).Invoke(null, new object[] { json });

                // Convert.ChangeType returns the object unchanged when it already has type t, and
                // returns null when obj is null. The cast to JsonMessage throws for any other
                // type, and the catch handles that.
                JsonMessage message = (JsonMessage)Convert.ChangeType(obj, t);

                if (message != null)
                {
                    // The parsed prefix is written back so the returned message carries the
                    // identifier it arrived with, whether or not the deserializer ran the subclass
                    // constructor.
                    message.messageIdentifier = messageType;

                    return message;
                }
            }
            catch (Exception)
            {

            }
            
            // Every failure path ends here, including the ones caught above.
            return null;
        }

        /// <summary>
        /// Maps a wire identifier to its message type by exact, case-sensitive match. Each case
        /// label is the class name with the "JsonMessage_" prefix removed.
        /// </summary>
        private static Type GetTypeForIdentifier(string identifier)
        {
            // Type.GetType with a namespace-qualified name and no assembly name searches only the
            // calling assembly and the core library. These classes must therefore live in the same
            // assembly as this code, or the lookup returns null.
            switch (identifier)
            {
                case "Integer":
                    return Type.GetType("JsonIpc.JsonMessage_Integer");
                case "Bool":
                    return Type.GetType("JsonIpc.JsonMessage_Bool");
                case "Connect":
                    return Type.GetType("JsonIpc.JsonMessage_Connect");
                case "InitStore":
                    return Type.GetType("JsonIpc.JsonMessage_InitStore");
                case "QueryMessages":
                    return Type.GetType("JsonIpc.JsonMessage_QueryMessages");
                case "ReadOwnDeviceList":
                    return Type.GetType("JsonIpc.JsonMessage_ReadOwnDeviceList");
                case "ReadDeviceList":
                    return Type.GetType("JsonIpc.JsonMessage_ReadDeviceList");
                case "RemoveDevice":
                    return Type.GetType("JsonIpc.JsonMessage_RemoveDevice");
                case "RescanAndRepairEncryption":
                    return Type.GetType("JsonIpc.JsonMessage_RescanAndRepairEncryption");
                case "ReKeyDevice":
                    return Type.GetType("JsonIpc.JsonMessage_ReKeyDevice");
                case "Reconnect":
                    return Type.GetType("JsonIpc.JsonMessage_Reconnect");
                case "Exit":
                    return Type.GetType("JsonIpc.JsonMessage_Exit");
                case "Disconnect":
                    return Type.GetType("JsonIpc.JsonMessage_Disconnect");
                case "SendTextMessage":
                    return Type.GetType("JsonIpc.JsonMessage_SendTextMessage");
                case "SendTextMessage_Result":
                    return Type.GetType("JsonIpc.JsonMessage_SendTextMessage_Result");
                case "SetPEPStatus":
                    return Type.GetType("JsonIpc.JsonMessage_SetPEPStatus");
                case "AcceptFileTransfer":
                    return Type.GetType("JsonIpc.JsonMessage_AcceptFileTransfer");
                case "AcceptFileTransfer_Result":
                    return Type.GetType("JsonIpc.JsonMessage_AcceptFileTransfer_Result");
                case "SendFileMessage":
                    return Type.GetType("JsonIpc.JsonMessage_SendFileMessage");
                case "SendFileMessage_Result":
                    return Type.GetType("JsonIpc.JsonMessage_SendFileMessage_Result");
                case "GetRoster":
                    return Type.GetType("JsonIpc.JsonMessage_GetRoster");
                case "AckSubscriptionRequest":
                    return Type.GetType("JsonIpc.JsonMessage_AckSubscriptionRequest");
                case "SubscribeToRoster":
                    return Type.GetType("JsonIpc.JsonMessage_SubscribeToRoster");
                case "UnsubscribeFromRoster":
                    return Type.GetType("JsonIpc.JsonMessage_UnsubscribeFromRoster");
                case "AddToRoster":
                    return Type.GetType("JsonIpc.JsonMessage_AddToRoster");
                case "RemoveFromRoster":
                    return Type.GetType("JsonIpc.JsonMessage_RemoveFromRoster");
                case "CancelSubscription":
                    return Type.GetType("JsonIpc.JsonMessage_CancelSubscription");
                case "GetRosterItem":
                    return Type.GetType("JsonIpc.JsonMessage_GetRosterItem");
                case "SendReadReceipt":
                    return Type.GetType("JsonIpc.JsonMessage_SendReadReceipt");
                case "SendDeliveryReceipt":
                    return Type.GetType("JsonIpc.JsonMessage_SendDeliveryReceipt");
                case "StoreChatSecure":
                    return Type.GetType("JsonIpc.JsonMessage_StoreChatSecure");
                case "StoreMessageSecure":
                    return Type.GetType("JsonIpc.JsonMessage_StoreMessageSecure");
                case "DeleteMessage":
                    return Type.GetType("JsonIpc.JsonMessage_DeleteMessage");
                case "LoadChatsSecure":
                    return Type.GetType("JsonIpc.JsonMessage_LoadChatsSecure");
                case "LoadChatSecure":
                    return Type.GetType("JsonIpc.JsonMessage_LoadChatSecure");
                case "GetPendingSubscriptionRequests":
                    return Type.GetType("JsonIpc.JsonMessage_GetPendingSubscriptionRequests");
                case "HasCryptoContext":
                    return Type.GetType("JsonIpc.JsonMessage_HasCryptoContext");
                case "RemoveCryptoContext":
                    return Type.GetType("JsonIpc.JsonMessage_RemoveCryptoContext");
                case "GetPresenceInfo":
                    return Type.GetType("JsonIpc.JsonMessage_GetPresenceInfo");
                case "GetPresenceInfo_Result":
                    return Type.GetType("JsonIpc.JsonMessage_GetPresenceInfo_Result");
                case "GetPresenceInfoCache":
                    return Type.GetType("JsonIpc.JsonMessage_GetPresenceInfoCache");
                case "GetPresenceInfoCache_Result":
                    return Type.GetType("JsonIpc.JsonMessage_GetPresenceInfoCache_Result");
                case "GetPhoneStateInfo_Result":
                    return Type.GetType("JsonIpc.JsonMessage_GetPhoneStateInfo_Result");
                case "GetPhoneStateInfoCache":
                    return Type.GetType("JsonIpc.JsonMessage_GetPhoneStateInfoCache");
                case "GetPhoneStateInfoCache_Result":
                    return Type.GetType("JsonIpc.JsonMessage_GetPhoneStateInfoCache_Result");
                case "Setting":
                    return Type.GetType("JsonIpc.JsonMessage_Setting");
                case "Settings":
                    return Type.GetType("JsonIpc.JsonMessage_Settings");
                case "Ping":
                    return Type.GetType("JsonIpc.JsonMessage_Ping");
                case "UpdateChat":
                    return Type.GetType("JsonIpc.JsonMessage_UpdateChat");
                case "OnConnected":
                    // Identifiers from here on resolve into the JsonIpc.Callbacks namespace.
                    return Type.GetType("JsonIpc.Callbacks.JsonMessage_OnConnected");
                case "OnDisconnected":
                    return Type.GetType("JsonIpc.Callbacks.JsonMessage_OnDisconnected");
                case "OnConnectionFailed":
                    return Type.GetType("JsonIpc.Callbacks.JsonMessage_OnConnectionFailed");
                case "OnChatStateNotification":
                    return Type.GetType("JsonIpc.Callbacks.JsonMessage_OnChatStateNotification");
                case "OnDeliveryReceipt":
                    return Type.GetType("JsonIpc.Callbacks.JsonMessage_OnDeliveryReceipt");
                case "OnFileMessage":
                    return Type.GetType("JsonIpc.Callbacks.JsonMessage_OnFileMessage");
                case "OnHealthStatus":
                    return Type.GetType("JsonIpc.Callbacks.JsonMessage_OnHealthStatus");
                case "OnPresenceNotification":
                    return Type.GetType("JsonIpc.Callbacks.JsonMessage_OnPresenceNotification");
                case "OnPhonestateNotification":
                    return Type.GetType("JsonIpc.Callbacks.JsonMessage_OnPhonestateNotification");
                case "OnReadReceipt":
                    return Type.GetType("JsonIpc.Callbacks.JsonMessage_OnReadReceipt");
                case "OnSubscriptionRequest":
                    return Type.GetType("JsonIpc.Callbacks.JsonMessage_OnSubscriptionRequest");
                case "OnTextMessage":
                    return Type.GetType("JsonIpc.Callbacks.JsonMessage_OnTextMessage");
                case "SetPhoneState":
                    // Identifiers from here on resolve into the JsonIpc.PhoneMessages namespace.
                    return Type.GetType("JsonIpc.PhoneMessages.JsonMessage_SetPhoneState");
                case "UpdateSpeeddial":
                    return Type.GetType("JsonIpc.PhoneMessages.JsonMessage_UpdateSpeeddial");
                case "ChangeSkin":
                    return Type.GetType("JsonIpc.PhoneMessages.JsonMessage_ChangeSkin");
                case "Chat":
                    return Type.GetType("JsonIpc.PhoneMessages.JsonMessage_Chat");
                case "Dial":
                    return Type.GetType("JsonIpc.PhoneMessages.JsonMessage_Dial");
                case "Foreground":
                    return Type.GetType("JsonIpc.PhoneMessages.JsonMessage_Foreground");
                case "Shutdown":
                    return Type.GetType("JsonIpc.PhoneMessages.JsonMessage_Shutdown");
                case "OpenSettings":
                    return Type.GetType("JsonIpc.PhoneMessages.JsonMessage_OpenSettings");
                case "UpdateCalllists":
                    return Type.GetType("JsonIpc.PhoneMessages.JsonMessage_UpdateCalllists");
            }
            // Unrecognised identifiers end here, including ones that differ only in letter case.
            return null;
        }
    }
}
