/*
 * Keeps the local call history as an in-memory list, mirrored to CallHistory.xml under the user's
 * application data folder. Entries are keyed by CallID and, once matched, also by the phone
 * client's TS2goID. AddCall and Synchronize change the list under _sync and save the whole file
 * after each change, and Load replaces the list from the file. Synchronize matches the list with
 * the client's history, either by ID or by direction, number and a 15-second window. It adds
 * unmatched client calls with a contact looked up through the adapter, and deletes local entries
 * the client no longer lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Datev.Cti.Buddylib;
using log4net;

namespace TeamSIPDatevAdapter
{
    public class TfCallHistoryHandler
    {
        /// <summary>
        /// The history entries, in insertion order; lookups scan them in sequence and return the
        /// first match.
        /// </summary>
        List<TfCallHistoryCallItem> Calls = new List<TfCallHistoryCallItem>();
        string FilePath;
        object _sync = new object();
        /// <summary>
        /// Used only to look up contacts for calls added during Synchronize.
        /// </summary>
        TfAdapter Adapter;
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        public TfCallHistoryHandler(TfAdapter _Adapter)
        {
            log.Debug(""); 
            Adapter = _Adapter;

            lock(_sync)
            {
                // The result is %AppData%\DatevCTIAdapter\CallHistory.xml; CreateDirectory makes
                // sure the folder exists before Save writes to it.
                FilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +"\\DatevCTIAdapter";
                System.IO.Directory.CreateDirectory(FilePath);
                FilePath += "\\CallHistory.xml";
            }
        }

        /// <summary>
        /// Adds a call or updates the entry with the same CallID, then saves the whole file. An
        /// existing entry is changed only while its AdressatId is empty, so an entry that already
        /// has a contact keeps its data.
        /// </summary>
        public void AddCall(string callID, string TS2goID, ENUM_CALLSTATE CallState, string Begin, string Number, string FormattedNumber, 
                            int Direction, int Duration, string Name, string AdressatId, string DataSource )
        {
            log.Debug("");

            lock (_sync)
            {
                TfCallHistoryCallItem call = GetCall(callID);

                if (call != null)
                {
                    log.Debug("Eintrag bereits vorhanden");

                    if ((call.AdressatId == String.Empty))
                    {
                        call.Name = Name;
                        call.CallState = CallState;
                        call.Number = Number;
                        call.FormattedNumber = FormattedNumber;
                        call.Direction = Direction;
                        call.Duration = Duration;
                        call.AdressatId = AdressatId;
                        call.DataSource = DataSource;

                        try
                        {
                            // A Begin that can't be parsed leaves the old Begin in place; TS2goID
                            // is not updated for existing entries.
                            call.Begin = DateTime.Parse(Begin);
                        }
                        catch (Exception)
                        { }
                    }                
                }
                else
                {
                    log.Debug("Neuer Eintrag");
                    Calls.Add(new TfCallHistoryCallItem(callID, TS2goID, CallState, Begin, Number, FormattedNumber, Direction, Duration, Name, AdressatId, 
                                                      DataSource));
                }

                // Save takes _sync again; C# locks are reentrant, so the nested lock works on the
                // same thread.
                Save();
            }
        }

        /// <summary>
        /// Returns the first entry whose CallID equals callID, or null when none does.
        /// </summary>
        public TfCallHistoryCallItem GetCall(string callID)
        {
            log.Debug("Call-ID: "+callID);

            foreach (TfCallHistoryCallItem item in Calls)
            {
                if (item.CallID == callID)                
                    return item;
            }
            return null;            
        }

        /// <summary>
        /// Returns the first entry whose TS2goID equals the argument, or null when none does.
        /// </summary>
        public TfCallHistoryCallItem GetCallFromTS2goID(string TS2goID)
        {
            log.Debug("TS2goID: "+TS2goID);

            foreach (TfCallHistoryCallItem item in Calls) 
            {
               if (item.TS2goID == TS2goID) 
                   return item;
            }
            return null;
        }

        /// <summary>
        /// Merges the client's list in two passes. First, each client call is matched to a local
        /// entry or added. Then local entries without a TS2goID, or whose TS2goID is missing from
        /// the client's list, are deleted. Matched client items are changed in place: they receive
        /// the local CallID and CallState.
        /// </summary>
        public void Synchronize(List<TfCallHistoryCallItem> list)
        {
            log.Debug("Calls size: "+Convert.ToString(Calls.Count));

            lock (_sync)
            {
                foreach (TfCallHistoryCallItem clientCallItem in list)
                {

                    // Eintrag noch nicht in Liste
                    // 1. Zeitbasierende Suche in Liste
                    bool found = false;
                    // The scan stops at the first local entry that matches, either by TS2goID or
                    // by the fallback comparison below.
                    foreach (TfCallHistoryCallItem localCallItem in Calls)
                    {
                        // Komplette ID-Referenz vorhanden --> OK
                        if (localCallItem.TS2goID == clientCallItem.TS2goID)
                        {
                            found = true;
                            break;
                        }

                        // Wenn keine ID vorhanden ist, Vorhandensein durch die restlichen Attribute (Anrufrichtung, Anrufnummer, Anrufzeit) überprüfen.
                        if (localCallItem.Direction == clientCallItem.Direction)
                        {
                            string TSPhoneNumber = clientCallItem.FormattedNumber;

                            TSPhoneNumber =TSPhoneNumber.Replace("+", "");

                            // The local number has its leading zeros removed by
                            // TfUtil.RemoveLeadingZeros and "+" dropped; the client number only
                            // has "+" dropped before the two are compared.
                            if (TfUtil.RemoveLeadingZeros(localCallItem.FormattedNumber).Replace("+", "") == TSPhoneNumber)
                            {
                                // The window is inclusive on both sides; a local Begin of 10:00:00
                                // accepts client Begin values from 09:59:45 to 10:00:15.
                                TimeSpan t = new TimeSpan(0, 0, 15);
                                DateTime maxRange = localCallItem.Begin + t;
                                DateTime minRange = localCallItem.Begin - t;

                                if ((clientCallItem.Begin >= (minRange)) && (clientCallItem.Begin <= (maxRange)))
                                {
                                    // A match gives the local entry the client's TS2goID, so later
                                    // syncs find it by ID, and takes over the client's duration.
                                    localCallItem.TS2goID = clientCallItem.TS2goID;
                                    localCallItem.Duration = clientCallItem.Duration;
                                    found = true;
                                    
                                    clientCallItem.CallID = localCallItem.CallID;
                                    clientCallItem.CallState = localCallItem.CallState;

                                    break;
                                }

                            }
                        }
                    }

                    // 2. Wenn immer noch nicht enthalten, dann in Queue packen.
                    if (!found)
                    {
                        log.Debug("Anruf in lokale Historie einfügen");

                        string dataSourceKey = String.Empty;
                        string callIDString = clientCallItem.CallID;

                        // CallID muss nach DATEV-Vorgaben eine GUID sein.
                        if (callIDString == string.Empty)
                            callIDString = Guid.NewGuid().ToString();

                        // Bei aktuell vorhandenem Anruf nach Kontaktbeziehung suchen.
                        if (clientCallItem.AdressatId == string.Empty)
                        {
                            List<TfAdressat> tmpAdressaten;
                            List<TfInstitution> tmpInstitutionen;
                        
                            // The index keys are compact E.123 numbers.
                            Adapter.LookupAdressat(TfUtil.FormatNumber_E123(clientCallItem.Number, out _, out _, out _).Replace(" ", ""), out tmpAdressaten, out tmpInstitutionen);

                            if (tmpAdressaten != null && tmpAdressaten.Count > 0)
                            {                                
                                // The first Adressat is preferred over any institution, and
                                // dataSourceKey records which list the contact came from; with no
                                // match, both contact fields and the key stay empty.
                                clientCallItem.AdressatId = tmpAdressaten[0].id.ToString();
                                clientCallItem.Name = tmpAdressaten[0].name;
                                dataSourceKey = @"DATEV_Adressaten";
                            }
                            else if (tmpInstitutionen != null && tmpInstitutionen.Count > 0)
                            {                                
                                clientCallItem.AdressatId = tmpInstitutionen[0].id.ToString();
                                clientCallItem.Name = tmpInstitutionen[0].name;
                                dataSourceKey = @"DATEV_Institutionen";
                            }                            
                        }

                        // New entries are always stored as eCSOffered. Begin goes through
                        // ToString() and is parsed back by the constructor, which drops fractions
                        // of a second.
                        Calls.Add(new TfCallHistoryCallItem(callIDString, clientCallItem.TS2goID, ENUM_CALLSTATE.eCSOffered, clientCallItem.Begin.ToString(),
                                                            clientCallItem.Number,clientCallItem.FormattedNumber, clientCallItem.Direction,
                                                            clientCallItem.Duration, clientCallItem.Name, clientCallItem.AdressatId, dataSourceKey));
                    }
                }

                // Alle Einträge, die beim Team-SIP-Client nicht mehr in der Anrufhistorie vorhanden sind, löschen.
                log.Debug("Alle nicht existierenden Einträge löschen");

                 // Temporäre Liste:
                List<int> toDelete = new List<int>();
                // index follows the position in Calls, so toDelete ends up in ascending order.
                int index = 0;
                foreach (TfCallHistoryCallItem localCallItem in Calls)
                {
                    // Wenn TS2goID leer ist, Anruf zum Löschen vorzumerken
                    if (localCallItem.TS2goID == string.Empty)
                    {
                        // Entries without a TS2goID, such as those added by AddCall that were not
                        // matched in the first pass, are always deleted here.
                        toDelete.Add(index);
                        ++index;
                        continue;
                    }

                    // Wenn noch nicht zum Löschen vorgemerkt, dann auf Existenz beim TeamSIPAddOn überprüfen
                    bool exists = false;
                    foreach (TfCallHistoryCallItem tmpTSCall in list)
                    {
                        if (localCallItem.TS2goID == tmpTSCall.TS2goID)
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                        toDelete.Add(index);
                    ++index;
                }

                // Aus der Liste vorbereitete Einträge löschen
                toDelete.Reverse();
                // Removing from the highest index down keeps the lower indices valid; for example,
                // [1, 3] is removed as 3, then 1.
                foreach (int i in toDelete)
                {
                    Calls.RemoveAt(i);
                }

                Save();
            }           
        }

        /// <summary>
        /// Writes every entry as a CallData element under a CallHistory root, replacing the whole
        /// file; write errors are logged and not thrown.
        /// </summary>
        public void Save()
        {
            log.Debug("");

            lock(_sync)
            {
                XElement xmlDoc = new XElement("CallHistory");
                foreach (TfCallHistoryCallItem call in Calls)
                {
                    XElement xmlCallItem = new XElement("CallData");
                    xmlCallItem.Add(new XElement("DatevID", call.CallID));
                    xmlCallItem.Add(new XElement("TS2goID", call.TS2goID));
                    xmlCallItem.Add(new XElement("Begin", call.Begin));
                    xmlCallItem.Add(new XElement("Number", call.Number));
                    xmlCallItem.Add(new XElement("Name", call.Name));
                    xmlCallItem.Add(new XElement("AdressatId", call.AdressatId));
                    xmlCallItem.Add(new XElement("DataSource", call.DataSource));
                    xmlCallItem.Add(new XElement("FormattedNumber", call.FormattedNumber));
                    xmlCallItem.Add(new XElement("Duration", call.Duration));

                    string callState = String.Empty;
                    // A state other than these four is written as an empty string, which Load
                    // skips.
                    switch (call.CallState)
                    {
                        case ENUM_CALLSTATE.eCSOffered:
                            callState = "Offered";
                        break;

                        case ENUM_CALLSTATE.eCSAbsence:
                            callState = "Absence";
                        break;

                        case ENUM_CALLSTATE.eCSConnected:
                            callState = "Connected";
                        break;

                        case ENUM_CALLSTATE.eCSFinished:
                            callState = "Finished";
                        break;
                    }

                    xmlCallItem.Add(new XElement("CallState", callState));

                    string direction = String.Empty;
                    switch (call.Direction)
                    {
                        case 1:                            
                            direction = "IN";
                            break;
                        case 0:                            
                            direction = "OUT";
                            break;
                        default:
                            direction = "UNKNOWN";
                            break;
                    }
                    xmlCallItem.Add(new XElement("Direction", direction));

                    xmlDoc.Add(xmlCallItem);
                }

                try
                {
                    // XElement.Save writes Begin in XML date format, which DateTime.Parse reads
                    // back in Load.
                    xmlDoc.Save(this.FilePath);
                }
                catch(Exception ex)
                {
                    log.Error("",ex);
                }
                
            }
        }

        /// <summary>
        /// Replaces the list with the file's contents; if the file is missing or unreadable, the
        /// error is logged and the list stays empty.
        /// </summary>
        public void Load()
        {
            log.Debug("");

            lock(_sync)
            {
                Calls.Clear();
                try
                {
                    // Any exception while reading, for example from a Begin or Duration that can't
                    // be parsed, ends loading at that point; entries added before it stay in the
                    // list.
                    XElement xmlDoc = XElement.Load(this.FilePath);
                    foreach (XElement callItem in xmlDoc.Nodes())
                    {
                        TfCallHistoryCallItem call = new TfCallHistoryCallItem();

                        // Element names that aren't known are ignored, and missing elements leave
                        // the field defaults from TfCallHistoryCallItem.
                        foreach (XElement itemData in callItem.Nodes())
                        {
                            string localName = itemData.Name.LocalName;

                            switch (localName)
                            {
                                case "DatevID":
                                    {
                                        call.CallID = itemData.Value;
                                    }
                                    break;

                                case "TS2goID":
                                    {
                                        call.TS2goID = itemData.Value;
                                    }
                                    break;

                                case "Begin":
                                    {
                                        call.Begin = DateTime.Parse(itemData.Value);
                                    }
                                    break;

                                case "Number":
                                    {
                                        call.Number = itemData.Value;
                                    }
                                    break;

                                case "Name":
                                        call.Name = itemData.Value;
                                        break;

                                case "AdressatId":
                                    call.AdressatId = itemData.Value;
                                    break;

                                case "DataSource":
                                    call.DataSource = itemData.Value;
                                    break;
                                
                                case "FormattedNumber":
                                    {
                                        call.FormattedNumber = itemData.Value;
                                    }
                                    break;
                                case "Duration":
                                    call.Duration = Convert.ToInt32(itemData.Value);
                                    break;

                                case "CallState":
                                    // An unknown state text leaves CallState at the enum's default
                                    // value.
                                    switch (itemData.Value)
                                    {
                                        case "Offered":
                                            call.CallState = ENUM_CALLSTATE.eCSOffered;
                                            break;
                                        case "Finished":
                                            call.CallState = ENUM_CALLSTATE.eCSFinished;
                                            break;

                                        case "Connected":
                                            call.CallState = ENUM_CALLSTATE.eCSConnected;
                                        break;
 
                                        case "Absence":
                                            call.CallState = ENUM_CALLSTATE.eCSAbsence;
                                        break;
                                    }
                                    break;

                                case "Direction":
                                    switch(itemData.Value)
                                    {
                                        case "IN":
                                            call.Direction = 1;
                                        break;
                                        case "OUT":
                                           call.Direction = 0;
                                           break;
                                        default:
                                          call.Direction = -1;
                                          break;
                                    }
                                    break;
                            }
                        }
                        Calls.Add(call);
                    }
                }
                catch(Exception ex)
                {
                    log.Info("",ex);
                }
                
            }
        }
    }
}
