using System;
using Microsoft.Win32;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using TS2G = TeamSIP2go;

namespace FenviVex
{
	// -----------------------------------------------------------------
	// The add-in Outlook starts. On startup it connects to the phone's automation object, shows
	// the ribbon (Outlook 2010 and later) or the command bar (TfOL2007) and hands the phone's
	// events to the automation client.
	// -----------------------------------------------------------------

	public partial class TfAddIn : Microsoft.Office.Tools.Outlook.OutlookAddIn
	{
		public TfAutomationClient AutomationClient { get; private set; }

		public TfCommon Common { get; private set; }

		public TfAddIn()
		{
			Globals.TfAddIn = this;
			this.Startup += new EventHandler(this.TfAddIn_Startup);
			this.Shutdown += new EventHandler(this.TfAddIn_Shutdown);
		}

		// -----------------------------------------------------------------
		// Outlook asks for the ribbon before Startup; Outlook 2007 gets none in its main window.
		// -----------------------------------------------------------------

		protected override Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
		{
			if (this.GetOutlookVersion() < OlVersion.v2010)
			{
				return null;
			}
			this.m_Ribbon = new TfRibbon();
			return this.m_Ribbon;
		}

		private void TfAddIn_Startup(object sender, EventArgs e)
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(TfDefines.HIDDEN_ADMIN_REGISTRY_PATH);
			TfUtils.m_bEnableLog = string.Equals((string)key.GetValue(TfDefines.HIDDEN_ADMIN_ENABLE_LOG), "true", StringComparison.OrdinalIgnoreCase);

			this.Common = new TfCommon();
			this.Common.OutlookVersion = this.GetOutlookVersion();
			this.AutomationClient = new TfAutomationClient();
			if (this.m_Ribbon != null)
			{
				this.AutomationClient.SetRibbon(this.m_Ribbon);
			}
			else
			{
				this.m_OL2007 = new TfOL2007(this.AutomationClient, this.Common);
			}

			this.m_Explorer = this.Application.ActiveExplorer();
			if (this.m_Explorer != null)
			{
				this.m_Explorer.SelectionChange += new Outlook.ExplorerEvents_10_SelectionChangeEventHandler(this.Explorer_SelectionChange);
			}
			this.ConnectTeamSIPEvents();
		}

		private void TfAddIn_Shutdown(object sender, EventArgs e)
		{
			if (this.m_Explorer != null)
			{
				this.m_Explorer.SelectionChange -= new Outlook.ExplorerEvents_10_SelectionChangeEventHandler(this.Explorer_SelectionChange);
				this.m_Explorer = null;
			}
			if (this.m_TeamSIP != null)
			{
				this.WireTeamSIPEvents(false);
				TfUtils.SafeReleaseComObject(this.m_TeamSIP);
				this.m_TeamSIP = null;
			}
		}

		// -----------------------------------------------------------------
		// The ribbon reads the selection when its menu opens; the Outlook 2007 command bar is
		// filled when the selection changes.
		// -----------------------------------------------------------------

		private void Explorer_SelectionChange()
		{
			if (this.m_OL2007 != null)
			{
				Outlook.Selection selection = this.m_Explorer.Selection;
				this.m_OL2007.SetMailItemSelected(selection.Count > 0 && selection[1] is Outlook.MailItem);
				TfUtils.SafeReleaseComObject(selection);
			}
		}

		// -----------------------------------------------------------------
		// The running phone is looked up in the running object table by the CLSID its ProgID is
		// registered with; its events stay wired until Outlook shuts the add-in down.
		// -----------------------------------------------------------------

		private void ConnectTeamSIPEvents()
		{
			try
			{
				Guid clsid = new Guid((string)Registry.ClassesRoot.OpenSubKey("TeamSIP2go.Application\\CLSID").GetValue(""));
				uint reserved = 0;
				object obj;
				if (ROT.GetActiveObject(ref clsid, ref reserved, out obj) != 0)
				{
					TfUtils.Log("TeamSIP is not running");
					return;
				}
				this.m_TeamSIP = (TS2G.Application)obj;
				this.WireTeamSIPEvents(true);
			}
			catch (Exception ex)
			{
				TfUtils.Log("Exception in ConnectTeamSIPEvents: " + ex.Message);
			}
		}

		private void WireTeamSIPEvents(bool wire)
		{
			TfAutomationClient c = this.AutomationClient;
			if (wire)
			{
				this.m_TeamSIP.IncomingCall += c.OnIncomingCall;
				this.m_TeamSIP.ClearedCall += c.OnClearedCall;
				this.m_TeamSIP.LineStateChange += c.OnLineStateChange;
				this.m_TeamSIP.UserRegistered += c.OnUserRegistered;
				this.m_TeamSIP.UserUnregistered += c.OnUserUnregistered;
				this.m_TeamSIP.SpeedDialEdited += c.OnSpeedDialEdited;
				this.m_TeamSIP.IMStateChange += c.OnIMStateChange;
				this.m_TeamSIP.PhoneStateChange += c.OnPhoneStateChange;
			}
			else
			{
				this.m_TeamSIP.IncomingCall -= c.OnIncomingCall;
				this.m_TeamSIP.ClearedCall -= c.OnClearedCall;
				this.m_TeamSIP.LineStateChange -= c.OnLineStateChange;
				this.m_TeamSIP.UserRegistered -= c.OnUserRegistered;
				this.m_TeamSIP.UserUnregistered -= c.OnUserUnregistered;
				this.m_TeamSIP.SpeedDialEdited -= c.OnSpeedDialEdited;
				this.m_TeamSIP.IMStateChange -= c.OnIMStateChange;
				this.m_TeamSIP.PhoneStateChange -= c.OnPhoneStateChange;
			}
		}

		// -----------------------------------------------------------------
		// The major version Outlook reports: 12 is 2007, 14 is 2010, 15 is 2013, 16 and later
		// 2016.
		// -----------------------------------------------------------------

		private OlVersion GetOutlookVersion()
		{
			int major = Convert.ToInt32(this.Application.Version.Split('.')[0]);
			if (major >= 16) return OlVersion.v2016;
			if (major == 15) return OlVersion.v2013;
			if (major == 14) return OlVersion.v2010;
			if (major >= 12) return OlVersion.v2007;
			return OlVersion.v2003;
		}

		private TfRibbon m_Ribbon;

		private TfOL2007 m_OL2007;

		private Outlook.Explorer m_Explorer;

		private TS2G.Application m_TeamSIP;
	}

	// -----------------------------------------------------------------
	// The add-in Outlook started, for the classes that reach Outlook through it.
	// -----------------------------------------------------------------

	internal sealed partial class Globals
	{
		internal static TfAddIn TfAddIn { get; set; }
	}
}
