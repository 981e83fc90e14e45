/*
 * A single call history entry, which ties the DATEV CallID to the phone client's TS2goID along
 * with number, direction, duration, contact and state. Direction 1 means incoming, 0 outgoing and
 * -1 unknown.
 */
using System;
using Datev.Cti.Buddylib;

namespace TeamSIPDatevAdapter
{
    public class TfCallHistoryCallItem
    {       
        public TfCallHistoryCallItem()
        {

        }

        /// <summary>
        /// Begin arrives as text; if it can't be parsed, Begin keeps its default DateTime.MinValue
        /// and no exception is thrown.
        /// </summary>
        public TfCallHistoryCallItem(string _DatevID, string _TS2goID, ENUM_CALLSTATE _CallState, string _Begin, string _Number, string _FormattedNumber, int _Direction,
                                     int _Duration, string _Name, string _AdressatId, string _DataSource)
        {
            CallID = _DatevID;
            TS2goID = _TS2goID;
            CallState = _CallState;
            

           Number = _Number;
           FormattedNumber = _FormattedNumber;
           
           Direction = _Direction;

           Duration = _Duration;
           Name = _Name;
           AdressatId = _AdressatId;
           DataSource = _DataSource;

            try
            {
                Begin = DateTime.Parse(_Begin);
            }
            catch (Exception) { }
        }
        
        public string CallID = String.Empty;

        public string TS2goID = String.Empty;
        
        public string Number = String.Empty;

        public string FormattedNumber = String.Empty;

        /// <summary>
        /// -1 is the default for an unknown direction; Save writes it as "UNKNOWN".
        /// </summary>
        public int Direction = -1;
        public int Duration = 0;

        public DateTime Begin = DateTime.MinValue;

        public ENUM_CALLSTATE CallState;

        public string Name = String.Empty;

        public string AdressatId = String.Empty;

        public string DataSource = String.Empty;

    }
}
