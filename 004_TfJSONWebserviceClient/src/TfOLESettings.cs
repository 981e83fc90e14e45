/*
 * Groups five arrays into one COM-visible value; because arrays are reference types, copying this
 * struct copies only the array references, not the elements.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("F109D1C9-CF70-4D1B-9629-B8BA113BC255")]
    public struct TfOLESettings
    {
        public TfOLESetting[] Settings;
        public TfOLEHotkey[] Hotkeys;
        public TfOLEAwaymessage[] Awaymessages;
        public TfOLEConnector[] Connectors;
        public TfOLEKurzwahl[] Kurzwahlen;
    }

}
