/*
 * Drives a running TeamSIP2go instance over COM for a ribbon and passes that instance's events
 * back to the ribbon. Every command reconnects through ConnectTeamSIP, which finds the registered
 * active object by ProgID. It then makes one call, logs instead of throwing on failure, and
 * releases the COM reference in a finally block. Speed dials are copied into m_SpeedDials at
 * construction and on registration or edit events, and phone-state events update those copies.
 * Ribbon calls are skipped while no ribbon has been set through SetRibbon.
 */
using System.Reflection;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using TeamSIP2go;
using TeamSIP.Properties;
using TS2G = TeamSIP2go;

namespace FenviVex
{
    public class TfAutomationClient
    {
        /// <summary>
        /// Local copies of the TeamSIP2go speed dials, keyed by 1-based position, with keys
        /// matching the COM collection index. LoadSpeedDials rebuilds it, ClearSpeedDials empties
        /// it, and OnPhoneStateChange changes the stored state in place.
        /// </summary>
        public Dictionary<int, TfSpeedDial> m_SpeedDials = new Dictionary<int, TfSpeedDial>();

        /// <summary>
        /// Null until SetRibbon runs. Every ribbon update below checks for null first, so events
        /// that arrive earlier only change local state.
        /// </summary>
        private TfRibbon m_Ribbon;

        /// <summary>
        /// Loads the speed dials at construction, before any ribbon exists. If TeamSIP2go is not
        /// running yet, the dictionary stays empty until OnUserRegistered or OnSpeedDialEdited
        /// reloads it.
        /// </summary>
        public TfAutomationClient()
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            LoadSpeedDials();
        }

