/*
 * Shows one chat timeline and its compose area, and routes incoming XMPP traffic into the shared
 * TimelineChatViewModel. App-wide events deliver text, file and subscription messages; the
 * handlers marshal them onto the UI thread, add them through the view model, and may raise a
 * desktop notification. Typing, the send and attachment buttons, and voice recording all lead to
 * SendAsync or SendFileAsync, which send through ChatHandler, add the result to the timeline and
 * raise OnChatMessage. A 2-second timer reports chat state after typing stops. BuildFormattedText
 * turns message text into a read-only RichTextBox with clickable links, and the width of every
 * such box follows chatContent's width.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TeamSIPHelper;
using XMPPMessenger.Business.Audio;
using XMPPMessenger.Converter;
using XMPPMessenger.Model;
using XMPPMessenger.View.Popup;
using XMPPMessenger.Properties;
using XMPPMessenger.Tools;
using XMPPMessenger.Tools.Audio;
using XMPPMessenger.View;
using XMPPMessenger.ViewModel;
using AppEvents = XMPPMessenger.Model.AppEvents;
using NotConnectedException = XMPPService.NotConnectedException;

namespace XMPPMessenger.UserControls
{
    public partial class TimelineChat : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One logger for the whole class, named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Raised by FireOnShowChat with the JID of the chat to show, after the contact details
        /// panel has been closed.
        /// </summary>
        public delegate void ShowChatEventHandler(object sender, ShowChatEventArgs e);
        public event ShowChatEventHandler OnShowChat;
        /// <summary>
        /// Raised after text or files have been sent, carrying the current contact.
        /// </summary>
        public delegate void ChatMessageEventHandler(object sender, ChatMessageEventArgs e);
        public event ChatMessageEventHandler OnChatMessage;

        /// <summary>
        /// Created in the constructor with this control passed in, so the view model can call back
        /// into it.
        /// </summary>
        public TimelineChatViewModel ViewModel { get; set; }

        ApplicationBase applicationBase;

        /// <summary>
        /// Reports chat state 2 seconds after the last keystroke. Each keystroke restarts it, and a
        /// send stops it.
        /// </summary>
        DispatcherTimer chatStateComposingTimer = new DispatcherTimer(DispatcherPriority.Normal);

        /// <summary>
        /// True once the state for the value 6 has been sent, so later keystrokes only restart the
        /// timer instead of sending it again.
        /// </summary>
        bool isComposing = false;

        /// <summary>
        /// Set only while a voice message is being recorded. Cancel and send both set it back to
        /// null.
        /// </summary>
        OpusRecorder opusRecorder = null;

        /// <summary>
        /// Both flags together keep the filter popup open while the pointer moves between the
        /// button and the popup. Each is set on enter and cleared on leave.
        /// </summary>
        bool mouseOnPopupFilter = false;
        bool mouseOnButtonFilter = false;

        /// <summary>
        /// Defaults to false. WPF calls the change callback only when the value actually changes,
        /// so the icon's initial visibility comes from the markup until HasFilter is set to true.
        /// </summary>
        public static readonly DependencyProperty HasFilterProperty = DependencyProperty.Register("HasFilter", typeof(bool), typeof(TimelineChat), new PropertyMetadata(false, HasFilterPropertyChanged));

        /// <summary>
        /// Defaults to false. It drives btnBack's visibility the same way HasFilter drives the
        /// filter icon.
        /// </summary>
        public static readonly DependencyProperty HasBackProperty = DependencyProperty.Register("HasBack", typeof(bool), typeof(TimelineChat), new PropertyMetadata(false, HasBackPropertyChanged));

        public bool HasFilter
        {
            get { return (bool)GetValue(HasFilterProperty); }
            set { SetValue(HasFilterProperty, value); }
        }

        /// <summary>
        /// Shows the filter icon for true and collapses it for false.
        /// </summary>
        private static void HasFilterPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineChat)sender).FilterIcon.Visibility = ((bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool HasBack
        {
            get { return (bool)GetValue(HasBackProperty); }
            set { SetValue(HasBackProperty, value); }
        }

        /// <summary>
        /// Shows the back button for true and collapses it for false.
        /// </summary>
        private static void HasBackPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineChat)sender).btnBack.Visibility = ((bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The subscriptions below are made once, in the constructor. UserControl_Unloaded removes
        /// them.
        /// </summary>
        public TimelineChat()
        {
            this.applicationBase = ((App)Application.Current).ApplicationBase;
            ViewModel = new TimelineChatViewModel(this.applicationBase, this);

            applicationBase.EVENTS.XmppTextMessage += new AppEvents.XmppTextMessageEventHandler(OnTextMessage);
            applicationBase.EVENTS.XmppSubscriptionRequest += new AppEvents.XmppSubscriptionRequestEventHandler(OnSubscriptionRequest);
            applicationBase.EVENTS.XmppFileTransferRequest += new AppEvents.XmppFileTransferRequestEventHandler(OnFileTransferRequest);
            applicationBase.EVENTS.XmppFileTransferSibling += new AppEvents.XmppFileTransferSiblingEventHandler(OnFileTransferSibling);
            applicationBase.EVENTS.XmppConnected += new EventHandler(OnXmppConnected);
            applicationBase.EVENTS.XmppDisconnected += new AppEvents.XmppDisconnectedEventHandler(OnXmppDisconnected);
            applicationBase.EVENTS.ForceRefreshBindings += new EventHandler(OnForceRefreshBindings);

            chatStateComposingTimer.Interval = TimeSpan.FromMilliseconds(2000);
            // Runs on the dispatcher thread. Stop and the flag reset come after the await, so on a
            // NotConnectedException the timer keeps running and tries again every 2 seconds.
            this.chatStateComposingTimer.Tick += async (object obj, EventArgs evt) => {
                try
                {
                    await this.applicationBase.XMPP.SetChatStateAsync(PresenceHandler.TranslateLocalPresence2ChatState(7));
                    this.chatStateComposingTimer.Stop();
                    this.isComposing = false;
                }
                catch (NotConnectedException) { }
            };

            // Builds the XAML tree after the view model and handlers exist, so bindings and events
            // from the markup find them in place.
            InitializeComponent();
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers OnPresenceNotification each time the control is loaded. The last argument
            // is passed as null.
            await applicationBase.PresenceHandler.RegisterForPresenceEventsAsync(new AppEvents.XmppPresenceNotificationEventHandler(OnPresenceNotification), null);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // C# delegates compare equal by target and method, so these freshly created delegates
            // remove the handlers added in the constructor.
            applicationBase.EVENTS.XmppTextMessage -= new AppEvents.XmppTextMessageEventHandler(OnTextMessage);
            applicationBase.EVENTS.XmppSubscriptionRequest -= new AppEvents.XmppSubscriptionRequestEventHandler(OnSubscriptionRequest);
            applicationBase.EVENTS.XmppFileTransferRequest -= new AppEvents.XmppFileTransferRequestEventHandler(OnFileTransferRequest);
            applicationBase.EVENTS.XmppFileTransferSibling -= new AppEvents.XmppFileTransferSiblingEventHandler(OnFileTransferSibling);
            applicationBase.EVENTS.XmppConnected -= new EventHandler(OnXmppConnected);
            applicationBase.EVENTS.XmppDisconnected -= new AppEvents.XmppDisconnectedEventHandler(OnXmppDisconnected);
            applicationBase.EVENTS.ForceRefreshBindings -= new EventHandler(OnForceRefreshBindings);

            // Lets the view model release its own state once the control leaves the tree.
            ViewModel.Invalidate();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A PropertyChanged event with a null name tells WPF that every property may have changed.
        /// The same is then done for the view model before the timeline and the contact marker are
        /// rebuilt.
        /// </summary>
        private void OnForceRefreshBindings(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(null));

            ViewModel.OnPropertyChanged(null);
            ViewModel.RefreshTimeline();
            contactMarker.Refresh();
        }

        private void OnXmppConnected(object sender, EventArgs e)
        {
            // Invoke waits until the flag is set on the UI thread. The disconnect handler below
            // queues its update with BeginInvoke instead.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ViewModel.CanCompose = true;
            }));
        }

        private void OnXmppDisconnected(object sender, AppEvents.XmppDisconnectedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ViewModel.CanCompose = false;
            }));
        }

        public async Task InitChatAsync()
        {
            // The order matters: the messages must be loaded before scrolling to the end, moving
            // focus to the compose box and setting the button state.
            await ViewModel.InitAsync();

            ScrollToEnd();
            SetComposeFocus();
            UpdateComposeButtons();
        }

        public void ScrollToEnd()
        {
            // Looks up the ScrollViewer named timelineView inside chatContent. If it is not found,
            // nothing happens.
            ScrollViewer scrollViewer = Utils.FindChild<ScrollViewer>(chatContent, "timelineView");
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToBottom();
            }
        }

        /// <summary>
        /// Saves the scrollable height before the view model adds older messages. The correction is
        /// queued on the dispatcher, so it reads the height only after the new items have gone in.
        /// </summary>
        public void LoadNextChunkOfMessages(ScrollViewer scrollViewer)
        {
            double oldScrollableHeight = scrollViewer.ScrollableHeight;

            ViewModel.LoadNextChunkOfMessages();

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateScrollviewerAfterDelayLoad(scrollViewer, oldScrollableHeight);
            }));
        }

        public void UpdateScrollviewerAfterDelayLoad(ScrollViewer scrollViewer, double oldScrollableHeight)
        {
            // The growth in scrollable height becomes the new offset. From offset 0, with a height
            // of 1000 before and 1600 after, the view moves to 600 and stays on the content the
            // user was reading.
            double verticalOffset = scrollViewer.ScrollableHeight - oldScrollableHeight;
            scrollViewer.ScrollToVerticalOffset(verticalOffset);
        }

        private void OnPresenceNotification(object sender, AppEvents.XmppPresenceNotificationEventArgs e)
        {
            // Only asks the binding to read PresenceText again. The presence arguments are not
            // used.
            ViewModel.OnPropertyChanged("PresenceText");
        }

        private void OnTextMessage(object sender, AppEvents.XmppTextMessageEventArgs args)
        {
            log.Debug(args.TextMessage.OtherParty.Bare);

            // The async lambda runs as an Action, so Invoke returns at the lambda's first
            // incomplete await. The notification check below does not wait for the message to be
            // fully added.
            Application.Current.Dispatcher.Invoke(new Action(async () =>
            {
                await ViewModel.AddMessageAsync(args.TextMessage);
            }));

            // Messages flagged Sibling go into the timeline but raise no notification.
            if (!args.TextMessage.Sibling)
                Notification.NotifyIfInactive(OnNotificationClick, args.TextMessage.OtherParty.Bare, args.TextMessage.Text, this.applicationBase);
        }

        private void OnFileTransferRequest(object sender, AppEvents.XmppFileTransferRequestEventArgs args)
        {
            log.Debug(args.FileMessage.OtherParty.Bare);

            Application.Current.Dispatcher.Invoke(new Action(async () =>
            {
                await ViewModel.AddMessageAsync(args.FileMessage);
            }));

            // The notification text for a file is its file name.
            Notification.NotifyIfInactive(OnNotificationClick, args.FileMessage.OtherParty.Bare, args.FileMessage.Filename, this.applicationBase);
        }

        /// <summary>
        /// Only adds the message to the timeline, with no notification, unlike
        /// OnFileTransferRequest.
        /// </summary>
        private void OnFileTransferSibling(object sender, AppEvents.XmppFileTransferSiblingEventArgs args)
        {
            log.Debug(args.FileMessage.OtherParty.Bare);

            Application.Current.Dispatcher.Invoke(new Action(async () =>
            {
                await ViewModel.AddMessageAsync(args.FileMessage);
            }));
        }

        private void OnSubscriptionRequest(object sender, AppEvents.XmppSubscriptionRequestEventArgs args)
        {
            log.Debug(args.SubscriptionRequestMessage.OtherParty.Bare);

            Application.Current.Dispatcher.Invoke(new Action(async () =>
            {
                await ViewModel.AddMessageAsync(args.SubscriptionRequestMessage);
            }));

            Notification.NotifyIfInactive(OnNotificationClick, args.SubscriptionRequestMessage.OtherParty.Bare, args.SubscriptionRequestMessage.Text, this.applicationBase);
        }

        /// <summary>
        /// Runs when a notification is clicked. It opens the chat for that party, then forwards the
        /// click as an application event.
        /// </summary>
        public async void OnNotificationClick(NotificationInfo info)
        {
            await ViewModel.ShowChatAsync(new Jid(info.OtherParty), false);
            applicationBase.EVENTS.RaiseNotificationWindowClick(new AppEvents.NotificationWindowClickEventArgs(info));
        }

        private void textBoxCompose_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateComposeButtons();
        }

        /// <summary>
        /// Plain Return sends. Shift+Return is not handled and counts as typing. Escape clears the
        /// box but still falls through to the composing branch below.
        /// </summary>
        private async void textBoxCompose_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                textBoxCompose.Clear();
            }
            if (e.Key == Key.Return && (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
            {
                e.Handled = true;
                // The text is read before SendAsync, which clears the box itself.
                string text = textBoxCompose.Text;
                await SendAsync(text);
            }
            else
            {
                // The state for the value 6 is sent only once per typing burst. If the connection
                // is missing, the flag stays true anyway and the exception is ignored.
                if (!isComposing)
                {
                    try
                    {
                        isComposing = true;
                        await this.applicationBase.XMPP.SetChatStateAsync(PresenceHandler.TranslateLocalPresence2ChatState(6));
                    }
                    catch (NotConnectedException) { }
                }
                // Stopping before starting resets the countdown, so the timer fires 2 seconds
                // after the last keystroke.
                chatStateComposingTimer.Stop();
                chatStateComposingTimer.Start();
            }
        }

        /// <summary>
        /// Cancels a recording. Passing true to StopRecording discards it, then the compose box is
        /// enabled and focused again.
        /// </summary>
        private void btnCancelRecording_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.IsRecording = false;
            UpdateComposeButtons();
            opusRecorder?.StopRecording(true);
            opusRecorder = null;
            textBoxCompose.IsEnabled = true;
            SetComposeFocus();
        }

        private async void attachmentButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            await SendFileAsync();
        }

        private void dialButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Dials only when there is a current contact whose Telefonnummer is not blank.
            Kontakt contact = ViewModel.TimelineDataProvider?.GetCurrentContact();
            if (contact != null && !string.IsNullOrWhiteSpace(contact.Telefonnummer))
            {
                applicationBase.XMPP.Dial(contact.Telefonnummer);
            }
        }

        private async void sendButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // While recording, the send button finishes the recording instead of sending text.
            if (ViewModel.IsRecording)
            {
                ViewModel.IsRecording = false;
                UpdateComposeButtons();
                // StopRecording with false returns the recorded bytes. If there is no recorder or
                // no data, the result is null and only a warning is logged.
                byte[] data = opusRecorder?.StopRecording(false);
                if (data != null)
                {
                    // The name is built from the "VM~" prefix and a unique string, sanitised, and
                    // given the .opus extension. The file is written to the temporary folder.
                    string opusFileName = Utils.SanitiseFileName("VM~" + Utils.UniqueString()) + ".opus";
                    string path = Constants.TemporaryPath + @"\" + opusFileName;

                    // The result is null when there is no recorder, so only an explicit true leads
                    // to sending the file.
                    bool? success = opusRecorder?.WriteOpusFile(path, data);
                    opusRecorder = null;
                    if (success == true)
                    {
                        await SendFileAsync(new string[] { path });
                    }
                }
                else
                {
                    log.Warn("No data for writing to opus file");
                }
                textBoxCompose.IsEnabled = true;
                SetComposeFocus();
            }
            else
            {
                // The box is cleared here, and SendAsync clears it again. Empty text makes
                // SendAsync return without sending.
                string text = textBoxCompose.Text;
                textBoxCompose.Clear();
                await SendAsync(text);
            }
        }

        /// <summary>
        /// Starts a recording only when none is running and XMPP is connected. The timer display is
        /// reset and the compose box is disabled until the recording is sent or cancelled.
        /// </summary>
        private void voicemailButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!ViewModel.IsRecording)
            {
                if (!this.applicationBase.AppData.XmppConnected)
                {
                    log.Warn("XMPP not connected");
                    return;
                }
                ViewModel.RecordTimer = new TimeSpan(0);
                ViewModel.IsRecording = true;
                UpdateComposeButtons();
                textBoxCompose.IsEnabled = false;
                // Start recording
                AudioDevice recordingDevice = (AudioDevice)applicationBase.Settings.GetValue(typeof(SettingAudioRecordingDevice));
                // If no recording device is set, a null name is passed to the lookup and
                // AudioManager chooses the id.
                int deviceId = applicationBase.AudioManager.GetDeviceId(recordingDevice?.Name, AudioManager.DeviceType.Capture);
                // The callback updates RecordTimer while recording runs.
                opusRecorder = new OpusRecorder(OpusRecordingTimerCallback);
                opusRecorder.StartRecording(deviceId);
            }
        }

        private void FileMessageOpenFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only file messages that have a MessageId can be opened.
            if (e.Parameter is FileMessage fileMessage && fileMessage.MessageId != null)
            {
                // Incoming files are looked up in the attachments folder and outgoing ones in the
                // sent-attachments folder. The name stored on disk is preferred over the display
                // name.
                string attachmentPath = fileMessage.Direction == CommonDefines.Direction.INCOMING ? Constants.AttachmentsPath : Constants.SentAttachmentsPath;
                string fileName = !string.IsNullOrEmpty(fileMessage.FilenameOnDisk) ? fileMessage.FilenameOnDisk : fileMessage.Filename;
                // Path.GetFileName keeps only the last part of the name, so the file is always
                // looked up directly inside the chosen folder.
                string file = attachmentPath + @"\" + Path.GetFileName(fileName);

                try
                {
                    // Hands the path to Process.Start. Any failure is logged together with the
                    // path.
                    Process.Start(file);
                }
                catch (Exception ex)
                {
                    log.Error(file, ex);
                }
            }
        }

        /// <summary>
        /// Accepts the request on the server first, then removes the request message from the
        /// timeline. If the connection is missing, both steps are skipped.
        /// </summary>
        private async void SubscriptionRequestAccept_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (e.Parameter is SubscriptionRequestMessage subscriptionRequestMessage)
                {
                    await this.applicationBase.XMPP.AckSubscriptionRequestAsync(subscriptionRequestMessage.OtherParty, true);
                    this.ViewModel.RemoveSubscriptionRequestMessageAsync(subscriptionRequestMessage);
                }
            }
            catch (NotConnectedException) { }
        }

        /// <summary>
        /// Works the same as accepting, but passes false to decline the request.
        /// </summary>
        private async void SubscriptionRequestDecline_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (e.Parameter is SubscriptionRequestMessage subscriptionRequestMessage)
                {
                    await applicationBase.XMPP.AckSubscriptionRequestAsync(subscriptionRequestMessage.OtherParty, false);
                    this.ViewModel.RemoveSubscriptionRequestMessageAsync(subscriptionRequestMessage);
                }
            }
            catch (NotConnectedException) { }
        }

        /// <summary>
        /// Both commands accept the same transfer. They differ only in the sibling flag passed to
        /// AcceptFileTransferAsync.
        /// </summary>
        private void FileTransferRequestAccept_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is FileMessage fileMessage && fileMessage.MessageId != null)
            {
                AcceptFileTransferAsync(fileMessage.MessageId, false);
            }
        }

        private void FileDownloadSibling_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is FileMessage fileMessage && fileMessage.MessageId != null)
            {
                AcceptFileTransferAsync(fileMessage.MessageId, true);
            }
        }

        private async Task AcceptFileTransferAsync(string messageId, bool sibling)
        {
            // The message is marked as accepted before the network call, so the timeline shows the
            // new state even while the transfer is starting.
            applicationBase.ChatHandler.UpdateFileTransferMessageState(messageId, CommonDefines.MessageType.FILETRANSFER_ACCEPTED);
            await applicationBase.XMPP.AcceptFileTransferAsync(messageId, AttachmentHandler.GetAttachmentDescriptor(messageId), sibling);
        }

        /// <summary>
        /// Receives the elapsed time from OpusRecorder and passes it to the view model for display.
        /// </summary>
        private void OpusRecordingTimerCallback(object sender, OpusTimerEventArgs e)
        {
            ViewModel.RecordTimer = e.RecordingTime;
        }

        public void UpdateComposeButtons()
        {
            // The two flags are always opposites. Empty text with no recording sets IsNotComposing
            // to true; any text or a running recording sets IsComposing to true.
            ViewModel.IsNotComposing = string.IsNullOrEmpty(textBoxCompose.Text) && !ViewModel.IsRecording;
            ViewModel.IsComposing = !string.IsNullOrEmpty(textBoxCompose.Text) || ViewModel.IsRecording;
        }

        public async Task SendAsync(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            // Without a current contact there is no recipient, so the text stays in the box and
            // nothing is sent.
            if (ViewModel.TimelineDataProvider?.GetCurrentContact() == null)
            {
                log.Error("No recipient");
                return;
            }
            textBoxCompose.Clear();

            // Sends with the chat's current SecureCommunication setting. A null result adds
            // nothing to the timeline.
            TextMessage msg = await this.applicationBase.ChatHandler.SendMessageAsync(ViewModel.TimelineDataProvider?.GetCurrentContact()?.Jid, text, string.Empty, ViewModel.SecureCommunication);
            if (msg != null)
                Application.Current.Dispatcher.Invoke(new Action(async () => {
                    await ViewModel.AddMessageAsync(msg);
                }));

            try
            {
                // After a send, the state for the value 7 is reported right away and the composing
                // countdown ends, just as when the timer fires.
                await this.applicationBase.XMPP.SetChatStateAsync(PresenceHandler.TranslateLocalPresence2ChatState(7));
                chatStateComposingTimer.Stop();
                isComposing = false;
            }
            catch (NotConnectedException) { }

            FireOnChatMessage(ViewModel.TimelineDataProvider?.GetCurrentContact());
        }

        /// <summary>
        /// Sends the given paths. With no paths, it asks for one or more files instead, and
        /// cancelling the dialog sends nothing.
        /// </summary>
        private async Task SendFileAsync(string[] filePaths = null)
        {
            if (!this.applicationBase.AppData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                return;
            }
            // The recipient is read once, so every file in this call goes to the same contact.
            Jid recipient = ViewModel.TimelineDataProvider?.GetCurrentContact()?.Jid;
            if (recipient == null)
            {
                log.Error("No recipient");
                return;
            }

            if (filePaths == null || filePaths.Length == 0)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Multiselect = true;
                if (openFileDialog.ShowDialog() == true)
                {
                    filePaths = openFileDialog.FileNames;
                }
            }
            if (filePaths != null)
            {
                foreach (string filePath in filePaths)
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    // The temporary id links the local FileMessage created below with the outgoing
                    // send of the same file.
                    string temporaryId = Guid.NewGuid().ToString();

                    // Copy file to SentFiles folder
                    string path = Tools.Utils.SaveSentItem(fileInfo);
                    // A failed copy ends the whole method. Any remaining files are not sent and
                    // OnChatMessage is not raised.
                    if (string.IsNullOrEmpty(path))
                    {
                        log.Error("Error copying to SentFiles: " + fileInfo.FullName);
                        return;
                    }

                    // The message is created from the copy's path and the original file name, size
                    // and the current time. It is added to the timeline before the upload starts.
                    FileMessage fileTransferMessage = await this.applicationBase.ChatHandler.HandleFileTransferAsync(recipient, fileInfo.Name, path, fileInfo.Length, temporaryId, DateTime.Now);
                    await ViewModel.AddMessageAsync(fileTransferMessage);
                    //Do not await here!
                    //No ack, no qos
                    try
                    {
                        this.applicationBase.XMPP.SendFileMessageAsync(recipient.Bare, fileInfo, temporaryId);
                    }
                    catch (NotConnectedException) { }
                }
                FireOnChatMessage(ViewModel.TimelineDataProvider?.GetCurrentContact());
            }
        }

        public void SetComposeFocus()
        {
            textBoxCompose.Focus();
        }

        /// <summary>
        /// Builds the bubble for a text message and stores it on message.FormattedTextControl.
        /// Error messages show text built by Utils.BuildErrorText and get no links.
        /// </summary>
        public void BuildFormattedText(TextMessage message)
        {
            string text = message.Error ? Utils.BuildErrorText(message) : message.Text;

            // Split message text
            List<TextChunk> textChunkList = new List<TextChunk>();
            // The whole text starts as one plain chunk. Each SplitText pass then cuts the matching
            // parts out of the chunk list, in the order email, URI, phone number.
            TextChunk tc = new TextChunk()
            {
                Type = TextChunk.ChunkType.Text,
                Text = text
            };
            textChunkList.Add(tc);

            if (!message.Error)
            {
                Utils.SplitText(RegularExpression.EmailPattern, TextChunk.ChunkType.Email, ref textChunkList);
                Utils.SplitText(RegularExpression.UriPattern, TextChunk.ChunkType.Uri, ref textChunkList);
                Utils.SplitText(RegularExpression.PhonenumberPattern, TextChunk.ChunkType.Phonenumber, ref textChunkList);
            }

            // Create Textblock
            FlowDocument flowDocument = new FlowDocument();
            // The Background and Foreground bindings use Direction from the data context the box
            // inherits when it is placed in the timeline.
            RichTextBox richTextBox = new RichTextBox(flowDocument)
            {
                BorderThickness = new Thickness(0)
            };
            MessageInOutBackgroundConverter backgroundConverter = new MessageInOutBackgroundConverter();
            Binding backgroundBinding = new Binding("Direction")
            {
                Converter = backgroundConverter
            };
            richTextBox.SetBinding(RichTextBox.BackgroundProperty, backgroundBinding);
            // IsDocumentEnabled is needed so the hyperlinks inside a read-only box can be clicked.
            richTextBox.IsDocumentEnabled = true;
            richTextBox.IsReadOnly = true;
            richTextBox.HorizontalAlignment = HorizontalAlignment.Left;
            // Set width later
            MessageInOutForegroundConverter foregroundConverter = new MessageInOutForegroundConverter();
            Binding foregroundBinding = new Binding("Direction")
            {
                Converter = foregroundConverter
            };
            richTextBox.SetBinding(RichTextBox.ForegroundProperty, foregroundBinding);

            Paragraph paragraph = new Paragraph();
            flowDocument.Blocks.Add(paragraph);

            // Textmeasurement
            FormattedText formattedText = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, flowDocument.FlowDirection, new Typeface(flowDocument.FontFamily, flowDocument.FontStyle, flowDocument.FontWeight, flowDocument.FontStretch), flowDocument.FontSize, flowDocument.Foreground);
            // Chunks follow one another in the text, so a running start index maps each run onto
            // the measured text. For "see x.org", "see " covers 0–4 and "x.org" covers 4–9.
            int startIndex = 0;
            // Add Inlines
            foreach (TextChunk chunk in textChunkList)
            {
                Run run = new Run()
                {
                    Text = chunk.Text
                };
                int length = run.Text.Length;
                if (chunk.Type == TextChunk.ChunkType.Text)
                {
                    paragraph.Inlines.Add(run);
                }
                else if (chunk.Type == TextChunk.ChunkType.Uri)
                {
                    Hyperlink hyperLink = new Hyperlink(run)
                    {
                        Tag = chunk,
                        Style = Application.Current.FindResource(message.Direction == CommonDefines.Direction.INCOMING ? "incomingMessageHyperlinkStyle" : "outgoingMessageHyperlinkStyle") as Style,
                        ToolTip = Properties.Resources.OpenUri
                    };
                    hyperLink.Click += TextLink_Click;
                    paragraph.Inlines.Add(hyperLink);
                }
                else if (chunk.Type == TextChunk.ChunkType.Email)
                {
                    Hyperlink hyperLink = new Hyperlink(run)
                    {
                        Tag = chunk,
                        Style = Application.Current.FindResource(message.Direction == CommonDefines.Direction.INCOMING ? "incomingMessageHyperlinkStyle" : "outgoingMessageHyperlinkStyle") as Style,
                        ToolTip = Properties.Resources.ComposeEmail
                    };
                    hyperLink.Click += TextLink_Click;
                    paragraph.Inlines.Add(hyperLink);
                }
                else if (chunk.Type == TextChunk.ChunkType.Phonenumber)
                {
                    Hyperlink hyperLink = new Hyperlink(run)
                    {
                        Tag = chunk,
                        Style = Application.Current.FindResource(message.Direction == CommonDefines.Direction.INCOMING ? "incomingMessageHyperlinkStyle" : "outgoingMessageHyperlinkStyle") as Style,
                        ToolTip = Properties.Resources.DialNumber
                    };
                    hyperLink.Click += TextLink_Click;
                    paragraph.Inlines.Add(hyperLink);
                }
                // Copies each run's font settings onto its range of the measured text, so the
                // measured width matches what the bubble will show.
                formattedText.SetFontFamily(run.FontFamily, startIndex, length);
                formattedText.SetFontStyle(run.FontStyle, startIndex, length);
                formattedText.SetFontWeight(run.FontWeight, startIndex, length);
                formattedText.SetFontSize(run.FontSize, startIndex, length);
                formattedText.SetForegroundBrush(run.Foreground, startIndex, length);
                formattedText.SetFontStretch(run.FontStretch, startIndex, length);
                formattedText.SetTextDecorations(run.TextDecorations, startIndex, length);

                startIndex += length;
            }

            // Set width
            richTextBox.Width = CalculateRichTextBoxWidth(formattedText.Width);
            // Keeps each box with its measured width, so chatContent_SizeChanged can recompute
            // every bubble's width.
            this.messageBubbleTextBoxes.Add(new Tuple<RichTextBox, double>(richTextBox, formattedText.Width));
            message.FormattedTextControl = richTextBox;
        }

        /// <summary>
        /// Turns a measured text width into a bubble width, limited to 80% of chatContent. With a
        /// width of 500 the limit is 400: a text of 100 gives 110, then 115. A text of 450 hits the
        /// 400 limit, which gives 376, then 381.
        /// </summary>
        private double CalculateRichTextBoxWidth(double formattedTextWidth)
        {
            double containerWidth = chatContent.ActualWidth * 0.8;
            double width = formattedTextWidth + 10;

            width = Math.Min(width, containerWidth);

            // The width equals the limit only when the text needs at least the full limit.
            if (width == containerWidth)
            {
                // zeilenumbruch, minus scrollbar width
                width = width - 24;
            }
            return width + 5; // padding
        }

        private List<Tuple<RichTextBox, double>> messageBubbleTextBoxes = new List<Tuple<RichTextBox, double>>();

        /// <summary>
        /// Runs again for every bubble built so far, using the width each one measured when it was
        /// built.
        /// </summary>
        private void chatContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            foreach (Tuple<RichTextBox, double> textbox in this.messageBubbleTextBoxes)
            {
                textbox.Item1.Width = CalculateRichTextBoxWidth(textbox.Item2);
            }
        }

        public void TextLink_Click(object sender, RoutedEventArgs e)
        {
            // The Tag set in BuildFormattedText holds the chunk. URIs open through Process.Start,
            // e-mail addresses as a mailto: link, and phone numbers are dialled over XMPP.
            TextChunk chunk = (TextChunk)((Hyperlink)e.Source).Tag;
            if (chunk == null) return;
            if (chunk.Type == TextChunk.ChunkType.Uri)
            {
                try
                {
                    Process.Start(chunk.Text);
                }
                catch (Exception ex)
                {
                    log.Error("", ex);
                }
            }
            else if (chunk.Type == TextChunk.ChunkType.Email)
            {
                try
                {
                    // Failures from mailto: are logged with an empty message, the same as for
                    // URIs.
                    Process.Start("mailto:" + chunk.Text);
                }
                catch (Exception ex)
                {
                    log.Error("", ex);
                }
            }
            else if (chunk.Type == TextChunk.ChunkType.Phonenumber)
            {
                applicationBase.XMPP.Dial(chunk.Text);
            }
        }

        public void FireOnShowChat(Jid jid)
        {
            // The contact details panel is closed first, which also enables the compose field
            // again.
            CloseContactDetails();
            this.OnShowChat?.Invoke(this, new ShowChatEventArgs(jid));
        }

        public void FireOnChatMessage(Kontakt kontakt)
        {
            this.OnChatMessage?.Invoke(this, new ChatMessageEventArgs(kontakt));
        }

        /// <summary>
        /// Replaces the current page with a newly created VerlaufPage.
        /// </summary>
        private async void btnBack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Switcher.Switch(await VerlaufPage.CreateAsync(this.applicationBase));
        }

        /// <summary>
        /// Toggles secure communication for the current contact and saves the new value through
        /// HistorieHandler.
        /// </summary>
        private async void btnSecure_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Kontakt kontakt = ViewModel.TimelineDataProvider?.GetCurrentContact();
            if (kontakt == null)
            {
                return;
            }

            // A stored chat's own Secure flag takes precedence. If there is no stored chat, the
            // view model's current value is flipped and saved under the contact's JID.
            bool secure = ViewModel.SecureCommunication;
            Chat chat = await applicationBase.AppData.HistorieHandler.GetChatAsync(kontakt.Jid);
            if (chat != null)
            {
                secure = !chat.Secure;
                await applicationBase.AppData.HistorieHandler.SetChatSecureAsync(chat.otherParty, secure);
            }
            else
            {
                secure = !secure;
                await applicationBase.AppData.HistorieHandler.SetChatSecureAsync(kontakt.Jid, secure);
            }

            this.ViewModel.SecureCommunication = secure;
        }

        /// <summary>
        /// A click opens the popup the same way hovering does.
        /// </summary>
        private void btnFilter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            btnFilter_MouseEnter(sender, e);
        }

        private void btnFilter_MouseEnter(object sender, MouseEventArgs e)
        {
            mouseOnButtonFilter = true;
            popupFilter.IsOpen = true;
        }

        private void btnFilter_MouseLeave(object sender, MouseEventArgs e)
        {
            mouseOnButtonFilter = false;
            // Each leave starts a one-shot 100 ms timer. Within that time, the pointer can reach
            // the popup and set mouseOnPopupFilter, which keeps the popup open.
            DispatcherTimer popupTimer = new DispatcherTimer(DispatcherPriority.Normal);
            popupTimer.Interval = TimeSpan.FromMilliseconds(100);
            popupTimer.Tick += (object obj, EventArgs evt) =>
            {
                if (!mouseOnPopupFilter)
                {
                    popupFilter.IsOpen = false;
                }
                popupTimer.Stop();
            };
            popupTimer.Start();
        }

        private void popupFilter_MouseEnter(object sender, MouseEventArgs e)
        {
            mouseOnPopupFilter = true;
        }

        private void popupFilter_MouseLeave(object sender, MouseEventArgs e)
        {
            mouseOnPopupFilter = false;
            // This is the mirror of the button's leave handler: the popup closes after 100 ms
            // unless the pointer has moved back onto the filter button.
            DispatcherTimer popupTimer = new DispatcherTimer(DispatcherPriority.Normal);
            popupTimer.Interval = TimeSpan.FromMilliseconds(100);
            popupTimer.Tick += (object obj, EventArgs evt) =>
            {
                if (!mouseOnButtonFilter)
                {
                    popupFilter.IsOpen = false;
                }
                popupTimer.Stop();
            };
            popupTimer.Start();
        }

        /// <summary>
        /// Each filter button closes the popup and sets the view model's filter to one of the
        /// TimelineItem filter types.
        /// </summary>
        private void btnFilterAll_Click(object sender, RoutedEventArgs e)
        {
            popupFilter.IsOpen = false;
            ViewModel.Filter = TimelineItem.FilterType.All;
        }

        private void btnFilterMissedCalls_Click(object sender, RoutedEventArgs e)
        {
            popupFilter.IsOpen = false;
            ViewModel.Filter = TimelineItem.FilterType.MissedCalls;
        }
                
        private void btnFilterAllCalls_Click(object sender, RoutedEventArgs e)
        {
            popupFilter.IsOpen = false;
            ViewModel.Filter = TimelineItem.FilterType.AllCalls;
        }

        private void btnChats_Click(object sender, RoutedEventArgs e)
        {
            popupFilter.IsOpen = false;
            ViewModel.Filter = TimelineItem.FilterType.Chats;
        }

        private void popupContactDetails_CloseButtonClick(object sender, EventArgs e)
        {
            CloseContactDetails();
        }

        /// <summary>
        /// The details are loaded before the panel is shown. The compose field stays disabled until
        /// CloseContactDetails runs.
        /// </summary>
        private async void ContactMarker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            await popupContactDetails.SetData(ViewModel.Contact);
            popupContactDetails.Visibility = Visibility.Visible;
            composeField.IsEnabled = false;
        }

        private void CloseContactDetails()
        {
            popupContactDetails.Visibility = Visibility.Collapsed;
            composeField.IsEnabled = true;
        }
    }
}
