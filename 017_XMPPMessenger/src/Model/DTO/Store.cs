/*
 * Copies the app's Chat and Message objects into the flat shapes the service stores. Chat's
 * constructor does the reverse and picks the message class from the Type saved here.
 */
using System.Collections.Generic;
using TeamSIPHelper;

namespace XMPPMessenger.Model.DTO
{
    /// <summary>
    /// One message as the service stores it (the service's MessageStore), built from a message.
    /// </summary>
    public class MessageStore : XMPPService.MessageStore
    {
        public MessageStore()
        {
        }

        public MessageStore(Message message)
        {
            // Enums are stored as ints; when reloading, any Type other than Text or
            // SubscriptionRequest becomes a FileMessage.
            Direction = (int)message.Direction;
            Displayed = message.Displayed;
            SentTime = message.SentTime;
            MessageId = message.MessageId;
            ReadTime = message.ReadTime;
            DeliveryTime = message.DeliveryTime;
            Secure = message.Secure;
            Error = message.Error;
            Type = (int)message.Type;
            // A message that is neither text nor file keeps the text and file fields at their
            // defaults.
            if (message is TextMessage textMessage)
            {
                Text = textMessage.Text;
                Subject = textMessage.Subject;
            }
            if (message is FileMessage fileMessage)
            {
                Filename = fileMessage.Filename;
                FilenameOnDisk = fileMessage.FilenameOnDisk;
                Filesize = fileMessage.Filesize;
            }
        }
    }

    /// <summary>
    /// One chat as the service stores it.
    /// </summary>
    public class ChatStore
    {
        public string OtherParty { get; set; }
        public bool Secure { get; set; }
        public bool Displayed { get; set; }
        public List<MessageStore> Messages { get; set; } = new List<MessageStore>();

        public ChatStore()
        {
        }

        /// <summary>
        /// With withoutMessages true only the chat-level fields are filled, and Messages stays an
        /// empty list.
        /// </summary>
        public ChatStore(Chat chat, bool withoutMessages)
        {
            // Stores the bare jid, so the chat's otherParty must be set.
            OtherParty = chat.otherParty.Bare;
            Secure = chat.Secure;
            Displayed = chat.Displayed;
            if (!withoutMessages)
            {
                foreach (var message in chat.messages)
                    Messages.Add(new MessageStore(message));
            }
        }
    }
}
