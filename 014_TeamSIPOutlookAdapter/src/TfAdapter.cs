/*
 * Mirrors the user's Outlook calendar into TeamSIP presence over COM. ActivateCalendarPresence
 * attaches to a running Outlook and calls LoadTermine, which copies appointments ending within the
 * next 50 days from the chosen calendars into a timed list and a full-day list. It then starts
 * timers: a one-shot check after 10 s, and a 5 s tick that runs CheckTermine only when the clock
 * minute changes. CheckTermine picks the first appointment in progress, builds a message from
 * registry settings and sends it through SetPresence. SetPresence skips repeats of the last state
 * and opens a fresh TeamSIP connection for each send. A 20 s poll re-runs activation once Outlook
 * becomes reachable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using TeamSIP2go;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Timer = System.Timers.Timer;
using Exception = System.Exception;

namespace TeamSIPOutlookAdapter {
    public partial class TfAdapter
    {
        /// <summary>
        /// Static, so every TfAdapter shares one Outlook connection; ConnectOutlook does nothing
        /// once this is set.
        /// </summary>
        private static Microsoft.Office.Interop.Outlook.Application oApplication = null;
        private Folder oAppointmentsFolder = null;
        private Items oAppointmentItems = null;

        /// <summary>
        /// Timed appointments; termineFullDay holds those whose start and end both fall exactly on
        /// midnight. LoadTermine rebuilds both lists and CheckTermine reads them, always under
        /// syncTerminliste.
        /// </summary>
        private List<TfTermin> termine = new List<TfTermin>();
        private List<TfTermin> termineFullDay = new List<TfTermin>();
        /// <summary>
        /// System.Timers callbacks run on thread-pool threads, so a reload and a check can overlap
        /// without this lock.
        /// </summary>
        private object syncTerminliste = new object();
        private Timer initialCheckTermine = null;
        private Timer frequentlyCheckTermine = null;
        private Timer frequentlyCheckOutlookRunning = null;
        
        /// <summary>
        /// Seeded with the current minute, so 5 s ticks within the starting minute do nothing; the
        /// one-shot initial timer covers the first check.
        /// </summary>
        private int oldMinuteValue = DateTime.Now.Minute;

        private string imText = "";
        private string privateText = "";
        /// <summary>
        /// Replaced on every LoadSettings call; a missing registry value makes it null, which
        /// CheckTermine's switch treats as away.
        /// </summary>
        private string imStatus = "away";

        public bool isActive;
        private bool showDetails;
        private bool showDateTime;
        private bool showEndTime;
        private bool showPrivate;
        private bool showFree;
        /// <summary>
        /// Set true only after a successful Outlook attach and false on Application_Quit; the 20 s
        /// poll acts only while it is false.
        /// </summary>
        private bool isOutlookRunning;
        

        // Last set presence status
        private TeamSIP2go.IMStatus lastPresenceState = TeamSIP2go.IMStatus.tcUnavailable;
        /// <summary>
        /// Cache of the last values sent to TeamSIP; SetPresence compares against all three to
        /// avoid resending.
        /// </summary>
        private string lastPresenceMessage = string.Empty;
        /// <summary>
        /// -1 differs from the 0 default and from any end time CheckTermine sends, so the first
        /// send after Reset always goes through.
        /// </summary>
        private Int64 lastPresenceValidUntil = -1;

        /// <summary>
        /// The poll timer is started and stopped both from callers and from its own Elapsed handler
        /// on a pool thread.
        /// </summary>
        private object syncTimerOutlookRunning = new object();

        public TfAdapter()
        {
            // CreateSubKey opens the admin key or creates it if absent. Logging turns on only for
            // the value "true", in any letter case. m_bEnableLog is static, so the most recently
            // constructed adapter decides for all of them.
            RegistryKey oUserRegKey = Registry.CurrentUser.CreateSubKey(TfDefines.HIDDEN_ADMIN_REGISTRY_PATH);
            string strLogSetting = (string)oUserRegKey.GetValue(TfDefines.HIDDEN_ADMIN_ENABLE_LOG);
            if (strLogSetting != null && strLogSetting.ToLower() == "true")
            {
                TfUtil.m_bEnableLog = true;
            }
            else
            {
                TfUtil.m_bEnableLog = false;
            }
        }
        
        public void Reset()
        {
            // Clearing the cache makes the next SetPresence call reach TeamSIP even if it repeats
            // the last state and text.
            this.lastPresenceState = TeamSIP2go.IMStatus.tcUnavailable;
            this.lastPresenceMessage = string.Empty;
            this.lastPresenceValidUntil = -1;
        }

        public void ActivateCalendarPresence(bool activate)
        {
            // Started on every call, even when activation fails below, so the 20 s poll can retry
            // activation once Outlook starts.
            StartCheckOutlookRunning();
            
            // Set class attribute
            this.isActive = activate;

            if (isActive)
            {
                // Activate
                ConnectOutlook();
                // Outlook not reachable: no lists or timers are set up, and the poll started above
                // retries later.
                if (oApplication == null)
                {
                    return;
                }

                // Establish present listeners
                EstablishEventListeners();

                // Load current items
                LoadTermine();

                // Start timer to check for current dates
                if (initialCheckTermine == null)
                {
                    initialCheckTermine = new Timer();
                    // One-shot: its handler disables and discards the timer on the first tick.
                    initialCheckTermine.Interval = 10000;
                    initialCheckTermine.Elapsed += new ElapsedEventHandler(CheckTermineInitial_TimerEventHandler);
                    initialCheckTermine.Enabled = true;
                }
                if (frequentlyCheckTermine == null)
                {
                    frequentlyCheckTermine = new Timer();
                    // Each 5 s tick checks only whether the minute changed, so presence follows
                    // appointment boundaries within about 5 s of each minute.
                    frequentlyCheckTermine.Interval = 5000;
                    frequentlyCheckTermine.Elapsed += new ElapsedEventHandler(CheckTermineFrequently_TimerEventHandler);
                    frequentlyCheckTermine.Enabled = true;
                }
            }
            else
            {
                // Deactivate
                if (frequentlyCheckTermine != null)
                {
                    // Only the 5 s timer stops here; the presence last sent is left as it is.
                    frequentlyCheckTermine.Enabled = false;
                    frequentlyCheckTermine = null;
                }
            }
        }

        private void StartCheckOutlookRunning()
        {
            // The null test keeps repeated starts from stacking several polls.
            lock (syncTimerOutlookRunning)
			{
                if (frequentlyCheckOutlookRunning == null)
                {
                    frequentlyCheckOutlookRunning = new Timer();
                    frequentlyCheckOutlookRunning.Interval = 20000;
                    frequentlyCheckOutlookRunning.Elapsed += new ElapsedEventHandler(CheckOutlookRunningFrequently_TimerEventHandler);
                    frequentlyCheckOutlookRunning.Enabled = true;
                }
            }
        }

        private void StopCheckOutlookRunning()
        {
            lock (syncTimerOutlookRunning)
            {
                if (frequentlyCheckOutlookRunning != null)
                {
                    frequentlyCheckOutlookRunning.Enabled = false;
                    frequentlyCheckOutlookRunning = null;
                }
            }
        }

        private void ConnectOutlook()
        {
            if (oApplication != null)
            {
                return;
            }
            
            // Connect to outlook   
            try
            {
                // GetActiveObject only attaches to an already running Outlook and throws if none
                // is registered. The empty catch leaves oApplication null, which callers test.
                oApplication = Marshal.GetActiveObject("Outlook.Application") as Microsoft.Office.Interop.Outlook.Application;
                if(oApplication != null)
                {
                    isOutlookRunning = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void LoadTermine()
        {
            // The whole rebuild runs under the lock, so CheckTermine never sees half-filled lists.
            TfUtil.Log("Begin LoadTermine");
            // Load appointments

            lock (syncTerminliste)
            {
                if (oApplication != null)
                {
                    termine.Clear();
                    termineFullDay.Clear();

                    // GetCalendars(false) returns the calendars chosen in the registry, or the
                    // default calendar when none are chosen. Each folder is filtered and loaded on
                    // its own.
                    foreach (var item in TfUtil.GetCalendars(false))
                    {
                        // The window is kept by end time: anything still running now or ending
                        // within 50 days. The "g" pattern is the current culture's short date and
                        // time, which is what Restrict's date comparison parses.
                        DateTime fromDate = DateTime.Now, toDate = fromDate.AddDays(50);
                        var Filter = new StringBuilder("[End] >= '")
                             .Append(fromDate.ToString("g"))
                             .Append("' AND [End] <= '")
                             .Append(toDate.ToString("g"))
                             .Append("'");

                        LoadTermineByFilter(Filter.ToString(), (Folder)item.Key);
                    }             
                }
            }
            TfUtil.Log("End LoadTermine");
        }

        private void LoadTermineByFilter(string filter, Folder folder)
        {
            TfUtil.Log("Begin LoadTermineByFilter");
                    
            Items folderItems = folder.Items;
            // IncludeRecurrences expands recurring series into single occurrences, and Outlook
            // applies it only when the collection is sorted by [Start], hence the Sort before
            // Restrict.
            folderItems.IncludeRecurrences = true;
            folderItems.Sort("[Start]",System.Type.Missing);

            Items calendarItems = null;           

            calendarItems = folderItems.Restrict(filter);
            // Restrict returned a separate collection, so the unfiltered one can be released now.
            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(folderItems);

            foreach (object item in calendarItems)
            {
				// Any other item type stored in a calendar folder is skipped.
				if (item is AppointmentItem)
                {
                    AppointmentItem appointment = (AppointmentItem)item;

                    // Create termin
                    TfTermin termin = new TfTermin();
                    termin.Start = appointment.Start;
                    termin.End = appointment.End;
                    termin.Subject = appointment.Subject;
                    termin.Location = appointment.Location;
                    termin.Private = (appointment.Sensitivity == OlSensitivity.olPrivate);
                    termin.Status = appointment.BusyStatus;
                    
                    // Termin over day?
                    if (termin.Start.Hour == 0 && termin.Start.Minute == 0 && termin.Start.Second == 0
                        && termin.End.Hour == 0 && termin.End.Minute == 0 && termin.End.Second == 0)
                    {
                        // Both ends exactly at midnight, e.g. 00:00 to 00:00 the next day. A
                        // 00:00–01:00 slot stays timed because its end is 01:00.
                        termin.FullDay = true;
                    }
                    else
                    {
                        termin.FullDay = false;
                    }
                 
                    // Add outlook object to array
                    if (termin.FullDay)
                    {
                        // CheckTermine scans timed entries before these, so a meeting in progress
                        // wins over an all-day entry covering the same time.
                        termineFullDay.Add(termin);
                    }
                    else
                    { 
                        termine.Add(termin);
                    }
                }
            }
            Marshal.FinalReleaseComObject(calendarItems);

            calendarItems = null;

            TfUtil.Log("End LoadTermineByFilter");
        }
        
        private void CheckTermineInitial_TimerEventHandler(object sender, System.EventArgs e)
        {
            // Disabled and dropped before checking, so the initial check runs once per timer.
            initialCheckTermine.Enabled = false;
            initialCheckTermine = null;
            
            CheckTermine();
        }
        
        private void CheckTermineFrequently_TimerEventHandler(object sender, System.EventArgs e)
        {
            // Example: ticks at 10:00:58 and 10:01:03; the second sees minute 1 against the stored
            // 0 and runs CheckTermine once.
            int minuteValue = DateTime.Now.Minute;

            if (minuteValue != oldMinuteValue)
            {
                oldMinuteValue = minuteValue;
                CheckTermine();
            }
        }

        private void CheckOutlookRunningFrequently_TimerEventHandler(object sender, EventArgs e)
        {
			try
            {
                // Once attached, the poll does nothing until Application_Quit clears the flag. If
                // no Outlook is registered, GetActiveObject throws, the catch skips the two calls
                // below, and polling goes on.
                if(isOutlookRunning == false)
                {
                    Microsoft.Office.Interop.Outlook.Application oOutlookApp = Marshal.GetActiveObject("Outlook.Application") as Microsoft.Office.Interop.Outlook.Application;
                    if (oOutlookApp != null)
                    {
                        // The probe reference is dropped at once; ActivateCalendarPresence
                        // attaches again on its own.
                        this.SafeReleaseComObject(oOutlookApp);
                    }
                    this.ActivateCalendarPresence(this.isActive);
                    // Only reached after Outlook answered, so the poll ends.
                    this.StopCheckOutlookRunning();
                }
            }
            catch (Exception)
            {
            }
        }

        private void LoadSettings()
        {
            // Read on every check, so changes from the settings dialog apply at the next minute
            // change without a restart.
            RegistryKey oUserRegKey = Registry.CurrentUser.CreateSubKey(TfDefines.TS2G_APP_REGISTRY_PATH);

            imText = (string)oUserRegKey.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_IMTEXT);
            // Each flag is true only for an exact lowercase "true"; a missing value gives false.
            showDetails = ((string)oUserRegKey.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_DETAILS) == "true" ? true : false);
            showDateTime = ((string)oUserRegKey.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_DATETIME) == "true" ? true : false);
            showEndTime = ((string)oUserRegKey.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_ENDTIME) == "true" ? true : false);
            imStatus = (string)oUserRegKey.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_IMSTATUS); 
            showPrivate = ((string)oUserRegKey.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_PRIVATE) == "true" ? true : false);
            showFree = ((string)oUserRegKey.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_FREE) == "true" ? true : false);
            privateText = (string)oUserRegKey.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_IMTEXT_PRIVATE);
        }

        private string FormatDateTime(DateTime time)
        {
            // Example: an end later today prints "14:30"; an end on another day prints the
            // dd.MM.yyyy date followed by 14:30.
            if (time.Date == DateTime.Today)
            {
                return time.ToString("HH:mm");
            }
            else
            {
                return time.ToString("dd.MM.yyyy HH:mm");
            }
        }

        /// <summary>
        /// Uses the first appointment in progress, timed before full-day. Hidden private or free
        /// entries send available and move on, so a later entry can still override them. When no
        /// appointment is found, away or DND is reset to available.
        /// </summary>
        private void CheckTermine()
        {
            // Load settings
            LoadSettings();

            lock (syncTerminliste)
            {
                DateTime time = DateTime.Now;
                bool activeTermineFound = false;
                
                List<TfTermin> allTermine = new List<TfTermin>();
                // Timed entries go first, so they take precedence over full-day ones.
                allTermine.AddRange(termine);
                allTermine.AddRange(termineFullDay);

                foreach (TfTermin termin in allTermine)
                {
                    try
                    {
                        StringBuilder s = new StringBuilder();

                        // The end is exclusive: at an appointment's exact end time it no longer
                        // counts.
                        if (termin.Start <= time && termin.End > time)
                        {
                            // Check for private appointment
                            if (termin.Private)
                            {
                                if (!showPrivate)
                                {
                                    // The private entry is hidden: send available without details
                                    // and try the next appointment.
                                    SetPresence(TeamSIP2go.IMStatus.tcAvailable, "##OUTLOOK_TERMIN##");
                                    continue;
                                }
                                else
                                {
                                    if (privateText != string.Empty)
                                    {
                                        s.Append(privateText);
                                    }
                                }
                            }
                            else
                            {
                                if (imText != string.Empty)
                                {
                                    s.Append(imText);
                                }

                                if (showEndTime)
                                {
                                    // Appended to the same line as imText, e.g. imText "Busy
                                    // until" gives "Busy until 14:30".
                                    s.AppendLine(" " + FormatDateTime(termin.End));
                                }

                                if (showDetails)
                                {
                                    // The location is added in parentheses only when it is set.
                                    s.AppendLine(termin.Subject + (!string.IsNullOrEmpty(termin.Location) ? " (" + termin.Location + ")" : ""));
                                }
                                
                                

                                if (showDateTime)
                                {
                                    s.AppendLine("Von " + FormatDateTime(termin.Start) + " bis " + FormatDateTime(termin.End));
                                }
                            }
                                                      
                            // Check for free busytype
                            if (termin.Status == Microsoft.Office.Interop.Outlook.OlBusyStatus.olFree && !showFree)
                            {
                                SetPresence(TeamSIP2go.IMStatus.tcAvailable, "##OUTLOOK_TERMIN##");
                                continue;
                            }

                            // Only "dnd" gives Do Not Disturb; "away", any other value or null
                            // stays away.
                            TeamSIP2go.IMStatus imstate = TeamSIP2go.IMStatus.tcAway;
                            switch (imStatus)
                            {
                                case "away":
                                    imstate = TeamSIP2go.IMStatus.tcAway;
                                    break;
                                case "dnd":
                                    imstate = TeamSIP2go.IMStatus.tcDoNotDisturb;
                                    break;
                            }

                            // TeamSIP gets the end as milliseconds since the Unix epoch in UTC.
                            // For example, an end one hour after the epoch gives 3,600,000.
                            TimeSpan t = (termin.End.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0));

                            long validToMillis = (long)t.TotalMilliseconds;

                            // Every message this method sends starts with the same marker prefix,
                            // including the available resets.
                            SetPresence(imstate, "##OUTLOOK_TERMIN##" + s.ToString(), validToMillis);
                            activeTermineFound = true;
                            
                            // The first appointment in progress decides; later ones are not looked
                            // at.
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                allTermine.Clear();
                allTermine = null;

                // If no dates found and status is away or dnd -> reset status
                if (!activeTermineFound)
                {
                    // Each call opens its own TeamSIP connection. Other states than away and DND
                    // are left untouched.
                    if (GetCurrentPresenceStatus() == TeamSIP2go.IMStatus.tcAway ||
                        GetCurrentPresenceStatus() == TeamSIP2go.IMStatus.tcDoNotDisturb)
                    {
                        SetPresence(TeamSIP2go.IMStatus.tcAvailable, "##OUTLOOK_TERMIN##");
                    }
                }
            }
        }
        
        private void CalendarItems_ItemChange(object Item)
        {
			if (Item is AppointmentItem)
            {
                // Any added or changed appointment triggers a full reload and a new check, not an
                // incremental update.
                LoadTermine();
                CheckTermine();
            }
        }

        private void CalendarItems_ItemAdd(object Item)
        {
			if (Item is AppointmentItem)
            {
                LoadTermine();
                CheckTermine();
            }
        }

        private void CalendarItems_ItemRemove()
        {
            // No item is passed on removal, so the reload always happens.
            LoadTermine();
            CheckTermine();
        }

        private void Application_Quit()
        {
            CleanOutlookConnection();
            isOutlookRunning = false;
            // Polling resumes so that presence reactivates when Outlook starts again.
            this.StartCheckOutlookRunning();
        }

        public void OpenSettings()
        {
            TfOptionsDlg oOptionsDialog = new TfOptionsDlg();
            // Modal: blocks the calling thread until the dialog closes.
            oOptionsDialog.ShowDialog();
        }
       
        private bool ConnectTeamSIP(out TeamSIP2go.Application objTS2G)
        {
            objTS2G = null;

            // Connect to TeamSIP
            try
            {
                // Attaches only to a running TeamSIP instance. The caller must still pass objTS2G
                // to SafeReleaseComObject, even when this returns false.
                objTS2G = (TeamSIP2go.Application)Marshal.GetActiveObject("TeamSIP2go.Application");
                if (objTS2G != null)
                {
                    TfUtil.Log("Successfully connected TeamSIP");
                    return true;
                }
            }
            catch (Exception)
            {
                TfUtil.Log("Failed connecting TeamSIP");
                return false;
            }

            TfUtil.Log("Failed connecting TeamSIP");

            return false;
        }
        
        
        /// <summary>
        /// The cache is updated before connecting. If TeamSIP is unreachable, that value counts as
        /// sent and is not resent until the state, text or valid-until changes, or Reset runs.
        /// </summary>
        public void SetPresence(TeamSIP2go.IMStatus state, string text, Int64 validUntil = 0)
        {
            if (state != this.lastPresenceState || text != this.lastPresenceMessage || validUntil != this.lastPresenceValidUntil)
            {
                this.lastPresenceState = state;
                this.lastPresenceMessage = text;
                this.lastPresenceValidUntil = validUntil;

                TeamSIP2go.Application objTS2G;
                if (this.ConnectTeamSIP(out objTS2G))
                {
                    TeamSIP2go.InstantMessaging objIM = objTS2G.InstantMessaging;
                    objIM.SetState(state, text, validUntil);
                    this.SafeReleaseComObject(objIM);
                    objIM = null;
                }
                this.SafeReleaseComObject(objTS2G);
                objTS2G = null;
            }
        }
       
        private TeamSIP2go.IMStatus GetCurrentPresenceStatus()
        {
            // Stays available when TeamSIP can't be reached, so CheckTermine's reset branch is
            // skipped.
            TeamSIP2go.IMStatus status = TeamSIP2go.IMStatus.tcAvailable;

            TeamSIP2go.Application objTS2G;
            if (this.ConnectTeamSIP(out objTS2G))
            {
                TeamSIP2go.InstantMessaging objIM = objTS2G.InstantMessaging;
                status = objIM.State;
                this.SafeReleaseComObject(objIM);
                objIM = null;
            }
            this.SafeReleaseComObject(objTS2G);
            objTS2G = null;

            return status;
        }
        
        /// <summary>
        /// Swallows every exception, including the one for a null reference, so callers can release
        /// without checking.
        /// </summary>
        private void SafeReleaseComObject(object o)
        {
            try
            {
                Marshal.ReleaseComObject(o);
            }
            catch (Exception)
            {
            }
        }
    }
}
