/*
 * Connects the phone client's COM automation object to the DATEV notification object that is found
 * in the Running Object Table. The constructor registers a TfDatev instance as an active object,
 * loads contacts and the saved call history, and starts a contact reload every six hours. OnDial
 * and OnDrop pass commands on to TeamSIP2go.Application. DatevKlick, UpdateCallState and
 * UpdateAdressat track calls in CurrentCalls and push them to IDatevCtiNotification, which is
 * looked up again for every notification. A finished call without a CallID is resolved from the
 * history; if no entry matches yet, it waits in a queue until SetTeamSIPCallHistory syncs the
 * history.
 */
using System;
using System.Collections.Generic;
using Datev.Cti.Buddylib;
using System.Runtime.InteropServices;
using System.Timers;
using System.Threading;
using log4net;

namespace TeamSIPDatevAdapter
{
    public class TfAdapter
    {
        /// <summary>
        /// The object registered in the Running Object Table; it receives this adapter so it can
        /// call back into it.
        /// </summary>
        private TfDatev Datev;
        /// <summary>
        /// Class ID used for that registration, taken from the TfDatev type's GUID rather than from
        /// ClsIDDATEV.
        /// </summary>
        private Guid UIDDatevCOMClass;
        /// <summary>
        /// Cookie returned by RegisterActiveObject that identifies this registration.
        /// </summary>
        private uint RegIDDatev;

        public TfCallHistoryHandler CallHistory;
        public TfAdressatenVerwaltung AdressatenVerwaltung = new TfAdressatenVerwaltung();

        /// <summary>
        /// Calls still in progress, keyed by CallID; DatevKlick adds them, and UpdateCallState
        /// removes them on status 5.
        /// </summary>
        private Dictionary<string, CallData> CurrentCalls = new Dictionary<string, CallData>();

        /// <summary>
        /// Class ID that ConnectDATEV looks up in the Running Object Table to find the notification
        /// object.
        /// </summary>
        private Guid ClsIDDATEV = new Guid("A299D197-E7C3-43E2-8ACC-C608FC2A7806");
        private object _sync = new object();
        /// <summary>
        /// Finished calls whose history entry was not found yet; SetTeamSIPCallHistory replays them
        /// and then empties the list.
        /// </summary>
        private List<CallData> QueuePendingDATEVKlicks = new List<CallData>();
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The order matters: CallHistory and Datev exist before registration, and the history is
        /// loaded before any call can be resolved against it.
        /// </summary>
        public TfAdapter()
        {
            log.Debug("");

            CallHistory = new TfCallHistoryHandler(this);            
            Datev = new TfDatev(this);
            // The type's GUID serves as the class ID under which other processes can find this
            // object with GetActiveObject.
            UIDDatevCOMClass = Datev.GetType().GUID;

            uint Flags = 0;
            // A nonzero HRESULT is only logged, so construction goes on even if registration
            // fails.
            if (ROT.RegisterActiveObject(Datev, ref UIDDatevCOMClass, Flags, out RegIDDatev) != 0)
                log.Debug("Fehler beim registrieren der DATEV-Schnittstelle. Vermutlich läuft bereits eine Instanz.");

            AdressatenVerwaltung.FillAdressatenList();
            AdressatenVerwaltung.FillInstitutionenList();
            CallHistory.Load();

            //reload all addresses every 6 hours
            System.Timers.Timer reloadAdressenTimer = new System.Timers.Timer();
            // 6 × 3600 × 1000 = 21,600,000 ms, which is six hours; only the Adressaten list is
            // reloaded, not the Institutionen list.
            reloadAdressenTimer.Interval = 6 * 3600 * 1000;
            reloadAdressenTimer.Elapsed += new ElapsedEventHandler(this.ReloadAdressatenList_TimerEventHandler);
            reloadAdressenTimer.Enabled = true;            
        }

