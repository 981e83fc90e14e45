using TS2G = TeamSIP2go;

namespace FenviVex
{
    /// <summary>
    /// One speed dial of the softphone as the add-in shows it; the state follows the phone's
    /// presence events for the number.
    /// </summary>
    public class TfSpeedDial
    {
        public string m_Label;
        public string m_Number;
        public string m_IMAddress;
        public TS2G.PhoneStatus m_CurrentState;
    }
}
