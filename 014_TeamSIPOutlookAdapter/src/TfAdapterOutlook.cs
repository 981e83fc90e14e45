using Microsoft.Office.Interop.Outlook;

namespace TeamSIPOutlookAdapter {
    public partial class TfAdapter
    {
        /// <summary>
        /// Listens to the default calendar's items and to Outlook's quit; called on every
        /// activation, so listeners already in place are kept.
        /// </summary>
        private void EstablishEventListeners()
        {
            if (oAppointmentItems != null)
            {
                return;
            }
            ((ApplicationEvents_11_Event)oApplication).Quit += new ApplicationEvents_11_QuitEventHandler(Application_Quit);

            oAppointmentsFolder = (Folder)oApplication.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
            // The Items object is kept in a field: the events stop once it is released.
            oAppointmentItems = oAppointmentsFolder.Items;
            oAppointmentItems.ItemAdd += new ItemsEvents_ItemAddEventHandler(CalendarItems_ItemAdd);
            oAppointmentItems.ItemChange += new ItemsEvents_ItemChangeEventHandler(CalendarItems_ItemChange);
            oAppointmentItems.ItemRemove += new ItemsEvents_ItemRemoveEventHandler(CalendarItems_ItemRemove);
        }

        /// <summary>
        /// Unhooks what EstablishEventListeners hooked and drops the shared connection, so the next
        /// activation attaches to Outlook again.
        /// </summary>
        private void CleanOutlookConnection()
        {
            if (oAppointmentItems != null)
            {
                oAppointmentItems.ItemAdd -= new ItemsEvents_ItemAddEventHandler(CalendarItems_ItemAdd);
                oAppointmentItems.ItemChange -= new ItemsEvents_ItemChangeEventHandler(CalendarItems_ItemChange);
                oAppointmentItems.ItemRemove -= new ItemsEvents_ItemRemoveEventHandler(CalendarItems_ItemRemove);
                this.SafeReleaseComObject(oAppointmentItems);
                oAppointmentItems = null;
            }
            if (oAppointmentsFolder != null)
            {
                this.SafeReleaseComObject(oAppointmentsFolder);
                oAppointmentsFolder = null;
            }
            if (oApplication != null)
            {
                ((ApplicationEvents_11_Event)oApplication).Quit -= new ApplicationEvents_11_QuitEventHandler(Application_Quit);
                this.SafeReleaseComObject(oApplication);
                oApplication = null;
            }
        }
    }
}