        /// <summary>
        /// Gets the running client by ProgID; GetActiveObject throws when it is not running, and
        /// that is reported as false with a null out value.
        /// </summary>
        private bool ConnectTeamSIP(out TeamSIP2go.Application objTS2G)
        {
            log.Debug("");
            objTS2G = null;
            try
            {
                //looking for the active object
                objTS2G = (TeamSIP2go.Application)Marshal.GetActiveObject("TeamSIP2go.Application");

                if (objTS2G != null)
                    return true;
            }
            catch (Exception ex)
            {
                log.Debug("Keine Verbindung zu TeamSIP 2go möglich", ex);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Starts an outgoing call on the running client; nothing happens when the client can't be
        /// reached.
        /// </summary>
        public void Dial(ref IDatevCtiData objCallData)
        {
            log.Debug("");
            {
                TeamSIP2go.Application objTS2G;

                if (ConnectTeamSIP(out objTS2G) == true)
                {
                    string syncID = String.Empty;
                    // The sync ID carries the contact reference only when an AdressatenId is
                    // present; otherwise it stays empty.
                    if (!String.IsNullOrWhiteSpace(objCallData.AdressatenId))
                    {
                        // No separator goes between the parts; for example, AdressatenId "123" and
                        // DataSource "X" give "DATEV:123DATASOURCE:X".
                        syncID = "DATEV:"+objCallData.AdressatenId;

				        if (!String.IsNullOrWhiteSpace(objCallData.DataSource))
                        {
					        syncID += "DATASOURCE:" + objCallData.DataSource;
                        }
                    }

                    // The caller's own SyncID is passed as a separate fourth argument next to the
                    // built sync ID.
                    objTS2G.CreateCall(0, objCallData.CalledNumber, syncID, objCallData.SyncID);
                }

                // The COM reference is released on every path once the client was obtained, so no
                // extra reference to the client process is kept.
                if (objTS2G != null)
                    Marshal.ReleaseComObject(objTS2G);
                objTS2G = null;
            }
        }

        /// <summary>
        /// Hangs up through HangupCall(0) on the running client, with the same connect-and-release
        /// pattern as Dial.
        /// </summary>
        public void Drop(string callID)
        {
            log.Debug("");
            
            {
                TeamSIP2go.Application objTS2G;

                if (ConnectTeamSIP(out objTS2G) == true)
                {
                    objTS2G.HangupCall(0);
                }

                if (objTS2G != null)
                    Marshal.ReleaseComObject(objTS2G);
                objTS2G = null;
            }
        }

        /// <summary>
        /// Finds the notification object in the Running Object Table under ClsIDDATEV; true only
        /// when an object is found and it implements IDatevCtiNotification.
        /// </summary>
        private bool ConnectDATEV(out IDatevCtiNotification objNotification)
        {
            log.Debug("");
            object objDatevAO = null;
            uint reserved = 0;
            objNotification = null;
            
            // The HRESULT is ignored; a null object afterwards is treated as not found.
            ROT.GetActiveObject(ref ClsIDDATEV, ref reserved, out objDatevAO);

            if (objDatevAO != null)
            {                
                try
                {

                    objNotification = objDatevAO as IDatevCtiNotification;
                    if (objNotification != null)
                        return true;
                }
                catch (Exception ex)
                {
                    log.Debug("", ex);
                    return false;
                }
            }

            log.Debug("DATEV active object nicht gefunden");

            return false;
        }

        /// <summary>
        /// Reports a call event to the DATEV side. An unfinished call is only recorded in
        /// CurrentCalls. A finished call with an empty CallID is completed from the history or
        /// queued. The notification is sent only when a CallID is known by the end.
        /// </summary>
        public void DatevKlick(ref CallData objCallData)
        {
            log.Debug("");
            IDatevCtiNotification objNotification;

            if (objCallData.CallState != ENUM_CALLSTATE.eCSFinished)
            {
                log.Debug("objCallData.CallState != ENUM_CALLSTATE.eCSFinished");

                // On a duplicate CallID the first object recorded stays in the dictionary.
                if (!CurrentCalls.ContainsKey(objCallData.CallID))
                    CurrentCalls.Add(objCallData.CallID, objCallData);
            }
            else
            {
                if (objCallData.CallID == String.Empty)
                {
                    log.Debug("objCallData.CallID == String.Empty");
                    // Hier versuchen CallID aus der History zu holen und anschließend die Abgelegten Werte mit übernehmen.
                    // i.ü. nicht durchschicken.

                    lock (_sync)
                    {
                        // The lookup matches the history's TS2goID against the value carried in
                        // AdressatenId.
                        TfCallHistoryCallItem item = CallHistory.GetCallFromTS2goID(objCallData.AdressatenId);

                       if (item != null)
                        {
                            log.Debug("item != null");
                            objCallData.CallID = item.CallID;
                            objCallData.Begin = item.Begin;                            
                            // End is derived from the stored duration; for example, Begin 10:00:00
                            // with Duration 90 gives End 10:01:30.
                            objCallData.End = item.Begin.AddSeconds(item.Duration);
                            objCallData.CalledNumber = item.Number;
                            objCallData.Direction = TfUtil.TeamSIPDirection2DATEVDirection(item.Direction);
                            objCallData.DataSource = item.DataSource;
                            objCallData.Adressatenname = item.Name;
                            objCallData.AdressatenId = item.AdressatId;

                            // An incoming call with zero duration is reported as absence instead
                            // of finished.
                            if ((item.Duration == 0) && 
                               (objCallData.Direction == ENUM_DIRECTION.eDirIncoming))
                            {
                                objCallData.CallState = ENUM_CALLSTATE.eCSAbsence;
                            }
                        }
                     
                        else
                        {
                            // Wenn der client noch nicht die Anrufhistorie gesendet hat, folgende vorbereitende Schritte treffen:
                            // aktuellen Aufruf in eine Liste aufnehmen und ihn verzögert und mit korrektem Anrufstatus an DATEV senden.

                            log.Debug("QueuePendingDATEVKlicks.Add");
                            // The queued call keeps its empty CallID, so the check below skips the
                            // notification for now.
                            QueuePendingDATEVKlicks.Add(objCallData);
                        }
                    }

                }
            }
            // Calls queued above fall through here without being sent because their CallID is
            // still empty.
            if ((objCallData.CallID != String.Empty) && ConnectDATEV(out objNotification))
            {
                log.Debug("objNotification.NewCall");
                objNotification.NewCall(objCallData);
            }
        }

        /// <summary>
        /// Each of these notify methods reconnects to the notification object and does nothing if
        /// it can't be found.
        /// </summary>
        internal void NewJournal(ref CallData objCallData)
        {
            IDatevCtiNotification objNotification;

            if (ConnectDATEV(out objNotification))
                objNotification.NewJournal(objCallData);
        }

        internal void CallStateChanged(ref CallData objCallData)
        {
            log.Debug("");
            IDatevCtiNotification objNotification;

            if (ConnectDATEV(out objNotification))
                objNotification.CallStateChanged(objCallData);
        }

        internal void CallAdressatChanged(ref CallData objCallData)
        {
            log.Debug("");
            IDatevCtiNotification objNotification;

            if (ConnectDATEV(out objNotification))
                objNotification.CallAdressatChanged(objCallData);
        }
        #region TSClient Ereignisbehandler

        public void OnDial(ref IDatevCtiData objCallData)
        {
            log.Debug("");
            Dial(ref objCallData);
        }

        public void OnDrop(ref IDatevCtiData objCallData)
        {
            log.Debug("");
            Drop(objCallData.CallID);
        }

        /// <summary>
        /// Fills in begin, direction, end and number from the history entry with the same CallID;
        /// without a match the data stays as it was.
        /// </summary>
        public void OnGetCallData(ref CallData objCallData)
        {
            log.Debug("");
            TfCallHistoryCallItem item = CallHistory.GetCall(objCallData.CallID);

            if (item != null)
            {
                objCallData.Begin = item.Begin;
                objCallData.Direction = TfUtil.TeamSIPDirection2DATEVDirection(item.Direction);
                objCallData.End = item.Begin.AddSeconds(item.Duration);
                objCallData.CalledNumber = item.Number;
            }
        }
        #endregion

        /// <summary>
        /// Merges the client's history first, so that queued clicks can then find their TS2goID in
        /// it.
        /// </summary>
        public void SetTeamSIPCallHistory(List<TfCallHistoryCallItem> list)
        {
            log.Debug("");
            CallHistory.Synchronize(list);

            // Sende alle Anrufe, die noch auf abarbeitung der Anrufhistorie vom Team-SIP-Addon warten.
            // A copy: a click still unmatched is queued again while the queue is walked.
            foreach (CallData item in QueuePendingDATEVKlicks.ToArray())
            {
                CallData tmpData = item;
                this.DatevKlick(ref tmpData);
            }
            // Clicks re-queued during the replay are cleared too, so each click waits for one
            // history sync at most.
            QueuePendingDATEVKlicks.Clear();
        }

        /// <summary>
        /// Runs on a timer thread every six hours and refreshes the Adressaten list only.
        /// </summary>
        private void ReloadAdressatenList_TimerEventHandler(object sender, EventArgs e)
        {
            log.Debug("");
            AdressatenVerwaltung.FillAdressatenList();
        }       

        public void LookupAdressat(string nummer, out List<TfAdressat> adressaten, out List<TfInstitution> institutionen)
        {
            log.Debug("");
            AdressatenVerwaltung.LookupAdressat(nummer, out adressaten, out institutionen); 
        }

        public void CreateCall(string callID, string syncID, string nummer, TeamSIP2go.CallDirection direction)
        {
        }

        /// <summary>
        /// Records a call into the history under this adapter's lock, either when its DatevCallID
        /// is not known yet or when it carries an AdressatenId.
        /// </summary>
        public void UpdateCallHistory(TfOLECallData callData)
        {
            log.Debug("");

            lock (_sync )
            {
                if ((CallHistory.GetCall(callData.DatevCallID) == null) || (callData.AdressatenId != String.Empty))
                {
                    log.Debug("");
                    int duration=0;

                    try
                    {
                        DateTime begin = DateTime.Parse(callData.Begin);
                        // Duration is in whole seconds; for example, Begin 10:00:00 and End
                        // 10:02:30 give 150. If parsing fails, it stays 0.
                        duration = (int)DateTime.Parse(callData.End).Subtract(begin).TotalSeconds;
                    }
                    catch (Exception ex)
                    {
                        log.Debug("", ex);
                    }

                    // The called number goes in as both Number and FormattedNumber, and the
                    // TS2goID is empty. AddCall overwrites an existing entry only when that entry
                    // has no AdressatId yet.
                    CallHistory.AddCall(callData.DatevCallID,
                                        String.Empty,
                                        TfUtil.TeamSIPCallState2DATEVCallState(callData.CallState),
                                        callData.Begin, callData.CalledNumber, callData.CalledNumber,
                                        (int)callData.CallDirection,                                        
                                        duration,
                                        callData.AdressatenName,
                                        callData.AdressatenId,
                                        callData.DataSource);
                    log.Debug("CallHistory.AddCall durchgeführt");
                }
            }
        }

        /// <summary>
        /// Copies contact ID, name, data source and note from the given data into the tracked call
        /// with the same CallID, then notifies using the tracked object; unknown CallIDs are
        /// ignored.
        /// </summary>
        public void UpdateAdressat(ref CallData objCallData)
        {
            log.Debug("");

            CallData objFoundData;

            if (this.CurrentCalls.TryGetValue(objCallData.CallID, out objFoundData))
            {
                objFoundData.AdressatenId = objCallData.AdressatenId;
                objFoundData.Adressatenname = objCallData.Adressatenname;
                objFoundData.DataSource = objCallData.DataSource;
                objFoundData.Note = objCallData.Note;
                this.CallAdressatChanged(ref objFoundData);
            }
        }
        
        /// <summary>
        /// Maps the client's numeric call status onto the DATEV call state of a tracked call and
        /// notifies; untracked IDs and status values other than 1, 2, 3 and 5 are ignored.
        /// </summary>
        public void UpdateCallState(string callID, int status)
        {
            log.Debug("");
            CallData callData;

            if (CurrentCalls.TryGetValue(callID, out callData) == false)
            {
                log.Debug("callID nicht gefunden " + callID.ToString());
                return;
            }

            // The previous state decides how status 5 ends the call.
            ENUM_CALLSTATE lastState = callData.CallState;

            switch (status)
            {
                case 1:     //connecting
                case 2:     //offering
                    callData.CallState = ENUM_CALLSTATE.eCSOffered;                    
                    CallStateChanged(ref callData);
                    break;
                case 3:     //connected
                    callData.CallState = ENUM_CALLSTATE.eCSConnected;
                    callData.Begin = DateTime.Now;
                    CallStateChanged(ref callData);
                    break;
                case 5:
                    // A call that was connected ends as finished; a call that was still offered
                    // ends as absence. For example, Offered followed by status 5 gives eCSAbsence.
                    if (lastState == ENUM_CALLSTATE.eCSConnected)     //hangup
                        callData.CallState = ENUM_CALLSTATE.eCSFinished;
                    else
                    {       //call could not be finished!
                        callData.CallState = ENUM_CALLSTATE.eCSAbsence;
                    }
                    callData.End = DateTime.Now;
                    CallStateChanged(ref callData);

                    // The call is removed only after the final notification, so CallStateChanged
                    // still sees the complete call data.
                    if (CurrentCalls.ContainsKey(callID))
                        CurrentCalls.Remove(callID);

                    break;                
            }


        }    

        
    }
}
