/*
 * Carries the result of the edit popup's OK: NewValue is the saved entry, and OldValue is the
 * earlier one, or null when the entry was new.
 */
using System;
using XMPPMessenger.Model;

namespace XMPPMessenger.View
{
    public class SpeedialEditOkEventArgs : EventArgs
    {
        public SpeedialEditOkEventArgs(Kurzwahl newValue, Kurzwahl oldValue)
        {
            this.NewValue = newValue;
            this.OldValue = oldValue;
        }

        public Kurzwahl NewValue { get; set; }

        public Kurzwahl OldValue { get; set; }
    }
}
