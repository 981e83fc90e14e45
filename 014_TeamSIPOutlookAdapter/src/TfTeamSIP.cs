/*
 * Exposes calendar presence to COM clients through ITfTeamSIP. Each instance creates its own
 * TfAdapter and forwards the settings, activation and reset calls to it, though the Outlook
 * connection is static and shared.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace TeamSIPOutlookAdapter
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("F89AD108-527B-46EF-82B7-8B2461DECFED")]
    public class TfTeamSIP : ITfTeamSIP
    {
        private TfAdapter Adapter;

        public TfTeamSIP()
		{
			Adapter = new TfAdapter();
		}

        public void OpenCalendarPresenceSettings()
        {
            Adapter.OpenSettings();
        }

        public void ActivateCalendarPresence(bool activate)
        {
            Adapter.ActivateCalendarPresence(activate);
        }

        public void Reset()
        {
            Adapter.Reset();
        }
    }
}
