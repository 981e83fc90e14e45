/*
 * Adds telephony controls to the Outlook 2007 explorer and forwards their clicks to a
 * TfAutomationClient. The constructor stores the automation client and the shared TfCommon object,
 * then builds the command bar. When the mail selection changes, SetMailItemSelected records the
 * state on TfCommon, refills or clears the email contact tables, and then calls
 * UpdateEmailKontaktPopup. The button handlers answer, hang up or dial, or open the options and
 * about dialogs. RemoveCommandbar finds the popup by its tag and deletes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

namespace FenviVex
{
	// -----------------------------------------------------------------
	// Class which implements the Outlook 2007 specifics.
	// -----------------------------------------------------------------

	partial class TfOL2007
	{
		#region Public methods

		// -----------------------------------------------------------------
		// Constructor.
		// -----------------------------------------------------------------

		public TfOL2007(TfAutomationClient manager, TfCommon common)
		{
			// Both references are stored before AddCommandBar runs, so they are already set for
			// anything it calls.
			AutomationManager = manager;
			Common = common;

			this.AddCommandBar();
		}

		// -----------------------------------------------------------------
		// SetMailItemSelected(sel)
		// -----------------------------------------------------------------

		public void SetMailItemSelected(bool sel)
		{
			// The flag lives on the shared TfCommon object, so other holders of that object see
			// the same selection state.
			this.Common.m_MailItemSelected = sel;

			if (sel)
			{
				// Outlook's Selection collection is 1-based, so index 1 is the first selected
				// item; the as-cast yields null when that item is not a MailItem, and that null is
				// passed on unchanged.
				Outlook.MailItem mail = Globals.TfAddIn.Application.ActiveExplorer().Selection[1] as Outlook.MailItem;

				this.FillContactNumbersForMailContact(mail);

				// The COM reference is released once the numbers have been read, so the item is
				// not held after this call.
				TfUtils.SafeReleaseComObject(mail);
				mail = null;
			}
			else
			{
				// With no mail selected, both tables are emptied so the popup update below sees no
				// contacts.
				this.m_EmailContactIndex.Clear();
				this.m_EmailContactNumbers.Clear();
			}

			// Runs in both branches, after the tables have been refilled or cleared.
			this.UpdateEmailKontaktPopup();
		}

		// -----------------------------------------------------------------
		
		#endregion

		#region Private methods

		// -----------------------------------------------------------------
		// FillContactNumbersForMailContact(mail)
		// -----------------------------------------------------------------

		private void FillContactNumbersForMailContact(Outlook.MailItem mail)
		{
			// Both fields are passed by ref, so TfCommon may fill the existing collections or
			// replace them, and the fields then hold whatever it leaves.
			Common.FillContactNumbersForMailContact(mail, ref this.m_EmailContactIndex, ref this.m_EmailContactNumbers);
		}

		// -----------------------------------------------------------------
		// OnContextMenuClick(CommandBarButton Ctrl, bool CancelDefault)
		// -----------------------------------------------------------------

		void OnContextMenuClick(Office.CommandBarButton Ctrl, ref bool CancelDefault)
		{
			// The clicked button's Tag is passed as the number to dial.
			AutomationManager.DialNumber(Ctrl.Tag);
		}

		// -----------------------------------------------------------------
		// RemoveCommandbar()
		// -----------------------------------------------------------------

		private void RemoveCommandbar()
		{
			Office.CommandBarPopup popup;

			try
			{
				// FindControl looks for a popup control carrying TF_COMMANDBAR_TAG; passing false
				// for Visible lets it match hidden controls as well.
				popup = (Office.CommandBarPopup)Globals.TfAddIn.Application.ActiveExplorer().CommandBars.FindControl(Office.MsoControlType.msoControlPopup,
					Type.Missing, TfOL2007.TF_COMMANDBAR_TAG, false);

				if (popup != null)
				{
					// Passing true to Delete removes the control for the current session only.
					popup.Delete(true);
				}
			}
			catch(Exception ex)
			{
				// Any failure, including a failed cast when the found control is not a popup, is
				// shown to the user and not rethrown.
				MessageBox.Show(ex.Message);
			}
		}

		// -----------------------------------------------------------------
		// buttonAccept_Click(CommandBarButton ctrl, bool cancel)
		// -----------------------------------------------------------------

		private void buttonAccept_Click(Office.CommandBarButton ctrl, ref bool cancel)
		{
			AutomationManager.AnswerCall(1);
		}

		// -----------------------------------------------------------------
		// buttonHangup_Click(CommandBarButton ctrl, bool cancel)
		// -----------------------------------------------------------------
		private void buttonHangup_Click(Office.CommandBarButton ctrl, ref bool cancel)
		{
			AutomationManager.Hangup(1);
		}

		// -----------------------------------------------------------------
		// buttonNumberDial_Click(CommandBarButton ctrl, bool cancel)
		// -----------------------------------------------------------------

		private void buttonNumberDial_Click(Office.CommandBarButton ctrl, ref bool cancel)
		{
			// As in OnContextMenuClick, the button's Tag holds the number to dial.
			AutomationManager.DialNumber(ctrl.Tag);
		}

		// -----------------------------------------------------------------
		// buttonOptions_Click(CommandBarButton ctrl, bool cancel)
		// -----------------------------------------------------------------

		private void buttonOptions_Click(Office.CommandBarButton ctrl, ref bool cancel)
		{
			TfOptionsDlg dialog = new TfOptionsDlg();
			// Speed dial settings are hidden before the dialog opens modally.
			dialog.HideSpeedDialSettings();
			dialog.ShowDialog();
		}

		// -----------------------------------------------------------------
		// buttonInfo_Click(CommandBarButton ctrl, bool cancel)
		// -----------------------------------------------------------------

		private void buttonInfo_Click(Office.CommandBarButton ctrl, ref bool cancel)
		{
			TfAboutDlg dialog = new TfAboutDlg();
			dialog.ShowDialog();
		}
		// -----------------------------------------------------------------
		
		#endregion

		#region Private attributes

		private TfAutomationClient AutomationManager;

		private TfCommon Common;

		/// <summary>
		/// RemoveCommandbar uses this tag to find the popup again.
		/// </summary>
		private static readonly string TF_COMMANDBAR_TAG = "TfCommandBar";
		private static readonly string DIAL_EMAIL_POPUP_TAG = "EmailPopupTag";

		private Office.CommandBar fenvivexCommandBar;

		/// <summary>
		/// The index list and the number table are filled together by TfCommon and cleared together
		/// when no mail item is selected.
		/// </summary>
		private List<string> m_EmailContactIndex = new List<string>();
		private Dictionary<string, Dictionary<string, string>> m_EmailContactNumbers = new Dictionary<string, Dictionary<string, string>>();

		// -----------------------------------------------------------------

		#endregion
	}
}
