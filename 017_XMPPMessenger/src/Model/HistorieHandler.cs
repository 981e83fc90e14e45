/*
 * Keeps the in-memory chat history and serializes all access to it with one static async lock
 * shared by every instance. LoadHistorieAsync fills the history from the XMPP storage layer. It
 * loads either all chats at once or one chat by bare address. The other methods then read and
 * change the Chats dictionary under the lock, and write deletions and chat state back through
 * applicationBase.XMPP. Until a full load has run, historie is null and the methods do nothing or
 * return an empty result. The private helpers do not take the lock and rely on their callers
 * holding it.
 */
using System;
using System.Collections.Generic;
using XMPPMessenger.Model.DTO;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using log4net;
using TeamSIPHelper;

namespace XMPPMessenger.Model
{
    public class HistorieHandler
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBase applicationBase;
        private Historie historie;
        public Historie Historie { get { return historie; } }

        /// <summary>
        /// Static, so the lock spans all handler instances. A count of one makes it mutual
        /// exclusion, and it is not reentrant, so no method may call another locking method of this
        /// class while holding it.
        /// </summary>
        private static SemaphoreSlim mutex = new SemaphoreSlim(1, 1);

        public HistorieHandler(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
        }

        /// <summary>
        /// Caller must already hold mutex. Removes the message from the in-memory chat first, then
        /// from storage; a storage failure is logged and the message stays removed from memory.
        /// </summary>
        private async Task InternalDeleteMessageAsync(Chat chat, Message message)
        {
            if (historie == null)
            {
                return;
            }

            try
            {
                if (message != null && chat != null)
                {
                    chat.messages.Remove(message);
                    await applicationBase.XMPP.DeleteMessageAsync(message);
                }
            }
            catch (System.Exception exc)
            {
                log.Error("Error deleting message", exc);
            }
        }

        public async Task LoadHistorieAsync(Jid otherParty = null)
        {
            await mutex.WaitAsync();
            try
            {
                // No party means a full reload that replaces the whole history object.
                if (otherParty == null)
                {
                    historie = new Historie()
                    {
                        Chats = await applicationBase.XMPP.LoadChatsSecureAsync()
                    };
                }
                else
                {
                    var chat = await applicationBase.XMPP.LoadChatSecureAsync(otherParty.Bare);
                    // A single-chat reload only updates an already loaded history, replacing or
                    // adding the entry under the bare address; before a full load the loaded chat
                    // is discarded.
                    if (historie?.Chats != null)
                    {
                        historie.Chats[otherParty.Bare] = chat;
                    }
                }
            }
            catch (System.Exception exc)
            {
                log.Error("Error loading history", exc);
            }
            finally
            {
                mutex.Release();
            }
        }

        public async Task AddMessageAsync(Message message)
        {
            await mutex.WaitAsync();
            try
            {
                // Only text, file and subscription-request messages are kept; any other type is
                // dropped without error, as is a message with no other party.
                if (message is TextMessage || message is FileMessage || message is SubscriptionRequestMessage)
                {
                    if (message.OtherParty == null)
                    {
                        return;
                    }

                    Chat chat;
                    // Chats are keyed by bare address, so messages from any resource of the same
                    // contact land in one chat, created with the first such message.
                    if (!historie.Chats.TryGetValue(message.OtherParty.Bare, out chat))
                    {
                        chat = new Chat();
                        chat.otherParty = message.OtherParty;
                        historie.Chats.Add(message.OtherParty.Bare, chat);
                    }

                    // Passes true for outgoing messages and false for all others, before the
                    // message is appended.
                    chat.SetDisplayed(message.Direction == CommonDefines.Direction.Outgoing);
                    chat.messages.Add(message);
                }
            }
            catch (System.Exception exc)
            {
                log.Error("", exc);
            }
            finally
            {
                mutex.Release();
            }
        }

