using System.Collections.Generic;
using System.Text.RegularExpressions;
using XMPPMessenger.Model;

namespace XMPPMessenger.Tools
{
    /// <summary>
    /// Patterns that find links, mail addresses and numbers in message text, and the tokenizers
    /// that use them.
    /// </summary>
    public static class RegularExpression
    {
        public const string EmailPattern = @"[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}";
        public const string UriPattern = @"(https?://|www\.)[^\s<>""]*[^\s<>"".,;:!?)]";
        public const string PhonenumberPattern = @"\+?\d[\d /()-]{4,}\d";

        /// <summary>
        /// Reads "[Name:Value][Name2:Value2]" into name/value pairs; a value may hold colons.
        /// </summary>
        public static List<KeyValuePair<string, string>> TokenizeSettingsProperties(string value)
        {
            var result = new List<KeyValuePair<string, string>>();
            foreach (Match match in Regex.Matches(value, @"\[([^:\]]*):([^\]]*)\]"))
                result.Add(new KeyValuePair<string, string>(match.Groups[1].Value, match.Groups[2].Value));
            return result;
        }

        /// <summary>
        /// Cuts the text into the pieces the pattern matches (typed patternType) and the plain
        /// text between them (typed Text), in order.
        /// </summary>
        public static List<TextChunk> TokenizeTextChunks(string text, string pattern, TextChunk.ChunkType patternType)
        {
            var chunks = new List<TextChunk>();
            int position = 0;
            foreach (Match match in Regex.Matches(text, pattern))
            {
                if (match.Index > position)
                    chunks.Add(new TextChunk { Type = TextChunk.ChunkType.Text, Text = text.Substring(position, match.Index - position) });
                chunks.Add(new TextChunk { Type = patternType, Text = match.Value });
                position = match.Index + match.Length;
            }
            if (position < text.Length)
                chunks.Add(new TextChunk { Type = TextChunk.ChunkType.Text, Text = text.Substring(position) });
            return chunks;
        }
    }
}
