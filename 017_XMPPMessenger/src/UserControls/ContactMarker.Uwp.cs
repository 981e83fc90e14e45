/*
 * Draws a round contact marker showing initials or an avatar, plus two arcs (top and bottom)
 * colored from XMPP presence and phone state. Setting JabberID clears Contact, resets phoneState
 * and requests the current presence and phone-state infos. Loading registers for ongoing presence,
 * phone-state and contact-repository events. Notifications are moved onto the UI dispatcher and
 * handled by HandlePresenceAsync and HandlePhoneStateAsync. Both handlers share the phoneState
 * field and the presenceInfo object, and both call LoadContactInfoAsync first. A non-idle phone
 * state holds the arcs on phone colors until the state returns to none.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using TeamSIPHelper;
using XMPPMessenger.Converter;
using XMPPMessenger.Model;
using XMPPMessenger.Tools;
using XMPPMessenger.Model.AppEvents;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace XMPPMessenger.UserControls
{
    /// <summary>
    /// Interaction logic for ContactMarker.xaml
    /// </summary>
    public partial class ContactMarker : UserControl
    {
        //! dependency properties
        public static readonly DependencyProperty JabberIDProperty = DependencyProperty.Register("JabberID", typeof(Jid), typeof(ContactMarker), new PropertyMetadata(new Jid(string.Empty), new PropertyChangedCallback(JabberIDPropertyChanged)));
        /// <summary>
        /// Default values given in PropertyMetadata are single instances shared by every
        /// ContactMarker, including this ContactInfo and the default brushes below.
        /// </summary>
        public static readonly DependencyProperty ContactProperty = DependencyProperty.Register("Contact", typeof(ContactInfo), typeof(ContactMarker), new PropertyMetadata(new ContactInfo(string.Empty), new PropertyChangedCallback(ContactPropertyChanged)));
        public static readonly DependencyProperty StatusTopColorProperty = DependencyProperty.Register("StatusTopColor", typeof(Brush), typeof(ContactMarker), new PropertyMetadata(new SolidColorBrush(Colors.White), new PropertyChangedCallback(StatusTopColorPropertyChanged)));
        public static readonly DependencyProperty StatusBottomColorProperty = DependencyProperty.Register("StatusBottomColor", typeof(Brush), typeof(ContactMarker), new PropertyMetadata(new SolidColorBrush(Colors.Gray), new PropertyChangedCallback(StatusBottomColorPropertyChanged)));
        public static readonly DependencyProperty AutotextProperty = DependencyProperty.Register("Autotext", typeof(string), typeof(ContactMarker), new PropertyMetadata("", new PropertyChangedCallback(AutotextPropertyChanged)));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ContactMarker), new PropertyMetadata("", new PropertyChangedCallback(TextPropertyChanged)));
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register("BackgroundColor", typeof(Brush), typeof(ContactMarker), new PropertyMetadata(new SolidColorBrush(Colors.White), new PropertyChangedCallback(BackgroundColorPropertyChanged)));
        public static readonly DependencyProperty ForegroundColorProperty = DependencyProperty.Register("ForegroundColor", typeof(Brush), typeof(ContactMarker), new PropertyMetadata(new SolidColorBrush(Colors.White), new PropertyChangedCallback(ForegroundColorPropertyChanged)));
        public static readonly DependencyProperty AvatarImageSourceProperty = DependencyProperty.Register("AvatarImageSource", typeof(ImageSource), typeof(ContactMarker), new PropertyMetadata(null, new PropertyChangedCallback(AvatarImageSourcePropertyChanged)));

        #region JabberID
        /// <summary>
        /// JabberID Dependcy Property
        /// </summary>
        public Jid JabberID
        {
            get { return (Jid)GetValue(JabberIDProperty); }
            set { SetValue(JabberIDProperty, value); }
        }
        /// <summary>
        /// Runs on every JabberID change. Clearing Contact makes LoadContactInfoAsync look up the
        /// new contact, and phoneState -1 marks the phone state as unknown so presence colors may
        /// be shown again.
        /// </summary>
        private static async void JabberIDPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ContactMarker cm = (ContactMarker)sender;

            if (e.NewValue != null)
            {
                cm.Contact = null;
                cm.phoneState = -1;

                // Invoke with an async lambda returns once the lambda reaches its first await, not
                // when HandlePresenceAsync has finished.
                System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    // Empty message, state 0 and not-on-phone reset presenceInfo. When
                    // DisplayXMPPState is set, this recolors the arcs for the new contact before
                    // real presence arrives; phoneState was just set to -1, so the color check
                    // passes.
                    await cm.HandlePresenceAsync((Jid)e.NewValue, "", 0, false);
                }));
                // One-off requests for the current values, with the same callbacks that Loaded
                // registers for ongoing events.
                await cm.applicationBase.PresenceHandler.RequestPresenceInfos(cm.OnPresenceNotification, (Jid)e.NewValue);
                // Phone state is requested by the User part of the Jid only.
                await cm.applicationBase.PhoneStateHandler.RequestPhoneStateInfos(cm.OnPhoneStateNotification, ((Jid)e.NewValue)?.User);
            }
        }
        #endregion

        #region Contact
        /// <summary>
        /// Contact Dependcy Property
        /// </summary>
        public ContactInfo Contact
        {
            get { return (ContactInfo)GetValue(ContactProperty); }
            set { SetValue(ContactProperty, value); }
        }
        private static void ContactPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region presence colors
        /// <summary>
        /// StatusTopColor Dependcy Property
        /// </summary>
        public Brush StatusTopColor
        {
            get { return (Brush)GetValue(StatusTopColorProperty); }
            set { SetValue(StatusTopColorProperty, value); }
        }
        /// <summary>
        /// The callback fires only when the stored brush reference changes; setting the same brush
        /// again does not re-stroke StatusTop.
        /// </summary>
        private static void StatusTopColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((ContactMarker)sender).StatusTop.Stroke = (Brush)e.NewValue;
        }

        /// <summary>
        /// StatusBottomColor Dependcy Property
        /// </summary>
        public Brush StatusBottomColor
        {
            get { return (Brush)GetValue(StatusBottomColorProperty); }
            set { SetValue(StatusBottomColorProperty, value); }
        }
        private static void StatusBottomColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((ContactMarker)sender).StatusBottom.Stroke = (Brush)e.NewValue;
        }
        #endregion

        #region initials
        /// <summary>
        /// Autotext Dependcy Property
        /// </summary>
        public string Autotext
        {
            get { return (string)GetValue(AutotextProperty); }
            set { SetValue(AutotextProperty, value); }
        }
        /// <summary>
        /// Autotext and Text both write Label.Text, so whichever is set last wins. A null Autotext
        /// leaves the label unchanged.
        /// </summary>
        private static void AutotextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
                ((ContactMarker)sender).Label.Text = Utils.CreateInitials((string)e.NewValue);
        }

        /// <summary>
        /// Text Dependcy Property
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// Empty or whitespace Text is ignored and does not bring back the Autotext initials.
        /// </summary>
        private static void TextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace((string)e.NewValue))
                ((ContactMarker)sender).Label.Text = (string)e.NewValue;
        }
        #endregion
        #region working colors
        /// <summary>
        /// BackgroundColor Dependcy Property
        /// </summary>
        public Brush BackgroundColor
        {
            get { return (Brush)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }
        /// <summary>
        /// The same brush fills and strokes Marker, so the circle reads as one solid color.
        /// </summary>
        private static void BackgroundColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ContactMarker cm = (ContactMarker)sender;
            cm.Marker.Stroke = (Brush)e.NewValue;
            cm.Marker.Fill = (Brush)e.NewValue;
        }

        /// <summary>
        /// ForegroundColor Dependcy Property
        /// </summary>
        public Brush ForegroundColor
        {
            get { return (Brush)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }
        private static void ForegroundColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((ContactMarker)sender).Label.Foreground = (Brush)e.NewValue;
        }
        #endregion
        #region size
        /// <summary>
        /// Get or set the Size of the Marker.
        /// This will change the Width and Height.
        /// </summary>
        public double Size
        {
            // Reads Marker.Width, which only this setter keeps equal to the control's Width and
            // Height.
            get { return this.Marker.Width; }
            set 
            { 
                this.Width = value;
                this.Height = value;

                // Everything scales from a 100-unit base. For example, Size 100 gives font 30 and
                // stroke 10, and Size 50 gives font 15 and stroke 5.
                this.Label.FontSize = 30 * (value / 100);

                this.Marker.Width = value;
                this.Marker.Height = value;
                this.StatusTop.Width = value;
                this.StatusTop.Height = value;
                this.StatusBottom.Width = value;
                this.StatusBottom.Height = value;
                
                // The clips keep the top third and the bottom third of the ring. With Size 90, the
                // top rect is y 0 to 30 and the bottom rect is y 60 to 90, so the middle band
                // stays uncolored.
                this.StatusClippingTop.Rect = new Rect(0, 0, value, value / 3);
                this.StatusClippingBottom.Rect = new Rect(0, (value / 3) * 2, value, value / 3);
                this.StatusTop.StrokeThickness = 10 * (value / 100);
                this.StatusBottom.StrokeThickness = 10 * (value / 100);

                //avatar image
                UpdateAvatarImage();
            }
        }
        #endregion
        /// <summary>
        /// Read only in UserControl_Loaded. It must be set before Loaded for the marker to skip its
        /// initial colors and all event registration.
        /// </summary>
        public bool Disabled
        {
            get;
            set;
        }
        /// <summary>
        /// When false, presence changes the arcs only through the on-phone mapping for external
        /// contacts, and on-hook falls back to the skin's available color.
        /// </summary>
        public bool DisplayXMPPState
        {
            get;
            set;
        }

        /// <summary>
        /// Recolors both arcs from the cached presenceInfo. It returns early only when XMPP state
        /// is hidden and no phone state is active. When DisplayXMPPState is true it does not check
        /// phoneState, so a talking color is replaced by the presence color.
        /// </summary>
        public void Refresh()
        {
            if (!DisplayXMPPState && (phoneState == -1 || phoneState == (int)PhoneStates.PS_NONE))
            {
                return;
            }

            StatusTopColor = GetBrushFromConverter(presenceStatusColorConverter, presenceInfo);
            StatusBottomColor = GetBrushFromConverter(presenceStatusColorConverter, presenceInfo);
        }

        private ApplicationBase applicationBase;

        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        private string debugId = Guid.NewGuid().ToString();
        private PresenceStatusColorConverter presenceStatusColorConverter = new PresenceStatusColorConverter();
        /// <summary>
        /// -1 means no phone state is known yet. Any value other than -1 or PS_NONE blocks presence
        /// recoloring in HandlePresenceAsync.
        /// </summary>
        private int phoneState = -1;
        /// <summary>
        /// Shared mutable presence snapshot. HandlePresenceAsync writes it, and Loaded and Refresh
        /// read it. It starts at state 0 with an empty message.
        /// </summary>
        private readonly PresenceInfo presenceInfo = new PresenceInfo
        {
            State = 0,
            Statemessage = string.Empty,
            ValidUntil = 0
        };

        /// <summary>
        /// Initializes a new instance of the ContactMarker class.
        /// </summary>
        public ContactMarker()
        {
            // Casts Application.Current to App, so the control can only be constructed inside this
            // application. applicationBase is taken before InitializeComponent.
            this.applicationBase = ((App)System.Windows.Application.Current).ApplicationBase;

            InitializeComponent();
        }

        /// <summary>
        /// The order matters: first the default colors from state 0, then the contact, which
        /// phone-state matching needs, then the presence and phone-state subscriptions, and finally
        /// contact-repository changes.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            if (Disabled)
            {
                return;
            }

            //// initial colors
            StatusTopColor = GetBrushFromConverter(presenceStatusColorConverter, presenceInfo);
            StatusBottomColor = GetBrushFromConverter(presenceStatusColorConverter, presenceInfo); 

            await LoadContactInfoAsync();

            await applicationBase.PresenceHandler.RegisterForPresenceEventsAsync(OnPresenceNotification, JabberID);

            await this.applicationBase.PhoneStateHandler.RegisterForPhoneStateEvents(this.OnPhoneStateNotification);

            this.applicationBase.EVENTS.ContactRepositoryChanged += this.OnContactRepositoryChanged;
        }

        /// <summary>
        /// The event fields are copied into locals, so the dispatched lambda captures plain values
        /// rather than the event-args object.
        /// </summary>
        private void OnPresenceNotification(object sender, XmppPresenceNotificationEventArgs e)
        {
            var from = e.From;
            var message = e.Message;
            var state = e.State;
            var onPhone = e.OnPhone;
            // The catch covers the Invoke call itself. Exceptions from the async lambda are raised
            // on the dispatcher and do not come back here.
            try
            {
                System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    await HandlePresenceAsync(from, message, state, onPhone);
                }));
            }
            catch (Exception)
            {
            }
        }

        private void OnPhoneStateNotification(object sender, PhoneStateNotificationEventArgs args)
        {
            try
            {
                System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    await HandlePhoneStateAsync(args.Number, args.State);
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// For contacts on another context or server, the presence on-phone flag stands in for a
        /// phone state: true becomes PS_TALKING and false becomes PS_NONE, keyed by the Jid's User
        /// part.
        /// </summary>
        private async Task HandlePresenceAsync(Jid from, string message, int state, bool onPhone)
        {
            if (IsExtern())
            {
                await HandlePhoneStateAsync(from?.User, onPhone ? (int)PhoneStates.PS_TALKING : (int)PhoneStates.PS_NONE);
            }

            if (!DisplayXMPPState)
            {
                return;
            }

            await LoadContactInfoAsync();

            // presenceInfo is updated before the sender is compared with JabberID.
            presenceInfo.State = state;
            presenceInfo.Statemessage = message;
            presenceInfo.OnPhone = onPhone;

            // Only presence for this marker's bare Jid recolors the arcs, and only while no phone
            // state is active. Otherwise the phone colors stay until the phone goes back on hook.
            if (from.Bare == JabberID?.Bare)
            {
                if (phoneState == -1 || phoneState == (int)PhoneStates.PS_NONE)
                {
                    StatusTopColor = GetBrushFromConverter(presenceStatusColorConverter, presenceInfo);
                    StatusBottomColor = GetBrushFromConverter(presenceStatusColorConverter, presenceInfo);
                }
            }
        }

        /// <summary>
        /// A null number is ignored. A number is handled only when the loaded Contact owns it,
        /// which filters out phone events broadcast for other contacts.
        /// </summary>
        private async Task HandlePhoneStateAsync(string number, int state)
        {
            if (number == null)
            {
                return;
            }

            await LoadContactInfoAsync();

            // handle only my numbers
            if ((Contact != null) && Contact.HasNumber(number))
            {
                // Stored before the state branches, so PS_IDLE changes no colors but still blocks
                // later presence recoloring, because it is neither -1 nor PS_NONE.
                phoneState = state;

                if (state == (int)PhoneStates.PS_TALKING)
                {
                    // my number is talking
                    Brush presenceOnPhoneColor = (Brush)new BrushConverter().ConvertFromString(applicationBase.SKIN.Presence.PresenceOnPhoneColor);

                    StatusTopColor = presenceOnPhoneColor;
                    StatusBottomColor = presenceOnPhoneColor;
                }
                else if (state == (int)PhoneStates.PS_IDLE)
                {
                    // my number is on idle
                }
                else if (state == (int)PhoneStates.PS_NONE)
                {
                    // my number is on hook
                    if (DisplayXMPPState)
                    {
                        // This local shadows the presenceInfo field. The fresh presence is fetched
                        // from the handler instead of the cached snapshot, and a null result
                        // leaves the arcs unchanged.
                        var presenceInfo = await applicationBase.PresenceHandler.GetPresenceInfoAsync(JabberID?.Bare);
                        if (presenceInfo != null)
                        {
                            StatusTopColor = GetBrushFromConverter(presenceStatusColorConverter, presenceInfo);
                            StatusBottomColor = GetBrushFromConverter(presenceStatusColorConverter, presenceInfo);
                        }
                    }
                    else
                    {
                        Brush presenceAvailableColor = (Brush)new BrushConverter().ConvertFromString(applicationBase.SKIN.Presence.PresenceAvailableColor);
                        StatusTopColor = presenceAvailableColor;
                        StatusBottomColor = presenceAvailableColor;
                    }
                }
            }
        }

        /// <summary>
        /// True only when JabberID is valid, both local context and server are known, and either
        /// one differs. For example, the same server with a different context counts as external.
        /// Unknown local data gives false.
        /// </summary>
        private bool IsExtern()
        {
            if (JabberID?.IsValid() == true && applicationBase.AppData.MyContext != null && applicationBase.AppData.MyXmppServer != null)
            {
                if ((JabberID.Context != applicationBase.AppData.MyContext) ||
                    (JabberID.Server != applicationBase.AppData.MyXmppServer))
                {
                    return true;
                }
            }
            return false;
        }

        private async Task LoadContactInfoAsync()
        {
            // The null-conditional makes this true both for a null Contact and for one that
            // reports IsEmpty(), so a loaded contact is not looked up again.
            if (Contact?.IsEmpty() != false)
            {
                if (JabberID?.IsValid() == true)
                {
                    var contact = await ((App)System.Windows.Application.Current)?
                        .Container?
                        .GetInstance<IContactManager>()
                        .FindContactAsync(string.Empty, string.Empty, JabberID);
                    // Assigned even when the lookup returns null, so the next handler call tries
                    // again.
                    Contact = contact;
                }
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one uses BeginInvoke, which queues the work without
        /// blocking the thread that raised the event. It always re-fetches, even when Contact is
        /// already loaded.
        /// </summary>
        private void OnContactRepositoryChanged(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                var contact = await ((App)System.Windows.Application.Current)?
                    .Container?
                    .GetInstance<IContactManager>()
                    .FindContactAsync(string.Empty, string.Empty, JabberID);
                Contact = contact;
            }));
        }

        /// <summary>
        /// The converter turns a PresenceInfo into a color string, with null target type, parameter
        /// and culture. Each call builds a new brush, so the top and bottom arcs get separate
        /// instances.
        /// </summary>
        private Brush GetBrushFromConverter(IValueConverter converter, PresenceInfo presenceInfo)
        {
            string brushDescription = (string)converter.Convert(presenceInfo, null, null, null);
            return (Brush)new BrushConverter().ConvertFromString(brushDescription);
        }

        #region avatarImage
        /// <summary>
        /// Updates the size and position of the image with the current values.
        /// </summary>
        private void UpdateAvatarImage()
        {
            // Uses Marker.Width for both axes, which relies on Size keeping the marker square.
            // With width 100, the center is (50,50) and the radius is 50 - 10 = 40, exactly inside
            // the 10-wide status stroke.
            AvatarImageClipping.Center = new System.Windows.Point(Marker.Width / 2, Marker.Width / 2);
            AvatarImageClipping.RadiusX = (Marker.Width / 2) - 10 * (Marker.Width / 100);
            AvatarImageClipping.RadiusY = (Marker.Width / 2) - 10 * (Marker.Width / 100);
        }

        /// <summary>
        /// AvatarImageSource Dependcy Property
        /// </summary>
        public ImageSource AvatarImageSource
        {
            get { return (ImageSource)GetValue(AvatarImageSourceProperty); }
            set { SetValue(AvatarImageSourceProperty, value); }
        }
        private static void AvatarImageSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ContactMarker cm = (ContactMarker)sender;
            cm.AvatarImage.Source = (ImageSource)e.NewValue;
            // Hidden rather than Collapsed keeps the marker and label in the layout, so the
            // control does not change size when an avatar appears.
            if (e.NewValue != null)
            {
                // avatar image is ok: show image; hide marker and hide text
                cm.AvatarImage.Visibility = Visibility.Visible;
                cm.Marker.Visibility = Visibility.Hidden;
                cm.Label.Visibility = Visibility.Hidden;
                // avatar size handling
                cm.UpdateAvatarImage();
            }
            else
            {
                // A null image brings back the colored circle and the label text.
                cm.AvatarImage.Visibility = Visibility.Hidden;
                cm.Marker.Visibility = Visibility.Visible;
                cm.Label.Visibility = Visibility.Visible;
            }
        }
        #endregion
    }
}
