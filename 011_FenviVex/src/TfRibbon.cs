/*
 * Serves the ribbon of Outlook 2010 and later. Outlook calls the named callbacks to read labels,
 * images, dynamic menus and toggle states, and the button callbacks forward to the automation
 * client with either the last reported line or the control's tag. Pushed-in state lives in private
 * fields. Invalidation is dropped until Ribbon_Load stores the ribbon UI, but the fields still
 * serve Outlook's first read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Microsoft.Win32;
using TeamSIP.Properties;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using TS2G = TeamSIP2go;

namespace FenviVex
{
	// -----------------------------------------------------------------
	// The ribbon of Outlook 2010 and later. Its XML (resource TfRibbon) names the callbacks below,
	// which Outlook calls by name; the automation client hands the phone's state in through the
	// Set*/Show*/Update* methods, which make Outlook ask for the changed controls again.
	// -----------------------------------------------------------------

	[ComVisible(true)]
	public class TfRibbon : Office.IRibbonExtensibility
	{
		#region Public methods

		public string GetCustomUI(string ribbonID)
		{
			// Returns the same XML whatever ribbonID Outlook asks about.
			return Resources.TfRibbon;
		}

		public void SetStatusText(string text)
		{
			m_StatusText = text;
			// Only this label is invalidated, so Outlook re-reads just it through GetLabel.
			Invalidate("labelStatus");
		}

		public void SetCurrentPresenceStatus(TS2G.IMStatus status)
		{
			m_PresenceStatus = status;
			// Presence changes the pressed state of every presence toggle, so the whole ribbon is
			// invalidated rather than one control.
			Invalidate(null);
		}

		public void ShowInfo(string callerId, string callerNumber)
		{
			// For example, callerId "Sales" and callerNumber "123" give "Sales (123)"; a null part
			// becomes empty text in the concatenation.
			m_InfoText = callerId + " (" + callerNumber + ")";
			Invalidate("labelInfo");
		}

		public void ClearInfo()
		{
			// Empty rather than null, since GetLabel hands the field straight to Outlook.
			m_InfoText = "";
			Invalidate("labelInfo");
		}

		// -----------------------------------------------------------------
		// The line last reported is the one the answer, hangup, hold and resume buttons act on.
		// -----------------------------------------------------------------

		public void SetCurrentLineStatus(int line, string callerId, TS2G.LineStatus status)
		{
			m_CurrentLine = line;
			TS2G.CallDirection direction = Globals.TfAddIn.AutomationClient.GetCallDirection(line);
			m_LineText = "Leitung " + line + (direction == TS2G.CallDirection.tcIn ? " (eingehend)" : direction == TS2G.CallDirection.tcOut ? " (ausgehend)" : "") + ": " + GetLineStatusText(status) + " " + callerId;
			Invalidate("labelLine");
		}

		public void UpdateSpeedDials()
		{
			// Visibility, labels and images of the speed dials may all change, so everything is
			// re-read.
			Invalidate(null);
		}

		#endregion

		#region Ribbon callbacks

		public void Ribbon_Load(Office.IRibbonUI ribbonUI)
		{
			// Kept for Invalidate; requests made before this callback runs are dropped.
			this.ribbon = ribbonUI;
		}

		public string GetLabel(Office.IRibbonControl control)
		{
			switch (control.Id)
			{
				case "labelStatus": return m_StatusText;
				case "labelInfo": return m_InfoText;
				// Any id other than the two named here gets the line text.
				default: return m_LineText;
			}
		}

		public Bitmap GetImage(Office.IRibbonControl control)
		{
			switch (control.Id)
			{
				case "buttonAnswer": return Resources.Answer.ToBitmap();
				case "buttonHangup": return Resources.Hangup.ToBitmap();
				case "buttonHold": return Resources.Hold.ToBitmap();
				case "buttonActivate": return Resources.Answer.ToBitmap();
				case "buttonOptions": return Resources.Options.ToBitmap();
				case "buttonInfo": return Resources.Info.ToBitmap();
				// Any id not listed gets the dial icon.
				default: return Resources.Dial.ToBitmap();
			}
		}

		// -----------------------------------------------------------------
		// The numbers of the selected item: of a mail's sender and recipients, grouped by name, or
		// of a contact. A context menu hands in its selection, the ribbon takes the explorer's.
		// -----------------------------------------------------------------

		public string GetDialMenuContent(Office.IRibbonControl control)
		{
			// Outlook parses the returned string as dynamic menu XML, which needs this customui
			// namespace.
			StringBuilder menu = new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">");
			Outlook.Selection selection = control.Context as Outlook.Selection ?? Globals.TfAddIn.Application.ActiveExplorer().Selection;
			// Outlook collections are 1-based, and only the first selected item is used.
			object item = selection.Count > 0 ? selection[1] : null;
			// One counter serves separators and buttons alike, so every generated id is unique,
			// e.g. dialName0, dial1, dial2, dialName3.
			int id = 0;
			if (item is Outlook.MailItem)
			{
				List<string> index = new List<string>();
				Dictionary<string, Dictionary<string, string>> numbers = new Dictionary<string, Dictionary<string, string>>();
				// Fills index with the names in order and numbers with tag-to-caption pairs per
				// name; the key is dialled and the value is shown.
				Globals.TfAddIn.Common.FillContactNumbersForMailContact((Outlook.MailItem)item, ref index, ref numbers);
				foreach (string name in index)
				{
					// The name is escaped because it goes into an XML attribute.
					menu.Append("<menuSeparator id=\"dialName" + id++ + "\" title=\"" + SecurityElement.Escape(name) + "\" />");
					foreach (KeyValuePair<string, string> number in numbers[name])
					{
						menu.Append(MenuButton("dial" + id++, number.Value, number.Key, "OnDialNumber"));
					}
				}
			}
			else if (item is Outlook.ContactItem)
			{
				foreach (KeyValuePair<string, string> number in TfUtils.GetContactTelephoneNumbers((Outlook.ContactItem)item))
				{
					// Here the key is the type name and the value the number, so the label reads
					// like "Mobil: 0123" and the tag holds the bare number.
					menu.Append(MenuButton("dial" + id++, number.Key + ": " + number.Value, number.Value, "OnDialNumber"));
				}
			}
			// With nothing selected, item is null and the release swallows the resulting error.
			TfUtils.SafeReleaseComObject(item);
			return menu.Append("</menu>").ToString();
		}

		public void OnDialNumber(Office.IRibbonControl control)
		{
			// The tag set by MenuButton holds the number to dial.
			Globals.TfAddIn.AutomationClient.DialNumber(control.Tag);
		}

		public void OnAnswer(Office.IRibbonControl control)
		{
			// All four call buttons act on m_CurrentLine, which is 1 until a line status arrives.
			Globals.TfAddIn.AutomationClient.AnswerCall(m_CurrentLine);
		}

		public void OnHangup(Office.IRibbonControl control)
		{
			Globals.TfAddIn.AutomationClient.Hangup(m_CurrentLine);
		}

		public void OnHold(Office.IRibbonControl control)
		{
			Globals.TfAddIn.AutomationClient.Hold(m_CurrentLine);
		}

		public void OnActivate(Office.IRibbonControl control)
		{
			Globals.TfAddIn.AutomationClient.Activate(m_CurrentLine);
		}

		// -----------------------------------------------------------------
		// Speed dial buttons carry their number (1-based) in the tag; as many are shown as the
		// options dialog chose and the phone has.
		// -----------------------------------------------------------------

		public bool GetSpeedDialVisible(Office.IRibbonControl control)
		{
			// CreateSubKey creates the key when absent, so a missing value falls back to the
			// default count.
			RegistryKey key = Registry.CurrentUser.CreateSubKey(TfDefines.APP_REGISTRY_PATH);
			int count = Convert.ToInt32(key.GetValue(TfDefines.REGISTRY_KEY_SPEEDDIAL_COUNT, TfDefines.DEFAULT_SPEEDDIAL_COUNT));
			int index = Convert.ToInt32(control.Tag);
			// For example, with a count of 3 the button tagged 4 stays hidden even if the phone
			// has a fourth speed dial; tag 2 shows only if entry 2 exists.
			return index <= count && Globals.TfAddIn.AutomationClient.m_SpeedDials.ContainsKey(index);
		}

		public string GetSpeedDialLabel(Office.IRibbonControl control)
		{
			TfSpeedDial speedDial;
			// The label is empty when the phone has no speed dial at that index.
			return Globals.TfAddIn.AutomationClient.m_SpeedDials.TryGetValue(Convert.ToInt32(control.Tag), out speedDial) ? speedDial.m_Label : "";
		}

		public Bitmap GetSpeedDialImage(Office.IRibbonControl control)
		{
			TfSpeedDial speedDial;
			// A missing entry and the not-online state both show offline; online shows online, and
			// any other state shows busy.
			if (!Globals.TfAddIn.AutomationClient.m_SpeedDials.TryGetValue(Convert.ToInt32(control.Tag), out speedDial) || speedDial.m_CurrentState == TS2G.PhoneStatus.tcPSNotOnline)
			{
				return Resources.StateOffline.ToBitmap();
			}
			return (speedDial.m_CurrentState == TS2G.PhoneStatus.tcPSOnline ? Resources.StateOnline : Resources.StateBusy).ToBitmap();
		}

		public void OnSpeedDial(Office.IRibbonControl control)
		{
			TfSpeedDial speedDial;
			// A click on an index the phone no longer has does nothing.
			if (Globals.TfAddIn.AutomationClient.m_SpeedDials.TryGetValue(Convert.ToInt32(control.Tag), out speedDial))
			{
				Globals.TfAddIn.AutomationClient.DialNumber(speedDial.m_Number);
			}
		}

		// -----------------------------------------------------------------
		// Presence buttons carry the IMStatus name in the tag.
		// -----------------------------------------------------------------

		public bool GetPresencePressed(Office.IRibbonControl control)
		{
			// Compares the enum name with the tag text, so tags must match IMStatus member names
			// exactly, case included.
			return m_PresenceStatus.ToString() == control.Tag;
		}

		public void OnPresence(Office.IRibbonControl control, bool pressed)
		{
			// Enum.Parse throws on a tag that is no IMStatus name; the pressed argument is not
			// read, so clicking an already pressed button requests that status again.
			TS2G.IMStatus status = (TS2G.IMStatus)Enum.Parse(typeof(TS2G.IMStatus), control.Tag);
			if (Globals.TfAddIn.AutomationClient.SetPresence(status))
			{
				SetCurrentPresenceStatus(status);
			}
			else
			{
				// The toggle goes back to the state the phone has.
				Invalidate(control.Id);
			}
		}

		// -----------------------------------------------------------------
		// A chat can be opened with every speed dial that has an IM address.
		// -----------------------------------------------------------------

		public string GetChatMenuContent(Office.IRibbonControl control)
		{
			StringBuilder menu = new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">");
			foreach (KeyValuePair<int, TfSpeedDial> speedDial in Globals.TfAddIn.AutomationClient.m_SpeedDials)
			{
				// Speed dials without an IM address are left out, so the menu can be empty.
				if (!string.IsNullOrEmpty(speedDial.Value.m_IMAddress))
				{
					// The tag carries the speed dial index, which OnChat looks up again.
					menu.Append(MenuButton("chat" + speedDial.Key, speedDial.Value.m_Label, speedDial.Key.ToString(), "OnChat"));
				}
			}
			return menu.Append("</menu>").ToString();
		}

		public void OnChat(Office.IRibbonControl control)
		{
			// This uses the indexer, so an index removed since the menu was built throws
			// KeyNotFoundException.
			TfSpeedDial speedDial = Globals.TfAddIn.AutomationClient.m_SpeedDials[Convert.ToInt32(control.Tag)];
			Globals.TfAddIn.AutomationClient.OpenChatWindow(speedDial.m_IMAddress, speedDial.m_Label);
		}

		public void OnOptions(Office.IRibbonControl control)
		{
			new TfOptionsDlg().ShowDialog();
			// The number of speed dials may have changed.
			Invalidate(null);
		}

		public void OnAbout(Office.IRibbonControl control)
		{
			new TfAboutDlg().ShowDialog();
		}

		#endregion

		#region Private methods

		private void Invalidate(string controlId)
		{
			// Without a ribbon UI there is nothing to notify; the fields still hold the change for
			// the first read.
			if (ribbon == null)
			{
				return;
			}
			// A null id invalidates every control.
			if (controlId == null)
			{
				ribbon.Invalidate();
			}
			else
			{
				ribbon.InvalidateControl(controlId);
			}
		}

		private static string MenuButton(string id, string label, string tag, string onAction)
		{
			// Label and tag are escaped, while id and onAction are built in this class and
			// inserted as they are.
			return "<button id=\"" + id + "\" label=\"" + SecurityElement.Escape(label) + "\" tag=\"" + SecurityElement.Escape(tag) + "\" onAction=\"" + onAction + "\" />";
		}

		private static string GetLineStatusText(TS2G.LineStatus status)
		{
			switch (status)
			{
				case TS2G.LineStatus.tcLSRinging: return "Klingelt";
				case TS2G.LineStatus.tcLSDialing: return "Wählt";
				case TS2G.LineStatus.tcLSConnected: return "Verbunden";
				case TS2G.LineStatus.tcLSHold: return "Gehalten";
				// Any other status, idle included, reads "Frei".
				default: return "Frei";
			}
		}

		#endregion

		#region Private attributes

		/// <summary>
		/// Null until Ribbon_Load runs.
		/// </summary>
		private Office.IRibbonUI ribbon;

		private string m_StatusText = "";
		private string m_InfoText = "";
		private string m_LineText = "";
		private int m_CurrentLine = 1;
		private TS2G.IMStatus m_PresenceStatus = TS2G.IMStatus.tcUnavailable;

		#endregion
	}
}
