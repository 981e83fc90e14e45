// Stands in for the softphone's automation object TeamSIP2go.Application (a host program): it
// keeps its lines in memory. Only the members the parts call; add members as parts need them.
using System.Collections.Generic;

namespace TeamSIP2go
{
    public class Application
    {
        /// <summary>The number called on each line in use, by line.</summary>
        public Dictionary<int, string> Lines = new Dictionary<int, string>();

        public void CreateCall(int flags, string number, string syncID, string datevSyncID)
        {
            int line = 0;
            while (Lines.ContainsKey(line))
                line++;
            Lines[line] = number;
        }

        public void HangupCall(int line)
        {
            Lines.Remove(line);
        }
    }
}
