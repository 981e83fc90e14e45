/*
 * Holds the loaded chat history as chats keyed by string, starting empty.
 */
using System.Collections.Generic;

namespace XMPPMessenger.Model
{
    public class Historie
    {
        public Dictionary<string, Chat> Chats { get => chats; set { chats = value; } }

        private Dictionary<string, Chat> chats = new Dictionary<string, Chat> { };

        public Historie()
        {

        }
    }
}
