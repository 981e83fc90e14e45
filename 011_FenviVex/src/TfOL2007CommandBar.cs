using System;
using System.Collections.Generic;
using System.Drawing;
using TeamSIP.Properties;

using Office = Microsoft.Office.Core;

namespace FenviVex
{
	// -----------------------------------------------------------------
	// The menu and toolbar of Outlook 2007, which has no ribbon in its main window.
	// -----------------------------------------------------------------

	partial class TfOL2007
	{
		// -----------------------------------------------------------------
		// AddCommandBar(): the menu "TeamSIP" (found again by its tag) with options and info, and
		// the toolbar with the dial popup for the selected mail, answer and hangup.
		// -----------------------------------------------------------------

		private void AddCommandBar()
		{
			// A menu left from an earlier session is removed first.
			this.RemoveCommandbar();
			Office.CommandBars commandBars = Globals.TfAddIn.Application.ActiveExplorer().CommandBars;

			Office.CommandBarPopup menu = (Office.CommandBarPopup)commandBars.ActiveMenuBar.Controls.Add(Office.MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
			menu.Caption = "TeamSIP";
			menu.Tag = TfOL2007.TF_COMMANDBAR_TAG;
			this.AddButton(menu.Controls, "Einstellungen...", Resources.Options, this.buttonOptions_Click);
			this.AddButton(menu.Controls, "Info...", Resources.Info, this.buttonInfo_Click);

			this.fenvivexCommandBar = commandBars.Add("TeamSIP", Office.MsoBarPosition.msoBarTop, false, true);
			Office.CommandBarPopup dialPopup = (Office.CommandBarPopup)this.fenvivexCommandBar.Controls.Add(Office.MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
			dialPopup.Caption = "Wählen";
			dialPopup.Tag = TfOL2007.DIAL_EMAIL_POPUP_TAG;
			this.AddButton(this.fenvivexCommandBar.Controls, "Annehmen", Resources.Answer, this.buttonAccept_Click);
			this.AddButton(this.fenvivexCommandBar.Controls, "Auflegen", Resources.Hangup, this.buttonHangup_Click);
			this.fenvivexCommandBar.Visible = true;

			this.UpdateEmailKontaktPopup();
		}

		// -----------------------------------------------------------------
		// UpdateEmailKontaktPopup(): one submenu per mail contact, one entry per number; the tag
		// of an entry holds the number to dial.
		// -----------------------------------------------------------------

		private void UpdateEmailKontaktPopup()
		{
			Office.CommandBarPopup popup = (Office.CommandBarPopup)Globals.TfAddIn.Application.ActiveExplorer().CommandBars.FindControl(Office.MsoControlType.msoControlPopup,
				Type.Missing, TfOL2007.DIAL_EMAIL_POPUP_TAG, false);
			if (popup == null)
			{
				return;
			}
			while (popup.Controls.Count > 0)
			{
				popup.Controls[1].Delete(true);
			}
			foreach (string name in this.m_EmailContactIndex)
			{
				Office.CommandBarPopup contactPopup = (Office.CommandBarPopup)popup.Controls.Add(Office.MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
				contactPopup.Caption = name;
				foreach (KeyValuePair<string, string> number in this.m_EmailContactNumbers[name])
				{
					this.AddButton(contactPopup.Controls, number.Value, null, this.OnContextMenuClick).Tag = number.Key;
				}
			}
			popup.Enabled = this.Common.m_MailItemSelected && this.m_EmailContactIndex.Count > 0;
		}

		// -----------------------------------------------------------------
		// AddButton(controls, caption, icon, click): a temporary button; the icon is optional.
		// -----------------------------------------------------------------

		private Office.CommandBarButton AddButton(Office.CommandBarControls controls, string caption, Icon icon, Office._CommandBarButtonEvents_ClickEventHandler click)
		{
			Office.CommandBarButton button = (Office.CommandBarButton)controls.Add(Office.MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
			button.Caption = caption;
			button.Style = Office.MsoButtonStyle.msoButtonIconAndCaption;
			if (icon != null)
			{
				button.Picture = this.Common.GetResourceIcon(icon, 16);
				button.Mask = this.Common.GetMask(icon, 16);
			}
			button.Click += click;
			return button;
		}
	}
}
