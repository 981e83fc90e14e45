/*
 * Carries one presence record as plain settable properties with no checks. State and Source are
 * bare integers, so any value is accepted.
 */
using System;

namespace TeamSIPHelper
{
    public class PresenceInfo
    {
        #region public properties

        #region External Properties
        public String Jid { get; set; }
        public Int32 State { get; set; }
        public String Statemessage { get; set; }
        public Int32 Source { get; set; }
        public Int64 ValidUntil { get; set; }
        public Boolean OnPhone { get; set; }
        #endregion

        #endregion
    }
}
