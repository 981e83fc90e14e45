// Stands in for the softphone's automation objects (TeamSIP2go, a host program): presence and
// chat (InstantMessaging), the speed dials, and the states and events the Outlook parts use. State
// is held in memory.
using System.Collections;
using System.Collections.Generic;

namespace TeamSIP2go
{
    /// <summary>
    /// The softphone's type library's enum; 012 builds its embedded copy ([TypeIdentifier]).
    /// </summary>
    public enum CallDirection
    {
        tcUnknown = -1,
        tcOut = 0,
        tcIn = 1
    }

    public enum IMStatus
    {
        tcUnavailable = 0,
        tcAvailable = 1,
        tcAway = 2,
        tcDoNotDisturb = 3,
    }

    /// <summary>
    /// Presence of a number the phone watches (a speed dial's).
    /// </summary>
    public enum PhoneStatus
    {
        tcPSNotOnline = 0,
        tcPSOnline = 1,
        tcPSBusy = 2,
        tcPSRinging = 3,
    }

    public enum LineStatus
    {
        tcLSIdle = 0,
        tcLSRinging = 1,
        tcLSDialing = 2,
        tcLSConnected = 3,
        tcLSHold = 4,
    }

    public delegate void IncomingCallEventHandler(int line, string callerId, string callerNumber);
    public delegate void ClearedCallEventHandler(int line, string callerId);
    public delegate void LineStateChangeEventHandler(int line, string callID, string callerId, LineStatus status);
    public delegate void UserRegisteredEventHandler(string username);
    public delegate void SpeedDialEditedEventHandler();
    public delegate void IMStateChangeEventHandler(IMStatus status);
    public delegate void PhoneStateChangeEventHandler(string number, PhoneStatus status);

    public class InstantMessaging
    {
        internal Application application;

        private IMStatus state = IMStatus.tcAvailable;

        /// <summary>
        /// Setting it raises the application's IMStateChange.
        /// </summary>
        public IMStatus State
        {
            get { return state; }
            set { SetState(value, "", 0); }
        }

        public void SetState(IMStatus state, string text, long validUntil)
        {
            this.state = state;
            application?.RaiseIMStateChange(state);
        }

        public void OpenChatWindow(string address, string name)
        {
        }
    }

    public class SpeedDials : IEnumerable
    {
        private readonly List<SpeedDial> speedDials = new List<SpeedDial>();

        public int Count => speedDials.Count;

        // The collection starts at 1.
        public SpeedDial this[int index] => speedDials[index - 1];

        public SpeedDial Add(string label, string nummer, string imAddress)
        {
            var speedDial = new SpeedDial { Label = label, Nummer = nummer, IMAddress = imAddress };
            speedDials.Add(speedDial);
            return speedDial;
        }

        public IEnumerator GetEnumerator() => speedDials.GetEnumerator();
    }

    public class SpeedDial
    {
        public string Label { get; set; }
        public string Nummer { get; set; }
        public string IMAddress { get; set; }
    }
}
