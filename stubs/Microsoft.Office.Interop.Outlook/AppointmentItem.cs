// Stands in for Outlook's appointment item (Microsoft.Office.Interop.Outlook): the properties the
// calendar presence reads, as the host sets them.
using System;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlBusyStatus
    {
        olFree = 0,
        olBusy = 2,
    }

    public enum OlSensitivity
    {
        olNormal = 0,
        olPrivate = 2,
    }

    public class AppointmentItem
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Subject { get; set; }
        public string Location { get; set; }
        public OlSensitivity Sensitivity { get; set; }
        public OlBusyStatus BusyStatus { get; set; } = OlBusyStatus.olBusy;
    }
}
