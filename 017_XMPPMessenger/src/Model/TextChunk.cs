/*
 * Holds one piece of text tagged as plain text, phone number, URI or email.
 */
using System;

namespace XMPPMessenger.Model
{
    public class TextChunk
    {
        public enum ChunkType { Text, Phonenumber, Uri, Email}

        public ChunkType Type { get; set; }
        public string Text { get; set; }
    }
}
