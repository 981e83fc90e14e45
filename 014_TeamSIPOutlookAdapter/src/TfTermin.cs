/*
 * Holds a plain copy of one Outlook appointment, so CheckTermine can evaluate it without touching
 * Outlook COM items.
 */
using System;
using Microsoft.Office.Interop.Outlook;

namespace TeamSIPOutlookAdapter
{
    class TfTermin
    {
        public DateTime Start { get; set; }        
        public DateTime End { get; set; }
        public string Subject { get; set; }
        public string Location { get; set; }
        public bool Private { get; set; }
        public bool FullDay { get; set; }
        public OlBusyStatus Status { get; set; }
    }
}
