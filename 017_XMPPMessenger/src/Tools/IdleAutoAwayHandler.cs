using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using log4net;
using TeamSIPHelper;
using XMPPMessenger.Model;

namespace XMPPMessenger.Tools
{
    /// <summary>
    /// Idle auto-away: after the configured minutes without keyboard or mouse input the own
    /// presence goes away (with the configured text), at the next input it is available again,
    /// as WTSSessionHandler does it for the screen lock. Only an available presence is changed.
    /// </summary>
    public class IdleAutoAwayHandler
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        private readonly ApplicationBase applicationBase;
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(15) };
        private bool away;

        public IdleAutoAwayHandler(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
            timer.Tick += async (s, e) => await CheckAsync(IdleTime());
            timer.Start();
        }

        private static TimeSpan IdleTime()
        {
            var info = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)) };
            GetLastInputInfo(ref info);
            return TimeSpan.FromMilliseconds(unchecked((uint)Environment.TickCount - info.dwTime));
        }

        private async Task CheckAsync(TimeSpan idle)
        {
            if (applicationBase.Settings.GetBoolValue(typeof(SettingIdleAutoAway)) != true)
                return;

            var limit = TimeSpan.FromMinutes(applicationBase.Settings.GetIntValue(typeof(SettingIdleAutoAwayTime)) ?? SettingsDefines.IDLE_AUTO_AWAY_TIME);
            if (!away && idle >= limit && applicationBase.PresenceHandler.CurrentPEPStatus == PresenceDefines.PEP_STATE_AVAILABLE)
            {
                log.Debug("Idle, set presence away");
                away = true;
                await applicationBase.PresenceHandler.SetPEPStatusAsync(CommonDefines.Availabilities.XA, applicationBase.Settings.GetStringValue(typeof(SettingIdleAutoAwayMessage)), PresenceHelper.StateSource.Idle);
            }
            else if (away && idle < limit)
            {
                log.Debug("Input again, set presence available");
                away = false;
                await applicationBase.PresenceHandler.SetPEPStatusAsync(CommonDefines.Availabilities.AVAILABLE, string.Empty, PresenceHelper.StateSource.Idle);
            }
        }
    }
}
