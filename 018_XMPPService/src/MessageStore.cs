/*
 * A plain record of one message's fields: its subject and text, an attached file's name, on-disk
 * name and size, send, delivery and read times, and several flags.
 */
using System;

namespace XMPPService
{
    public class MessageStore
    {
        public MessageStore()
        {

        }

        /// <summary>
        /// Direction and Type are bare ints, and nothing here limits their range.
        /// </summary>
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
    }
}