        /// <summary>
        /// Stores the ribbon and sets its status text to the ready or not-ready resource, depending
        /// on whether TeamSIP2go can be reached right now.
        /// </summary>
        public void SetRibbon(TfRibbon ribbon)
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            m_Ribbon = ribbon;
            TS2G.Application ts2g;
            // The connection is only a probe here, so the reference is released at once and is not
            // kept.
            if (ConnectTeamSIP(out ts2g))
            {
                TfUtils.SafeReleaseComObject(ts2g);
                m_Ribbon.SetStatusText(Resources.IDS_BEREIT);
            }
            else
            {
                m_Ribbon.SetStatusText(Resources.IDS_NICHT_BEREIT);
            }
        }

        /// <summary>
        /// Returns true only when a running instance was found and cast to the interop type. On
        /// false, objTS2G is null, so callers' finally blocks have nothing to release. On true, the
        /// caller owns the reference and must release it.
        /// </summary>
        private bool ConnectTeamSIP(out TS2G.Application objTS2G)
        {
            objTS2G = null;
            try
            {
                // Throws when no instance is registered under this ProgID. The catch below turns
                // that into a false result.
                Object obj = Marshal.GetActiveObject("TeamSIP2go.Application");
                // A failed cast throws and is caught below, which leaves objTS2G null.
                objTS2G = (TS2G.Application)obj;
                if (objTS2G != null)
                {
                    TfUtils.Log("Successfully connected TeamSIP");
                    return true;
                }
                TfUtils.Log("Failed connecting TeamSIP");
                return false;
            }
            catch (Exception)
            {
                TfUtils.Log("Failed connecting TeamSIP");
                return false;
            }
        }

        /// <summary>
        /// Asks TeamSIP2go to place a call to the given number. Connection failures and COM errors
        /// are only logged, so the caller gets no sign of failure.
        /// </summary>
        public void DialNumber(string number)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("DialNumber: " + number);
            TS2G.Application objTS2G = null;
            try
            {
                if (ConnectTeamSIP(out objTS2G))
                {
                    objTS2G.CreateCall(1, number, "", "");
                }
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception in DialNumber: " + ex.Message);
            }
            finally
            {
                // Runs whether the call succeeded, threw or was never made, so the reference taken
                // by ConnectTeamSIP is released exactly once.
                if (objTS2G != null)
                {
                    TfUtils.SafeReleaseComObject(objTS2G);
                    objTS2G = null;
                }
            }
        }

        /// <summary>
        /// Hangs up the given line number, which is passed to TeamSIP2go unchanged. It follows the
        /// same connect, call, log and release pattern as DialNumber.
        /// </summary>
        public void Hangup(int line)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("Hangup");
            TS2G.Application objTS2G = null;
            try
            {
                if (ConnectTeamSIP(out objTS2G))
                {
                    objTS2G.HangupCall(line);
                }
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception in Hangup: " + ex.Message);
            }
            finally
            {
                if (objTS2G != null)
                {
                    TfUtils.SafeReleaseComObject(objTS2G);
                    objTS2G = null;
                }
            }
        }

        /// <summary>
        /// Answers the call on the given line. Errors are logged and not thrown.
        /// </summary>
        public void AnswerCall(int line)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("AnswerCall");
            TS2G.Application objTS2G = null;
            try
            {
                if (ConnectTeamSIP(out objTS2G))
                {
                    objTS2G.AnswerCall(line);
                }
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception in AnswerCall: " + ex.Message);
            }
            finally
            {
                if (objTS2G != null)
                {
                    TfUtils.SafeReleaseComObject(objTS2G);
                    objTS2G = null;
                }
            }
        }

        /// <summary>
        /// Puts the given line on hold through TeamSIP2go. Errors are logged and not thrown.
        /// </summary>
        public void Hold(int line)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("Hold");
            TS2G.Application objTS2G = null;
            try
            {
                if (ConnectTeamSIP(out objTS2G))
                {
                    objTS2G.HoldLine(line);
                }
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception in Hold: " + ex.Message);
            }
            finally
            {
                if (objTS2G != null)
                {
                    TfUtils.SafeReleaseComObject(objTS2G);
                    objTS2G = null;
                }
            }
        }

        /// <summary>
        /// Activates the given line through TeamSIP2go. Errors are logged and not thrown.
        /// </summary>
        public void Activate(int line)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("Activate");
            TS2G.Application objTS2G = null;
            try
            {
                if (ConnectTeamSIP(out objTS2G))
                {
                    objTS2G.ActivateLine(line);
                }
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception in Activate: " + ex.Message);
            }
            finally
            {
                if (objTS2G != null)
                {
                    TfUtils.SafeReleaseComObject(objTS2G);
                    objTS2G = null;
                }
            }
        }

        /// <summary>
        /// Returns the direction TeamSIP2go reports for the line.
        /// </summary>
        public TS2G.CallDirection GetCallDirection(int line)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("GetCallDirection");
            // This default is what callers get when there is no connection or the COM call throws,
            // so tcUnknown can mean either "unknown" or "failed".
            TS2G.CallDirection dir = TS2G.CallDirection.tcUnknown;
            TS2G.Application objTS2G = null;
            try
            {
                if (ConnectTeamSIP(out objTS2G))
                {
                    dir = objTS2G.GetCallDirection(line);
                }
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception in GetCallDirection: " + ex.Message);
            }
            finally
            {
                if (objTS2G != null)
                {
                    TfUtils.SafeReleaseComObject(objTS2G);
                    objTS2G = null;
                }
            }
            return dir;
        }

        /// <summary>
        /// Sets the instant-messaging presence. Returns true only if the connection worked and the
        /// State assignment finished without an exception.
        /// </summary>
        public bool SetPresence(TS2G.IMStatus state)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("SetPresence");
            TS2G.Application objTS2G = null;
            bool ret = false;
            try
            {
                if (ConnectTeamSIP(out objTS2G))
                {
                    // The InstantMessaging object is a separate COM reference, so it is released
                    // on its own before the application object is released in finally.
                    TS2G.InstantMessaging objIM = objTS2G.InstantMessaging;
                    objIM.State = state;
                    TfUtils.SafeReleaseComObject(objIM);
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception in SetPresence: " + ex.Message);
            }
            finally
            {
                if (objTS2G != null)
                {
                    TfUtils.SafeReleaseComObject(objTS2G);
                    objTS2G = null;
                }
            }
            return ret;
        }

        /// <summary>
        /// Opens a TeamSIP2go chat window for the given address and name. Errors are logged and not
        /// thrown.
        /// </summary>
        public void OpenChatWindow(string address, string name)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OpenChatWindow");
            TS2G.Application objTS2G = null;
            try
            {
                if (ConnectTeamSIP(out objTS2G))
                {
                    TS2G.InstantMessaging objIM = objTS2G.InstantMessaging;
                    objIM.OpenChatWindow(address, name);
                    TfUtils.SafeReleaseComObject(objIM);
                }
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception in OpenChatWindow: " + ex.Message);
            }
            finally
            {
                if (objTS2G != null)
                {
                    TfUtils.SafeReleaseComObject(objTS2G);
                    objTS2G = null;
                }
            }
        }

        /// <summary>
        /// Only empties the dictionary. Callers that need the ribbon refreshed, such as
        /// OnUserUnregistered, call UpdateSpeedDials themselves.
        /// </summary>
        public void ClearSpeedDials()
        {
            m_SpeedDials.Clear();
        }

        /// <summary>
        /// Rebuilds m_SpeedDials from the TeamSIP2go speed-dial collection. It does not refresh the
        /// ribbon.
        /// </summary>
        public void LoadSpeedDials()
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("LoadSpeedDials");
            // Clearing first means that a failed connection leaves the dictionary empty, not
            // stale.
            m_SpeedDials.Clear();
            TS2G.Application objTS2G = null;
            try
            {
                if (ConnectTeamSIP(out objTS2G))
                {
                    // Counts up in step with i, so for a collection with Count 3 the keys are 1, 2
                    // and 3.
                    int index = 1;
                    TS2G.SpeedDials objSD = objTS2G.SpeedDials;
                    // The COM collection is indexed from 1 to Count inclusive. Count is read again
                    // on each pass.
                    for (int i = 1; i <= objSD.Count; i++)
                    {
                        TS2G.SpeedDial objSpeedDial = objSD[i];

                        TfSpeedDial itemSpeedDial = new TfSpeedDial();
                        itemSpeedDial.m_Label = objSpeedDial.Label;
                        itemSpeedDial.m_Number = objSpeedDial.Nummer;
                        itemSpeedDial.m_IMAddress = objSpeedDial.IMAddress;
                        // Every copy starts as not online until OnPhoneStateChange reports a state
                        // for its number.
                        itemSpeedDial.m_CurrentState = TS2G.PhoneStatus.tcPSNotOnline;
                        m_SpeedDials.Add(index++, itemSpeedDial);

                        // Each item from the collection is its own COM reference and is released
                        // as soon as its fields are copied.
                        TfUtils.SafeReleaseComObject(objSpeedDial);
                        objSpeedDial = null;
                    }
                    TfUtils.SafeReleaseComObject(objSD);
                    objSD = null;
                }
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception in LoadSpeedDials: " + ex.Message);
            }
            finally
            {
                if (objTS2G != null)
                {
                    TfUtils.SafeReleaseComObject(objTS2G);
                    objTS2G = null;
                }
            }
        }

        /// <summary>
        /// Reads the current presence from TeamSIP2go and pushes it to the ribbon if one is set.
        /// OnUserRegistered calls it after reloading the speed dials.
        /// </summary>
        private void GetCurrentIMStatus()
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("GetCurrentIMStatus");
            TS2G.Application objTS2G = null;
            try
            {
                if (ConnectTeamSIP(out objTS2G))
                {
                    TS2G.InstantMessaging objIM = objTS2G.InstantMessaging;
                    if (m_Ribbon != null)
                    {
                        m_Ribbon.SetCurrentPresenceStatus(objIM.State);
                    }
                    TfUtils.SafeReleaseComObject(objIM);
                    objIM = null;
                }
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception in OpenChatWindow: " + ex.Message);
            }
            finally
            {
                if (objTS2G != null)
                {
                    TfUtils.SafeReleaseComObject(objTS2G);
                    objTS2G = null;
                }
            }
        }

        /*** Events and Delegates  ***/

        public void OnIncomingCall(int line, string callerId, string callerNumber)
        {
            // Shows the caller's ID and number on the ribbon, if one is set.
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OnIncomingCall");
            if (m_Ribbon != null)
            {
                m_Ribbon.ShowInfo(callerId, callerNumber);
            }
        }

        /// <summary>
        /// Clears the caller information shown on the ribbon.
        /// </summary>
        public void OnClearedCall(int line, string callerid)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OnClearedCall");
            if (m_Ribbon != null)
            {
                m_Ribbon.ClearInfo();
            }
        }

        /// <summary>
        /// Forwards the new state of a line, with its caller ID, to the ribbon.
        /// </summary>
        public void OnLineStateChange(int line, string callID, string callerId, TS2G.LineStatus status)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OnLineStateChange");
            if (m_Ribbon != null)
            {
                m_Ribbon.SetCurrentLineStatus(line, callerId, status);
            }
        }

        /// <summary>
        /// Runs when a user registers with TeamSIP2go.
        /// </summary>
        public void OnUserRegistered(string username)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OnUserRegistered");
            // The order matters: the speed dials are reloaded before UpdateSpeedDials below, so
            // the ribbon shows the new list, not the old one.
            LoadSpeedDials();
            GetCurrentIMStatus();
            if (m_Ribbon != null)
            {
                m_Ribbon.SetStatusText(Resources.IDS_BEREIT);
                m_Ribbon.UpdateSpeedDials();
            }
        }

        /// <summary>
        /// Reloads the speed-dial dictionary after an edit. The ribbon is not told from here.
        /// </summary>
        public void OnSpeedDialEdited()
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OnSpeedDialEdited");
            LoadSpeedDials();
        }

        /// <summary>
        /// Passes a presence change straight to the ribbon.
        /// </summary>
        public void OnIMStateChange(TS2G.IMStatus status)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            if (m_Ribbon != null)
            {
                m_Ribbon.SetCurrentPresenceStatus(status);
            }
        }

        /// <summary>
        /// Applies a phone-state event to the stored speed dials.
        /// </summary>
        public void OnPhoneStateChange(string number, TS2G.PhoneStatus status)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            // Compares numbers by exact string equality. Every speed dial with that number is
            // updated, and a number with no speed dial changes nothing.
            foreach (TfSpeedDial sd in m_SpeedDials.Values)
            {
                if (sd.m_Number == number)
                {
                   sd.m_CurrentState = status;
                }
            }
            // The ribbon is refreshed even when no speed dial matched.
            if (m_Ribbon != null)
            {
                m_Ribbon.UpdateSpeedDials();
            }
        }

        /// <summary>
        /// Marks presence unavailable and the status as not ready, then empties the speed dials.
        /// </summary>
        public void OnUserUnregistered(string username)
        {
            Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OnUserUnregistered");
            if (m_Ribbon != null)
            {
                m_Ribbon.SetCurrentPresenceStatus(TS2G.IMStatus.tcUnavailable);
                m_Ribbon.SetStatusText(Resources.IDS_NICHT_BEREIT);
            }
            // The dictionary is emptied before UpdateSpeedDials, so the ribbon then shows no speed
            // dials.
            ClearSpeedDials();
            if (m_Ribbon != null)
            {
                m_Ribbon.UpdateSpeedDials();
            }
        }
    }
}
