/*
 * COM entry point for the CTI client: each call converts the client's COM structures into the
 * adapter's own types and forwards them to a TfAdapter the object creates for itself. Lookups go
 * the other way, flattening the adapter's addressee and institution matches into one array for the
 * client.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.Marshal;

namespace TeamSIPDatevAdapter
{
    /**
     * @brief Diese Klasse implementiert die Schnittstelle vom CTI-Client zum CTI Buddy-Control.
    **/

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("C77071D9-98ED-49AA-B93E-B1FB9B074A3F")]
    public class TfTeamSIP : ITfTeamSIP
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private TfAdapter Adapter;

        public TfTeamSIP()
        {
            log.Debug("");
            // Each TfTeamSIP creates its own TfAdapter; this class shares none between instances.
            Adapter = new TfAdapter();
        }

        public void LookupAdressat(string nummer, out TfOLEAdressat[] adressaten)
        {
            log.Debug("");

            List<TfAdressat> AdressatenList;
            List<TfInstitution> InstitutionenList;

            Adapter.LookupAdressat(nummer, out AdressatenList, out InstitutionenList);

            // An empty array rather than null is returned when nothing matched.
            if (AdressatenList == null && InstitutionenList == null)
            {
                adressaten = new TfOLEAdressat[0];
                return;
            }

            // Addressees come first, institutions after them; e.g. 2 addressees and 1 institution
            // give length 3 with the institution at index 2, which is what offset below is for.
            adressaten = new TfOLEAdressat[(AdressatenList?.Count ?? 0) +
                                                  (InstitutionenList?.Count ?? 0)];
            for (int i = 0; i < (AdressatenList?.Count ?? 0); ++i)
            {
                adressaten[i].Name = AdressatenList[i].name;
                adressaten[i].Id = AdressatenList[i].id.ToString();
                // DataSource tells the client which list an entry came from: DATEV_Adressaten
                // here, DATEV_Institutionen below.
                adressaten[i].DataSource = "DATEV_Adressaten";
            }
            int offset = AdressatenList?.Count ?? 0;
            for (int i = 0; i < (InstitutionenList?.Count ?? 0); ++i)
            {
                adressaten[offset + i].Name = InstitutionenList[i].name;
                adressaten[offset + i].Id = InstitutionenList[i].id.ToString();
                adressaten[offset + i].DataSource = "DATEV_Institutionen";
            }
        }

        public void DatevKlick(TfOLECallData callData)
        {
            log.Debug("");
            CallData cd = new CallData();
            cd.AdressatenId = callData.AdressatenId;
            cd.Adressatenname = callData.AdressatenName;
            cd.DataSource = callData.DataSource;
            cd.Note = callData.Note;
            cd.CallID = callData.DatevCallID;
            cd.CalledNumber = callData.CalledNumber;
            // End is set to DateTime.MinValue at this point.
            cd.End = DateTime.MinValue;
            try
            {
                // If Begin cannot be parsed the exception is swallowed and cd.Begin keeps the
                // value a new CallData gives it.
                cd.Begin = DateTime.Parse(callData.Begin);
            }
            catch (Exception) { }
            // 0 maps to outgoing, 1 to incoming and anything else to unknown, the same mapping as
            // TfUtil.TeamSIPDirection2DATEVDirection.
            switch (callData.CallDirection)
            {
                case 0:
                    cd.Direction = Datev.Cti.Buddylib.ENUM_DIRECTION.eDirOutgoing;
                    break;
                case 1:
                    cd.Direction = Datev.Cti.Buddylib.ENUM_DIRECTION.eDirIncoming;
                    break;
                default:
                    cd.Direction = Datev.Cti.Buddylib.ENUM_DIRECTION.eDirUnknown;
                    break;
            }
            cd.CallState = TfUtil.TeamSIPCallState2DATEVCallState(callData.CallState);
            Adapter.DatevKlick(ref cd);
        }

        public void UpdateCallState(string callID, int state)
        {
            log.Debug("");
            Adapter.UpdateCallState(callID, state);
        }

        public void UpdateAdressat(TfOLECallData callData)
        {
            log.Debug("");
            // Only ID, name, note and call ID are copied into the new CallData.
            CallData cd = new CallData();
            cd.AdressatenId = callData.AdressatenId;
            cd.Adressatenname = callData.AdressatenName;
            cd.Note = callData.Note;
            cd.CallID = callData.DatevCallID;
            Adapter.UpdateAdressat(ref cd);
        }
        public void SetCallHistory(TfOLECallHistoryItem[] callHistoryList)
        {
            // callHistoryList must not be null, since its Length is read before anything else.
            log.Debug("Size: " + Convert.ToString(callHistoryList.Length));

            List<TfCallHistoryCallItem> chl = new List<TfCallHistoryCallItem>();
            foreach (TfOLECallHistoryItem item in callHistoryList)
            {
                log.Debug(item.Name + " " + item.Nummer);
                // Every history item is marked eCSOffered with empty strings in the first and last
                // two text slots; the remaining fields come straight from the client item.
                chl.Add(new TfCallHistoryCallItem("", item.Id, Datev.Cti.Buddylib.ENUM_CALLSTATE.eCSOffered,
                    item.Zeitpunkt, item.Nummer, item.FormatierteNummer, item.Richtung, item.Dauer, item.Name, "", ""));
            }
            Adapter.SetTeamSIPCallHistory(chl);
        }

        public void UpdateCallHistory(TfOLECallData callData)
        {
            log.Debug("");
            Adapter.UpdateCallHistory(callData);
        }
    } // class
}
