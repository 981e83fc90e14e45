// Stands in for DATEV's CTI interop library (Datev.Cti.Buddylib): the call data DATEV and the
// adapter exchange, and the interfaces DATEV calls on the adapter. Only the members 012 uses;
// IDatevCtiNotification stays in 012's own src. CallData is in the global namespace, where 012
// finds it with and without "using Datev.Cti.Buddylib".
using System;
using Datev.Cti.Buddylib;

public class CallData : IDatevCtiData
{
    public string CallID { get; set; } = String.Empty;
    public string SyncID { get; set; } = String.Empty;
    public string AdressatenId { get; set; } = String.Empty;
    public string Adressatenname { get; set; } = String.Empty;
    public string DataSource { get; set; } = String.Empty;
    public string CalledNumber { get; set; } = String.Empty;
    public string Note { get; set; } = String.Empty;
    public DateTime Begin { get; set; }
    public DateTime End { get; set; }
    public ENUM_DIRECTION Direction { get; set; }
    public ENUM_CALLSTATE CallState { get; set; }
}

namespace Datev.Cti.Buddylib
{
    public enum ENUM_CALLSTATE
    {
        eCSOffered,
        eCSConnected,
        eCSFinished,
        eCSAbsence
    }

    public enum ENUM_DIRECTION
    {
        eDirUnknown,
        eDirIncoming,
        eDirOutgoing
    }

    public interface IDatevCtiData
    {
        string CallID { get; set; }
        string SyncID { get; set; }
        string AdressatenId { get; set; }
        string DataSource { get; set; }
        string CalledNumber { get; set; }
    }

    /// <summary>DATEV asks the telephony side to dial or drop a call.</summary>
    public interface IDatevCtiControl
    {
        void Dial(object pCallData);
        void Drop(object pCallData);
    }

    /// <summary>DATEV asks the telephony side to fill in a call's data from its history.</summary>
    public interface IDatevCtiHistory
    {
        void GetCallData(object pCallData);
    }
}
