/*
 * Plain data row for a stored attachment, linking a message id to a file name, path and
 * descriptor.
 */
using System;

namespace XMPPMessenger.SQLite
{
    public class Attachment
    {
        public Int64 Id { get; set; }
        public string MessageId { get; set; }
        public string Filename { get; set; }
        public string Filepath { get; set; }
        public string AttachmentDescriptor { get; set; }
    }
}
