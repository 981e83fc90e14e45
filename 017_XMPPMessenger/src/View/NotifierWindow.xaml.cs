/*
 * Keeps a newest-first list of notifications in a taskbar notifier window, exposed through
 * NotifyContent. AddNotification adds an entry at the top and calls the base notifier's Notify.
 * RemoveNotifications drops every entry for one other party and hides the window once the list is
 * empty. Clicking an entry's message or party text removes all of that party's entries and then
 * invokes that entry's own ClickHandler. The hide button clears the whole list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFTaskbarNotifier;
using XMPPMessenger.Model;
using XMPPMessenger.Tools;

namespace XMPPMessenger.View
{
	public partial class NotifierWindow : WPFTaskbarNotifier.TaskbarNotifier
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private ApplicationBase applicationBase;
		private ObservableCollection<NotificationInfo> notifyContent = new ObservableCollection<NotificationInfo>();

		public ObservableCollection<NotificationInfo> NotifyContent
		{
			get { return notifyContent; }
			set { notifyContent = value; }
		}

		public NotifierWindow(ApplicationBase applicationBase)
		{
			this.applicationBase = applicationBase;
			InitializeComponent();
		}

		public string ProductName
		{
			get { return Utils.WhitelabelProductname; }
		}

		public void AddNotification(NotificationInfo info)
		{
			log.Debug("Insert notification");
			// Index 0 puts the newest notification first in the list.
			NotifyContent.Insert(0, info);
			Notify();
		}

		public void RemoveNotifications(string otherParty)
		{
			// Walking from the end keeps the indices still to be visited valid while matching
			// entries are removed.
			for (int i = notifyContent.Count - 1; i >= 0; i--)
			{
				var notifyObject = notifyContent.ElementAt(i);
				if(notifyObject.OtherParty == otherParty)
				{
					notifyContent.Remove(notifyObject);
				}
			}
			if (notifyContent.Count == 0)
			{
				ForceHidden();
			}
		}

		private void HideButton_Click(object sender, EventArgs e)
		{
			notifyContent.Clear();
			ForceHidden();
		}

		private void txtMessage_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var tb = sender as TextBlock;
			var notifyObject = tb.Tag as NotificationInfo;
			NotifyItemClicked(notifyObject);
		}

		private void txtOtherParty_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var tb = sender as TextBlock;
			var notifyObject = tb.Tag as NotificationInfo;
			NotifyItemClicked(notifyObject);
		}

		private void NotifyItemClicked(NotificationInfo notifyObject)
		{
			// Removal runs before the handler, so the handler sees the list without this party's
			// entries.
			RemoveNotifications(notifyObject.OtherParty);
			notifyObject.ClickHandler.Invoke(notifyObject);
		}

	}
}