        public async Task<bool> HasSubscriptionRequestAsync(string otherParty)
        {
            await mutex.WaitAsync();
            try
            {
                if (historie.Chats.TryGetValue(otherParty, out Chat chat))
                {
                    foreach (var message in chat.messages)
                    {
                        // Besides the chat key, each request's own other party must also match the
                        // key.
                        if (message is SubscriptionRequestMessage && message.OtherParty.Bare == otherParty)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                log.Error("", exc);
            }
            finally
            {
                mutex.Release();
            }

            return false;
        }

        public async Task DeleteSubscriptionRequestAsync(Jid otherParty)
        {
            await mutex.WaitAsync();
            try
            {
                if (historie == null)
                {
                    log.Warn("Historie == null");
                    return;
                }
                if (otherParty == null)
                {
                    return;
                }

                if (historie.Chats.TryGetValue(otherParty.Bare, out Chat chat))
                {
                    // Matches are gathered first because removing items from chat.messages while
                    // enumerating it would invalidate the enumerator.
                    var listToRemove = new List<Message>();
                    foreach (var message in chat.messages)
                    {
                        if (message is SubscriptionRequestMessage)
                        {
                            listToRemove.Add(message);
                        }
                    }

                    foreach (var message in listToRemove)
                    {
                        // Each request is deleted from storage before memory; if a storage delete
                        // throws, it and the remaining requests stay in the chat and the error is
                        // logged.
                        await applicationBase.XMPP.DeleteMessageAsync(message);
                        chat.messages.Remove(message);
                    }
                }
            }
            catch (System.Exception exc)
            {
                log.Error("", exc);
            }
            finally
            {
                mutex.Release();
            }
        }

        public async Task DeleteMessageAsync(string messageId)
        {
            await mutex.WaitAsync();
            try
            {
                if (historie == null)
                {
                    log.Warn("Historie == null");
                    return;
                }

                // Searches every chat; only the first message with the id is deleted.
                foreach (var chatpair in historie?.Chats)
                {
                    foreach (var message in chatpair.Value.messages)
                    {
                        if (message.MessageId == messageId)
                        {
                            await InternalDeleteMessageAsync(chatpair.Value, message);
                            // Returning right after the delete ends both loops, which must not
                            // keep enumerating a collection the delete just changed.
                            return;
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                log.Error("", exc);
            }
            finally
            {
                mutex.Release();
            }
        }

        /// <summary>
        /// Caller must hold mutex. Walks all chats in dictionary order and returns the first
        /// message with the id, or null.
        /// </summary>
        private Message GetMessage(string messageId)
        {
            try
            {
                foreach (var chatpair in historie.Chats)
                {
                    foreach (var message in chatpair.Value.messages)
                    {
                        if (message.MessageId == messageId)
                        {
                            return message;
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                log.Error("", exc);
            }
            return null;
        }

        public async Task<Message> GetMessageAsync(string messageId, string otherParty = "")
        {
            await mutex.WaitAsync();
            try
            {
                if (historie == null)
                {
                    log.Warn("Historie == null");
                    return null;
                }

                // A non-blank party restricts the search to that chat's key, and a party with no
                // chat gives null; empty or whitespace searches all chats.
                if (!string.IsNullOrWhiteSpace(otherParty))
                {
                    if (historie.Chats.TryGetValue(otherParty, out Chat chat))
                    {
                        foreach (var message in chat.messages)
                        {
                            if (message.MessageId == messageId)
                            {
                                return message;
                            }
                        }
                    }
                }
                else
                {
                    return GetMessage(messageId);
                }
            }
            catch (System.Exception exc)
            {
                log.Error("", exc);
            }
            finally
            {
                mutex.Release();
            }

            return null;
        }

        public async Task<int> GetUnreadMessageCountAsync(Jid otherParty)
        {
            await mutex.WaitAsync();
            try
            {
                if (historie == null)
                {
                    log.Warn("Historie == null");
                    return 0;
                }
                if (otherParty == null)
                {
                    log.Warn("Participant == null");
                    return 0;
                }

                // Counts messages not yet displayed, e.g. three messages with one displayed give
                // 2; an unknown party gives 0.
                if (historie.Chats.TryGetValue(otherParty.Bare, out Chat chat))
                {
                    int count = 0;
                    foreach (var message in chat.messages)
                    {
                        if (!message.Displayed)
                        {
                            count += 1;
                        }
                    }

                    return count;
                }
            }
            catch (System.Exception exc)
            {
                log.Error("", exc);
            }
            finally
            {
                mutex.Release();
            }

            return 0;
        }

        public async Task<List<Message>> GetMessagesAsync(Jid otherParty, bool reloadMessages = false, int hoursBack = 0)
        {
            // The reload runs before the lock is taken because LoadHistorieAsync takes the same
            // non-reentrant lock and would wait forever if called inside it.
            if (reloadMessages)
            {
                await LoadHistorieAsync(otherParty);
            }

            await mutex.WaitAsync();
            List<Message> messages = new List<Message>();
            try
            {
                // Cutoff is now minus hoursBack hours, e.g. hoursBack 2 at 14:00 drops messages
                // sent before 12:00; hoursBack 0 or less disables the filter.
                var timeStart = (DateTime.Now).Subtract(new TimeSpan(hoursBack, 0, 0));

                foreach (var chatpair in historie.Chats)
                {
                    var chat = chatpair.Value;
                    // A null party collects messages from all chats, in dictionary order.
                    if (otherParty == null || chat.otherParty.Bare == otherParty.Bare)
                    {
                        foreach (var message in chat.messages)
                        {
                            if (hoursBack > 0)
                            {
                                if (message.SentTime < timeStart)
                                {
                                    continue;
                                }
                            }
                            messages.Add(message);
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                log.Error("", exc);
            }
            finally
            {
                mutex.Release();
            }

            // If an error occurs partway, the messages gathered so far are still returned.
            return messages;
        }

        public async Task<Chat> GetChatAsync(Jid otherParty)
        {
            await mutex.WaitAsync();
            try
            {
                if (otherParty == null)
                {
                    return null;
                }

                // TryGetValue leaves chat null when the bare address has no entry, so callers get
                // null for unknown parties.
                historie.Chats.TryGetValue(otherParty.Bare, out Chat chat); // may be null

                return chat;
            }
            catch (System.Exception exc)
            {
                log.Error("", exc);
            }
            finally
            {
                mutex.Release();
            }

            return null;
        }

        public async Task SetChatDisplayedAsync(Jid otherParty)
        {
            await mutex.WaitAsync();
            try
            {
                if (otherParty == null)
                {
                    return;
                }

                if (historie.Chats.TryGetValue(otherParty.Bare, out Chat chat))
                {
                    // Storage is written only when SetDisplayed returns true.
                    if (chat.SetDisplayed(true))
                    {
                        await applicationBase.XMPP.StoreChatSecureAsync(chat, false);
                    }
                }
            }
            catch (System.Exception exc)
            {
                log.Error("", exc);
            }
            finally
            {
                mutex.Release();
            }
        }

        public async Task SetChatSecureAsync(Jid otherParty, bool secure)
        {
            await mutex.WaitAsync();
            try
            {
                if (otherParty == null)
                {
                    return;
                }

                // A chat that does not exist yet is created and marked displayed, so the secure
                // flag can be stored before any message is exchanged.
                if (!historie.Chats.TryGetValue(otherParty.Bare, out Chat chat))
                {
                    chat = new Chat
                    {
                        otherParty = otherParty
                    };
                    chat.SetDisplayed(true);
                    historie.Chats.Add(otherParty.Bare, chat);
                }

                chat.Secure = secure;

                // Stored on every call, even when the flag did not change.
                await applicationBase.XMPP.StoreChatSecureAsync(chat, true);
            }
            catch (System.Exception exc)
            {
                log.Error("", exc);
            }
            finally
            {
                mutex.Release();
            }
        }
    }
}
