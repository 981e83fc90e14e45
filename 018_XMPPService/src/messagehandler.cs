using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TeamSIPUtilities;
using TeamSIPHelper;
using Newtonsoft.Json;

namespace XMPPService
{
    public class MessageHandler
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Keyed by the other party, so each party has at most one entry. A repeated request keeps
        /// its first message.
        /// </summary>
        Dictionary<string, string> pendingSubscriptionRequests = new Dictionary<string, string>();

        private MessageHandler()
        {
        }

        public static MessageHandler Instance()
        {
            return Singleton<MessageHandler>.Instance;
        }

        public List<string> GetPendingSubscriptionRequests()
        {
            List<string> pendingRequests = new List<string>();

            foreach (KeyValuePair<string, string> kv in this.pendingSubscriptionRequests)
            {
                // The message text may itself contain commas, so readers must split only at the
                // first comma to recover the party.
                pendingRequests.Add(kv.Key + "," + kv.Value);
            }

            return pendingRequests;
        }

        public void DeletePendingSubscriptionRequests(string otherParty)
        {
            // Removing a party that is not pending does nothing.
            this.pendingSubscriptionRequests.Remove(otherParty);
        }

        public async Task HandleTextMessageAsync(string messageId, string otherParty, string text, string subject, DateTime senttime, CommonDefines.Direction direction, bool secure, bool error = false)
        {
            if (direction == CommonDefines.Direction.In)
            {
                log.Debug("text message from: " + otherParty);
            }
            else
            {
                log.Debug("text message to: " + otherParty);
            }

            string msg = JsonConvert.SerializeObject(new MessageStore
            {
                Direction = (int)direction,
                Displayed = direction == CommonDefines.Direction.Out ? true : false,
                SentTime = senttime,
                MessageId = messageId,
                Secure = secure,
                Error = error,
                Subject = subject,
                Text = text,
                Type = (int)CommonDefines.MessageType.Text
            });

            // Storing comes first. If it throws, no sound plays and no delivery receipt is sent.
            await ApplicationData.Instance().xmppInterface.StoreMessageSecureAsync(otherParty, msg, messageId);

            if (direction == CommonDefines.Direction.In)
            {
                if (ApplicationData.Instance().GetBoolSetting("imnotifysoundactive") == true)
                {
                    // Called without await, so playback does not hold up the receipt below.
                    AudioTools.PlayWavAsync(ApplicationData.Instance().GetStringSetting("imnotifyfile"));
                }
            }

            if (direction == CommonDefines.Direction.In)
            {
                // When not connected, the message stays stored but no receipt is sent, and nothing
                // here retries it.
                try
                {
                    // direction in means that it is an incoming messages, so normal message. By default, we must write a delivery confirmation in the conversation.
                    await ApplicationData.Instance().xmppInterface.SendDeliveryReceiptAsync(otherParty, messageId);
                }
                catch (NotConnectedException)
                {

                }
            }
        }

        public async Task<bool> HandleSubscriptionRequestAsync(string otherParty, string message)
        {
            // check setting, if we want to be seen without explicit permission
            if (ApplicationData.Instance().GetBoolSetting("imcanseemystatewithoutrequest") == true)
            {
                try
                {
                    // do not process as pending, just accept it immediately
                    await ApplicationData.Instance().xmppInterface.AckSubscriptionRequestAsync(otherParty, true);
                }
                catch (NotConnectedException)
                {

                }
                // Reports acceptance even when the acknowledgement could not be sent because the
                // client was not connected.
                return true;
            }

            // check if company wide subscriptions are allowed and if the user is in our our own context and server
            if (ApplicationData.Instance().GetBoolSetting("imSubscriptionsAllowCustomerWide") == true && otherParty.Length >= 5 && otherParty.Contains("@"))
            {
                Tuple<string, string, string> parts = Utils.ParseJid(otherParty);

                // Requires at least five characters, which the condition above checks. For
                // "abcde1@srv", "abcde" must equal MyContext and the parsed server part (Item2)
                // must equal MyServer.
                if (otherParty.Substring(0, 5) == ApplicationData.Instance().MyContext && parts.Item2 == ApplicationData.Instance().MyServer)
                {
                    try
                    {
                        await ApplicationData.Instance().xmppInterface.AckSubscriptionRequestAsync(otherParty, true);
                    }
                    catch (NotConnectedException)
                    {

                    }
                    // Same as above: true means accepted, whether or not the acknowledgement went
                    // out.
                    return true;
                }
            }

            // otherwise, we process it into the pending queue for manual acceptance by the user
            if (!this.pendingSubscriptionRequests.ContainsKey(otherParty))
            {
                // we keep the message that was sent, we might find a name in it
                this.pendingSubscriptionRequests.Add(otherParty, message);

                // everything went well, now is the chance to play the pending subscription request tone
                if (ApplicationData.Instance().GetBoolSetting("imnotifysoundactive") == true)
                {
                    AudioTools.PlayWavAsync(ApplicationData.Instance().GetStringSetting("imnotifyfile"));
                }
            }

            // False covers both a newly queued request and one that was already pending. Only a
            // new one plays the sound.
            return false;
        }

        public async Task<DateTime> HandleReadReceiptAsync(string otherParty, string messageId)
        {
            // get the message details
            string msg = await ApplicationData.Instance().xmppInterface.LoadMessageAsync(otherParty, messageId);

            // it could be that the message was not yet stored from old clients, or anyway - no successful load
            if (string.IsNullOrWhiteSpace(msg))
            {
                log.Error("Unable loading message for setting read receipt timestamp");
                // MinValue tells the caller that no timestamp was recorded.
                return DateTime.MinValue;
            }

            // This local time is returned even if the update below fails, so the caller can get a
            // time that was never stored.
            DateTime timestamp = DateTime.Now;

            try
            {
                MessageStore messageTobeUpdated = JsonConvert.DeserializeObject<MessageStore>(msg);
                messageTobeUpdated.ReadTime = timestamp;
                msg = JsonConvert.SerializeObject(messageTobeUpdated);
                await ApplicationData.Instance().xmppInterface.StoreMessageSecureAsync(otherParty, msg, messageId);
            }
            catch (Exception exc)
            {
                log.Error("Error handling read receipt", exc);
            }

            return timestamp;
        }

        public async Task<DateTime> HandleDeliveryReceiptAsync(string otherParty, string messageId)
        {
            // get the message details
            string msg = await ApplicationData.Instance().xmppInterface.LoadMessageAsync(otherParty, messageId);

            // it could be that the message was not yet stored from old clients, or anyway - no successful load
            if (string.IsNullOrWhiteSpace(msg))
            {
                log.Error("Unable loading message for setting delivery receipt timestamp");
                return DateTime.MinValue;
            }

            // This local time is returned even if the update below fails, so the caller can get a
            // time that was never stored.
            DateTime timestamp = DateTime.Now;

            try
            {
                MessageStore messageTobeUpdated = JsonConvert.DeserializeObject<MessageStore>(msg);
                messageTobeUpdated.DeliveryTime = timestamp;
                msg = JsonConvert.SerializeObject(messageTobeUpdated);
                await ApplicationData.Instance().xmppInterface.StoreMessageSecureAsync(otherParty, msg, messageId);
            }
            catch (Exception exc)
            {
                log.Error("Error handling delivery receipt", exc);
            }

            return timestamp;
        }
    }
}
