// Stands in for the softphone's event connector type library (a host interop assembly), under
// the two names the event connectors use. Only the members the connectors implement or read.
namespace QuarolinEventConnectorInterop
{
    public enum ConnectorCaps
    {
        FONLINE_CONN_CAP_SETTINGS = 1
    }

    public struct OLEConnectorInfo
    {
        public string author;
        public string connectorname;
        public string date;
        public string version;
        public string description;
    }

    public struct OLEEventConnectorInfo
    {
        public int callId;
        public int duration;
        public string callGuid;
        public string callerNumber;
        public string callerName;
    }

    public struct OLEEventConnectorInfoIM
    {
    }

    public interface ITfEvent
    {
        void Check(ref int isOk, ref string errorMessage);
        void GetInfo(ref OLEConnectorInfo info);
        void OnIncomingCall(OLEEventConnectorInfo info);
        void OnOutgoingCall(OLEEventConnectorInfo info);
        void OnEstablishedCall(OLEEventConnectorInfo info);
        void OnClearedCallCall(OLEEventConnectorInfo info);
        void OnCancelledRinging(OLEEventConnectorInfo info);
        void SetLanguage(string languagecode);
        void OnIMPresenceStateChanged(OLEEventConnectorInfoIM info);
        void OnMyIMPresenceStateChanged(OLEEventConnectorInfoIM info);
        void OnTCStartUp();
        void OnTCShutDown();
        void GetConnectorCaps(ref int caps);
        void OpenSettings();
    }
}

namespace TeamfonEventConnectorInterop
{
    public enum TeamfonEventConnectorCaps
    {
        TF_CAPS_HAS_SETTINGS = 1
    }

    public struct OLEConnectorInfo
    {
        public string author;
        public string connectorname;
        public string date;
        public string version;
        public string description;
    }

    public struct OLEEventConnectorInfo
    {
        public int callId;
        public int duration;
        public string callGuid;
        public string callerNumber;
        public string callerName;
    }

    public struct OLEEventConnectorInfoIM
    {
    }

    public interface ITfEvent
    {
        void Check(ref int isOk, ref string errorMessage);
        void GetInfo(ref OLEConnectorInfo info);
        void OnIncomingCall(OLEEventConnectorInfo info);
        void OnOutgoingCall(OLEEventConnectorInfo info);
        void OnEstablishedCall(OLEEventConnectorInfo info);
        void OnClearedCallCall(OLEEventConnectorInfo info);
        void OnCancelledRinging(OLEEventConnectorInfo info);
        void SetLanguage(string languagecode);
        void OnIMPresenceStateChanged(OLEEventConnectorInfoIM info);
        void OnMyIMPresenceStateChanged(OLEEventConnectorInfoIM info);
        void OnTCStartUp();
        void OnTCShutDown();
        void GetConnectorCaps(ref int caps);
        void OpenSettings();
    }
}
