using System;
using System.Collections.Generic;
using TeamSIPHelper;

namespace XMPPMessenger.Model.DTO
{
    /// <summary>
    /// One message as the service stores it (the same fields as the service's MessageStore).
    /// </summary>
    public class MessageStore
    {
        public int Direction { get; set; }
        public bool Displayed { get; set; }
        public string Filename { get; set; }
        public string FilenameOnDisk { get; set; }
        public long Filesize { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public int Type { get; set; }
        public DateTime SentTime { get; set; }
        public string MessageId { get; set; }
        public DateTime ReadTime { get; set; }
        public DateTime DeliveryTime { get; set; }
        public bool Secure { get; set; }
        public bool Error { get; set; }

        public MessageStore()
        {
        }

        public MessageStore(Message message)
        {
            Direction = (int)message.Direction;
            Displayed = message.Displayed;
            SentTime = message.SentTime;
            MessageId = message.MessageId;
            ReadTime = message.ReadTime;
            DeliveryTime = message.DeliveryTime;
            Secure = message.Secure;
            Error = message.Error;
            Type = (int)message.Type;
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

        public ChatStore(Chat chat, bool withoutMessages)
        {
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
