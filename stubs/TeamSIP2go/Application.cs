// Stands in for the softphone's automation object TeamSIP2go.Application (a host program): it
// keeps its lines, presence and speed dials in memory and raises its events when they change.
// Only the members the parts call; add members as parts need them.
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
            Incoming.Remove(line);
            ClearedCall?.Invoke(line, "");
        }
    

        // Added for the Outlook parts (011, 014): answer, hold, resume, direction, presence, speed
        // dials, and the events the phone raises when its state changes.
        public InstantMessaging InstantMessaging { get; }
        public SpeedDials SpeedDials { get; } = new SpeedDials();

        /// <summary>The lines of calls that came in.</summary>
        public HashSet<int> Incoming = new HashSet<int>();

        public event IncomingCallEventHandler IncomingCall;
        public event ClearedCallEventHandler ClearedCall;
        public event LineStateChangeEventHandler LineStateChange;
        public event UserRegisteredEventHandler UserRegistered;
        public event UserRegisteredEventHandler UserUnregistered;
        public event SpeedDialEditedEventHandler SpeedDialEdited;
        public event IMStateChangeEventHandler IMStateChange;
        public event PhoneStateChangeEventHandler PhoneStateChange;

        public Application()
        {
            InstantMessaging = new InstantMessaging { application = this };
        }

        /// <summary>
        /// What the phone does when a call comes in: takes a free line, rings; gives the line.
        /// </summary>
        public int ReceiveCall(string callerId, string callerNumber)
        {
            int line = 1;
            while (Lines.ContainsKey(line))
                line++;
            Lines[line] = callerNumber;
            Incoming.Add(line);
            IncomingCall?.Invoke(line, callerId, callerNumber);
            LineStateChange?.Invoke(line, line.ToString(), callerId, LineStatus.tcLSRinging);
            return line;
        }

        public void AnswerCall(int line)
        {
            LineStateChange?.Invoke(line, line.ToString(), Lines[line], LineStatus.tcLSConnected);
        }

        public void HoldLine(int line)
        {
            LineStateChange?.Invoke(line, line.ToString(), Lines[line], LineStatus.tcLSHold);
        }

        public void ActivateLine(int line)
        {
            LineStateChange?.Invoke(line, line.ToString(), Lines[line], LineStatus.tcLSConnected);
        }

        public CallDirection GetCallDirection(int line)
        {
            return !Lines.ContainsKey(line) ? CallDirection.tcUnknown : Incoming.Contains(line) ? CallDirection.tcIn : CallDirection.tcOut;
        }

        public void Register(string username, bool registered)
        {
            (registered ? UserRegistered : UserUnregistered)?.Invoke(username);
        }

        internal void RaiseIMStateChange(IMStatus status)
        {
            IMStateChange?.Invoke(status);
        }
    }
}
