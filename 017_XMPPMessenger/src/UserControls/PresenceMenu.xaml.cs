/*
 * A WPF user control that lets the user pick a presence state (available, away or do-not-disturb)
 * with an optional status message and sends the choice to the presence handler held by the shared
 * application object. Each state has a top-level entry: the first click opens its flyout, and a
 * second click sets that state with an empty message. Each flyout lists preset messages filled by
 * LoadPepMessages, plus a free-text box. OpenMenu shows the control and syncs it from the
 * handler's current status, and CloseMenu runs before each status change is awaited. Connection
 * events from the application's event object drive XMPPConnected and HTTPConnected.
 */
namespace XMPPMessenger.UserControls
{
  using log4net.Core;
  using Model;
  using AppEvents = XMPPMessenger.Model.AppEvents;
  using DTO = XMPPMessenger.Model.DTO;
  using System;
  using System.Collections.ObjectModel;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  /// <summary>
  /// Interaction logic for PresenceMenu.xaml
  /// </summary>
  public partial class PresenceMenu : UserControl, System.ComponentModel.INotifyPropertyChanged
  {
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Shared application object taken from the running App. Every computed flag, and every status
    /// change, reads the presence handler through this field.
    /// </summary>
    ApplicationBase applicationBase;

    /// <summary>
    /// Read-only pass-through to the application's skin; it raises no change notification of its
    /// own.
    /// </summary>
    public Skin Skin { get { return this.applicationBase.SKIN; }  }

    #region Public constructor

    /// <summary>
    /// Constructor for the presence menu. Attaches the connection
    /// state events.
    /// </summary>
    public PresenceMenu()
    {
      // Assigned before InitializeComponent so that any getter evaluated while the component
      // initializes can already reach applicationBase.
      applicationBase = ((App)Application.Current).ApplicationBase;
      this.InitializeComponent();
      // The three handlers below only ever set XMPPConnected to false or true, and HTTPConnected
      // to true.
      applicationBase.EVENTS.XmppDisconnected += OnXmppDisconnected;
      applicationBase.EVENTS.XmppConnected += OnXmppConnected;
      applicationBase.EVENTS.WebserviceConnected += OnWebserviceConnected;
    }


    #endregion Public constructor
    // Declare the event
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged for the given name and does nothing when no one is subscribed. The
    /// name must match the property exactly. OpenMenu uses this to make bindings re-read the
    /// computed getters, which have no setter to raise it.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
        this.PropertyChanged(this,
            new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
   
    private void OnXmppDisconnected(object sender, AppEvents.XmppDisconnectedEventArgs e)
    {
      // Raised from the application's event object and only mirrors the connection state into a
      // bindable property.
      this.XMPPConnected = false;
    }


    private void OnXmppConnected(object sender, EventArgs e)
    {
      this.XMPPConnected = true;
    }

    private void OnWebserviceConnected(object sender, EventArgs e)
    {
      // Nothing in this handler sets HTTPConnected back to false.
      this.HTTPConnected = true;
    }


    public void LoadPepMessages()
    {
      // All three lists are emptied first, so calling this again replaces the presets instead of
      // appending to them. Clear leaves the three heights unchanged; they are recomputed only when
      // an item is added.
      submenuAvailableItems.Clear();
      submenuAwayItems.Clear();
      submenuDndItems.Clear();

      // A null result leaves all three flyouts with no presets.
      var pepMessages = applicationBase.PresenceHandler.GetPepMessages();
      if (pepMessages != null)
      {
        // iterate through all presence text from server menu
        if (pepMessages.Count >= 1 && !string.IsNullOrWhiteSpace(pepMessages[0]))
        {
          // Each index is checked against Count before it is read, so a short list cannot go out
          // of range, and blank entries are skipped. At most the first five entries are used, and
          // each is added to all three lists. For example, ["Lunch", "", "Meeting"] gives each
          // list two items and each height becomes 2*30+30 = 90.
          AddAvailableSubmenuItem(pepMessages[0]); AddAwaySubmenuItem(pepMessages[0]); AddDndSubmenuItem(pepMessages[0]);
        }

        if (pepMessages.Count >= 2 && !string.IsNullOrWhiteSpace(pepMessages[1]))
        {
          AddAvailableSubmenuItem(pepMessages[1]); AddAwaySubmenuItem(pepMessages[1]); AddDndSubmenuItem(pepMessages[1]);
        }
        if (pepMessages.Count >= 3 && !string.IsNullOrWhiteSpace(pepMessages[2]))
        {
          AddAvailableSubmenuItem(pepMessages[2]); AddAwaySubmenuItem(pepMessages[2]); AddDndSubmenuItem(pepMessages[2]);
        }
        if (pepMessages.Count >= 4 && !string.IsNullOrWhiteSpace(pepMessages[3]))
        {
          AddAvailableSubmenuItem(pepMessages[3]); AddAwaySubmenuItem(pepMessages[3]); AddDndSubmenuItem(pepMessages[3]);
        }
        if (pepMessages.Count >= 5 && !string.IsNullOrWhiteSpace(pepMessages[4]))
        {
          AddAvailableSubmenuItem(pepMessages[4]); AddAwaySubmenuItem(pepMessages[4]); AddDndSubmenuItem(pepMessages[4]);
        }
      }
    }

    /// <summary>
    /// Adds a preset that starts inactive and resizes the flyout to 30 units per item plus one
    /// extra 30-unit row. With three items the height is 3*30+30 = 120.
    /// </summary>
    public void AddAvailableSubmenuItem(string label)
    {
      this.submenuAvailableItems.Add(new DTO.PresenceMenuItem(label, false));
      SubMenuAvailableHeight = (this.submenuAvailableItems.Count * 30) + 30;
    }

    public void AddAwaySubmenuItem(string label)
    {
      this.submenuAwayItems.Add(new DTO.PresenceMenuItem(label, false));
      SubMenuAwayHeight = (this.submenuAwayItems.Count * 30) + 30;
    }

    public void AddDndSubmenuItem(string label)
    {
      this.submenuDndItems.Add(new DTO.PresenceMenuItem(label, false));
      SubMenuDndHeight = (this.submenuDndItems.Count * 30) + 30;
    }

    /// <summary>
    /// Clears Active in all three lists, across states, so the item clicked next is the only one
    /// marked active.
    /// </summary>
    private void DeactivateAllMenuItems()
    {
      foreach (var submenuItem in this.submenuAvailableItems)
        submenuItem.Active = false;
      foreach (var submenuItem in this.submenuAwayItems)
        submenuItem.Active = false;
      foreach (var submenuItem in this.submenuDndItems)
        submenuItem.Active = false;
    }
    
    /************
     * AVAILABLE
     ***********/


    ObservableCollection<DTO.PresenceMenuItem>
      submenuAvailableItems = new ObservableCollection<DTO.PresenceMenuItem>();
    /// <summary>
    /// Always returns the same collection instance, so bindings see later Add and Clear calls
    /// through the collection's own change events.
    /// </summary>
    public ObservableCollection<DTO.PresenceMenuItem>
      SubmenuAvailableItems { get { return this.submenuAvailableItems; } }


    #region MenuAvailable property and event

    bool showMenuAvailable;
    /// <summary>
    /// Opens or closes the Available flyout. Each top-level click handler sets exactly one of the
    /// three Show flags true when it opens its flyout.
    /// </summary>
    public bool ShowMenuAvailable
    {
      get
      {
        return showMenuAvailable;
      }

      set
      {
        this.showMenuAvailable = value;
        this.OnPropertyChanged("ShowMenuAvailable");
      }
    }



    /// <summary>
    /// True only when the handler's status is Available and its message is null, empty or
    /// whitespace. It has no setter, so OpenMenu raises its change notification explicitly.
    /// </summary>
    public bool AvailableActive
    {
      get
      {
        return string.IsNullOrWhiteSpace(applicationBase.PresenceHandler.CurrentPEPStatusMessage) && applicationBase.PresenceHandler.CurrentPEPStatus == (int) TeamSIPBackendDAL.PresenceState.Available;
      }
    }

    double subMenuAvailableHeight = 0;
    /// <summary>
    /// Written by AddAvailableSubmenuItem; holds the flyout height in the same units used there.
    /// </summary>
    public double SubMenuAvailableHeight
    {
      get
      {
        return subMenuAvailableHeight;
      }

      set
      {
        this.subMenuAvailableHeight = value;
        this.OnPropertyChanged("SubMenuAvailableHeight");
      }
    }

    bool availableCustomTextBoxVisible;
    /// <summary>
    /// Shows the free-text entry inside the Available flyout. Opening another flyout, Escape, or
    /// CloseMenu hides it.
    /// </summary>
    public bool AvailableCustomTextBoxVisible
    {
      get
      {
        return availableCustomTextBoxVisible;
      }

      set
      {
        this.availableCustomTextBoxVisible = value;
        this.OnPropertyChanged("AvailableCustomTextBoxVisible");
      }
    }

    string availableCustomText;
    /// <summary>
    /// Custom message for Available. OpenMenu copies the current message here when it matches no
    /// preset, and the Set button sends this value.
    /// </summary>
    public string AvailableCustomText
    {
      get
      {
        return availableCustomText;
      }

      set
      {
        this.availableCustomText = value;
        this.OnPropertyChanged("AvailableCustomText");
      }
    }

    /// <summary>
    /// True when the custom text is not blank, equals the current message exactly (ordinal,
    /// case-sensitive) and the status is Available. With custom text "Gym", the message "Gym" gives
    /// true and the message "gym" gives false.
    /// </summary>
    public bool AvailableCustomTextActive
    {
      get
      {
        return !string.IsNullOrWhiteSpace(availableCustomText) && applicationBase.PresenceHandler.CurrentPEPStatusMessage == availableCustomText && applicationBase.PresenceHandler.CurrentPEPStatus == (int) TeamSIPBackendDAL.PresenceState.Available;
      }
    }

    /// <summary>
    /// First click while the flyout is closed hides the other flyouts and text boxes, then opens
    /// this one. A click while it is open closes the menu and sets Available with an empty message.
    /// </summary>
    private async void menuAvailable_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (!showMenuAvailable)
      {
        this.AwayCustomTextBoxVisible = false;
        this.DndCustomTextBoxVisible = false;
        this.ShowMenuAway = false;
        this.ShowMenuDnd = false;
        this.ShowMenuAvailable = true;
      }
      else
      {
        this.CloseMenu();
        // CloseMenu runs before the await, so the menu disappears before the status request
        // completes.
        TeamSIPHelper.PresenceHelper.ReturnCode ret = await applicationBase.PresenceHandler.SetPEPStatusAsync((int) TeamSIPBackendDAL.PresenceState.Available, string.Empty, TeamSIPHelper.PresenceHelper.StateSource.TSIPMenu);
      }
      // Marking the preview event handled stops the matching MouseDown from reaching ordinary
      // handlers along the route.
      e.Handled = true;
    }

    private async void submenuAvailable_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      Grid grid = (Grid)sender;
      // The preset item is read from the Grid's Tag. A null Tag makes the click do nothing, and a
      // Tag of another type makes the cast throw.
      DTO.PresenceMenuItem presenceMenuItem = (DTO.PresenceMenuItem)grid.Tag;

      if (presenceMenuItem != null)
      {
        this.CloseMenu();
        this.DeactivateAllMenuItems();
        // The item is marked active locally before the status request is awaited.
        presenceMenuItem.Active = true;
        TeamSIPHelper.PresenceHelper.ReturnCode ret = await applicationBase.PresenceHandler.SetPEPStatusAsync((int) TeamSIPBackendDAL.PresenceState.Available, presenceMenuItem.Label, TeamSIPHelper.PresenceHelper.StateSource.TSIPMenu);
      }
    }

    /*
    * Handler for the clicking the show custom textbox text
    */
    private void submenuAvailableCustomMessage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      AvailableCustomTextBoxVisible = true;
      // The text box lives inside the flyout's control template, so it is found by name with the
      // flyout as templated parent. It is then focused and its text selected, so typing replaces
      // any prefilled custom text.
      var tb = (TextBox)this.flyoutAvailableControl.Template.FindName("textBoxAvailableMessage", this.flyoutAvailableControl);
      tb.Focus();
      tb.SelectAll();
    }

    /*
    * Handler for when custom test enter button is pressed
    */
    private async void textBoxAvailableMessage_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Return sends the typed text as the Available message, and Escape only hides the text box
      // while leaving the menu open. Other keys pass through untouched.
      if (e.Key == Key.Return)
      {
        this.CloseMenu();

        var selectedText = (sender as TextBox).Text;
        // Writes the backing field directly, without a change notification. OpenMenu later raises
        // AvailableCustomText when the menu is next shown.
        this.availableCustomText = selectedText;

        TeamSIPHelper.PresenceHelper.ReturnCode ret = await applicationBase.PresenceHandler.SetPEPStatusAsync((int) TeamSIPBackendDAL.PresenceState.Available, selectedText, TeamSIPHelper.PresenceHelper.StateSource.TSIPMenu);
      }
      //escape key on custom text entry
      else if (e.Key == Key.Escape)
      {
        this.AvailableCustomTextBoxVisible = false;
      }

    }

    private async void btnSetAvailableMessage_Click(object sender, RoutedEventArgs e)
    {
      this.CloseMenu();
      // Sends the AvailableCustomText property value, not the text box's Text, with the Available
      // state.
      TeamSIPHelper.PresenceHelper.ReturnCode ret = await applicationBase.PresenceHandler.SetPEPStatusAsync((int) TeamSIPBackendDAL.PresenceState.Available, AvailableCustomText, TeamSIPHelper.PresenceHelper.StateSource.TSIPMenu);
    }
    #endregion



    /************
    * AWAY
    ***********/

    ObservableCollection<DTO.PresenceMenuItem>
      submenuAwayItems = new ObservableCollection<DTO.PresenceMenuItem>();
    /// <summary>
    /// Same single collection instance for the Away flyout's presets.
    /// </summary>
    public ObservableCollection<DTO.PresenceMenuItem>
      SubmenuAwayItems { get { return this.submenuAwayItems; } }

    #region MenuAway property and event

    bool showMenuAway;
    /// <summary>
    /// Opens or closes the Away flyout. Opening it closes the Available and DND flyouts.
    /// </summary>
    public bool ShowMenuAway
    {
      get
      {
        return showMenuAway;
      }

      set
      {
        this.showMenuAway = value;
        this.OnPropertyChanged("ShowMenuAway");
      }
    }



    /// <summary>
    /// True only when the status is Away and the current message is blank, mirroring
    /// AvailableActive.
    /// </summary>
    public bool AwayActive
    {
      get
      {
        return string.IsNullOrWhiteSpace(applicationBase.PresenceHandler.CurrentPEPStatusMessage) && applicationBase.PresenceHandler.CurrentPEPStatus == (int) TeamSIPBackendDAL.PresenceState.Away;
      }
    }

    double subMenuAwayHeight = 0;
    /// <summary>
    /// Kept in step by AddAwaySubmenuItem as 30 units per item plus one extra row.
    /// </summary>
    public double SubMenuAwayHeight
    {
      get
      {
        return subMenuAwayHeight;
      }

      set
      {
        this.subMenuAwayHeight = value;
        this.OnPropertyChanged("SubMenuAwayHeight");
      }
    }

    bool awayCustomTextBoxVisible;
    public bool AwayCustomTextBoxVisible
    {
      get
      {
        return awayCustomTextBoxVisible;
      }

      set
      {
        this.awayCustomTextBoxVisible = value;
        this.OnPropertyChanged("AwayCustomTextBoxVisible");
      }
    }

    /// <summary>
    /// Custom message for Away. It is prefilled by OpenMenu when the current Away message matches
    /// no preset.
    /// </summary>
    string awayCustomText;
    public string AwayCustomText
    {
      get
      {
        return awayCustomText;
      }

      set
      {
        this.awayCustomText = value;
        this.OnPropertyChanged("AwayCustomText");
      }
    }

    /// <summary>
    /// True when the Away custom text is not blank, equals the current message exactly and the
    /// status is Away.
    /// </summary>
    public bool AwayCustomTextActive
    {
      get
      {
        return !string.IsNullOrWhiteSpace(awayCustomText) && applicationBase.PresenceHandler.CurrentPEPStatusMessage == awayCustomText && applicationBase.PresenceHandler.CurrentPEPStatus == (int) TeamSIPBackendDAL.PresenceState.Away;
      }
    }

    /// <summary>
    /// Same two-click behaviour as the Available entry, using the Away flyout and an empty-message
    /// Away status on the second click.
    /// </summary>
    private async void menuAway_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (!showMenuAway)
      {
        this.AvailableCustomTextBoxVisible = false;
        this.DndCustomTextBoxVisible = false;
        this.ShowMenuAvailable = false;
        this.ShowMenuDnd = false;
        this.ShowMenuAway = true;
      }
      else
      {
        this.CloseMenu();
        TeamSIPHelper.PresenceHelper.ReturnCode ret = await applicationBase.PresenceHandler.SetPEPStatusAsync((int) TeamSIPBackendDAL.PresenceState.Away, string.Empty, TeamSIPHelper.PresenceHelper.StateSource.TSIPMenu);
      }
      e.Handled = true;
    }

    private async void submenuAway_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      Grid grid = (Grid)sender;
      // The Grid's Tag must hold a PresenceMenuItem; a null Tag skips the status change.
      DTO.PresenceMenuItem presenceMenuItem = (DTO.PresenceMenuItem)grid.Tag;

      if (presenceMenuItem != null)
      {
        this.CloseMenu();
        this.DeactivateAllMenuItems();
        presenceMenuItem.Active = true;
        TeamSIPHelper.PresenceHelper.ReturnCode ret = await applicationBase.PresenceHandler.SetPEPStatusAsync((int) TeamSIPBackendDAL.PresenceState.Away, presenceMenuItem.Label, TeamSIPHelper.PresenceHelper.StateSource.TSIPMenu);
      }
    }

    /*
    * Handler for the clicking the show custom textbox text
    */
    private void submenuAwayCustomMessage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      AwayCustomTextBoxVisible = true;
      // Finds the Away text box through the Away flyout's template, then focuses it and selects
      // all of its text.
      var tb = (TextBox)this.flyoutAwayControl.Template.FindName("textBoxAwayMessage", this.flyoutAwayControl);
      tb.Focus();
      tb.SelectAll();
    }

    /*
    * Handler for when custom test enter button is pressed
    */
    private async void textBoxAwayMessage_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return)
      {
        this.CloseMenu();

        var selectedText = (sender as TextBox).Text;
        // Stored in the backing field without a notification, as in the Available handler.
        this.awayCustomText = selectedText;

        TeamSIPHelper.PresenceHelper.ReturnCode ret = await applicationBase.PresenceHandler.SetPEPStatusAsync((int) TeamSIPBackendDAL.PresenceState.Away, selectedText, TeamSIPHelper.PresenceHelper.StateSource.TSIPMenu);
      }
      //escape key on custom text entry
      else if (e.Key == Key.Escape)
      {
        this.AwayCustomTextBoxVisible = false;
      }
    }

    private async void btnSetAwayMessage_Click(object sender, RoutedEventArgs e)
    {
      this.CloseMenu();
      // Sends the AwayCustomText property value with the Away state.
      TeamSIPHelper.PresenceHelper.ReturnCode ret = await applicationBase.PresenceHandler.SetPEPStatusAsync((int) TeamSIPBackendDAL.PresenceState.Away, AwayCustomText, TeamSIPHelper.PresenceHelper.StateSource.TSIPMenu);
    }

    #endregion



    /************
    * DND
    ***********/

    ObservableCollection<DTO.PresenceMenuItem>
      submenuDndItems = new ObservableCollection<DTO.PresenceMenuItem>();
    /// <summary>
    /// Same single collection instance for the DND flyout's presets.
    /// </summary>
    public ObservableCollection<DTO.PresenceMenuItem>
      SubmenuDndItems { get { return this.submenuDndItems; } }


    #region MenuDnd property and event

    bool showMenuDnd;
    /// <summary>
    /// Opens or closes the DND flyout. Opening it closes the other two flyouts.
    /// </summary>
    public bool ShowMenuDnd
    {
      get
      {
        return showMenuDnd;
      }

      set
      {
        this.showMenuDnd = value;
        this.OnPropertyChanged("ShowMenuDnd");
      }
    }


    bool dndActive = false;
    /// <summary>
    /// Unlike AvailableActive and AwayActive, this is a stored flag that is not derived from the
    /// presence handler; it changes only through its setter.
    /// </summary>
    public bool DndActive
    {
      get
      {
        return dndActive;
      }

      set
      {
        this.dndActive = value;
        this.OnPropertyChanged("DndActive");
      }
    }

    double subMenuDndHeight = 0;
    /// <summary>
    /// Kept in step by AddDndSubmenuItem as 30 units per item plus one extra row.
    /// </summary>
    public double SubMenuDndHeight
    {
      get
      {
        return subMenuDndHeight;
      }

      set
      {
        this.subMenuDndHeight = value;
        this.OnPropertyChanged("SubMenuDndHeight");
      }
    }

    bool dndCustomTextBoxVisible;
    public bool DndCustomTextBoxVisible
    {
      get
      {
        return dndCustomTextBoxVisible;
      }

      set
      {
        this.dndCustomTextBoxVisible = value;
        this.OnPropertyChanged("DndCustomTextBoxVisible");
      }
    }

    string dndCustomText;
    public string DndCustomText
    {
      get
      {
        return dndCustomText;
      }

      set
      {
        this.dndCustomText = value;
        this.OnPropertyChanged("DndCustomText");
      }
    }

    /// <summary>
    /// True when the DND custom text is not blank, equals the current message exactly and the
    /// status is DND.
    /// </summary>
    public bool DndCustomTextActive
    {
      get
      {
        return !string.IsNullOrWhiteSpace(dndCustomText) && applicationBase.PresenceHandler.CurrentPEPStatusMessage == dndCustomText && applicationBase.PresenceHandler.CurrentPEPStatus == (int) TeamSIPBackendDAL.PresenceState.DND;
      }
    }

    /// <summary>
    /// Same two-click behaviour as the other top-level entries, using the DND flyout and an
    /// empty-message DND status on the second click.
    /// </summary>
    private async void menuDnd_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (!showMenuDnd)
      {
        this.AvailableCustomTextBoxVisible = false;
        this.AwayCustomTextBoxVisible = false;
        this.ShowMenuAvailable = false;
        this.ShowMenuAway = false;
        this.ShowMenuDnd = true;
      }
      else
      {
        this.CloseMenu();
        TeamSIPHelper.PresenceHelper.ReturnCode ret = await applicationBase.PresenceHandler.SetPEPStatusAsync((int) TeamSIPBackendDAL.PresenceState.DND, string.Empty, TeamSIPHelper.PresenceHelper.StateSource.TSIPMenu);
      }
      e.Handled = true;
    }

    private async void submenuDnd_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      Grid grid = (Grid)sender;
      // The Grid's Tag must hold a PresenceMenuItem; a null Tag skips the status change.
      DTO.PresenceMenuItem presenceMenuItem = (DTO.PresenceMenuItem)grid.Tag;

      if (presenceMenuItem != null)
      {
        this.CloseMenu();
        this.DeactivateAllMenuItems();
        presenceMenuItem.Active = true;
        TeamSIPHelper.PresenceHelper.ReturnCode ret = await applicationBase.PresenceHandler.SetPEPStatusAsync((int) TeamSIPBackendDAL.PresenceState.DND, presenceMenuItem.Label, TeamSIPHelper.PresenceHelper.StateSource.TSIPMenu);
      }
    }



    /*
    * Handler for the clicking the show custom textbox text
    */
    private void submenuDndCustomMessage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      DndCustomTextBoxVisible = true;
      // Finds the DND text box through the DND flyout's template, then focuses it and selects all
      // of its text.
      var tb = (TextBox)this.flyoutDndControl.Template.FindName("textBoxDndMessage", this.flyoutDndControl);
      tb.Focus();
      tb.SelectAll();
    }

    /*
    * Handler for when custom test enter button is pressed
    */
    private async void textBoxDndMessage_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return)
      {
        this.CloseMenu();

        var selectedText = (sender as TextBox).Text;
        // Stored in the backing field without a notification, as in the other two states.
        this.dndCustomText = selectedText;

        TeamSIPHelper.PresenceHelper.ReturnCode ret = await applicationBase.PresenceHandler.SetPEPStatusAsync((int) TeamSIPBackendDAL.PresenceState.DND, selectedText, TeamSIPHelper.PresenceHelper.StateSource.TSIPMenu);
      }
      //escape key on custom text entry
      else if (e.Key == Key.Escape)
      {
        this.DndCustomTextBoxVisible = false;
      }

    }

    private async void btnSetDndMessage_Click(object sender, RoutedEventArgs e)
    {
      this.CloseMenu();
      // Sends the DndCustomText property value with the DND state.
      TeamSIPHelper.PresenceHelper.ReturnCode ret = await applicationBase.PresenceHandler.SetPEPStatusAsync((int) TeamSIPBackendDAL.PresenceState.DND, DndCustomText, TeamSIPHelper.PresenceHelper.StateSource.TSIPMenu);

    }
    #endregion

    /*
     * Opens the menu
     */
    public void OpenMenu()
    {
      // Must be called to show the menu; it also brings the control's flags in line with the
      // presence handler's current status.
      this.Visibility = Visibility.Visible;

      bool foundMatch;
      // Only the current state's custom text is touched, and any other status value copies
      // nothing. Presets are never blank, so a blank message never matches one and is always
      // copied. For example, status Away with message "Back at 3" and presets ["Lunch"] sets
      // AwayCustomText to "Back at 3".
      switch (applicationBase.PresenceHandler.CurrentPEPStatus)
      {
        case (int) TeamSIPBackendDAL.PresenceState.Available:
          foundMatch = false;
          foreach (var presenceMenuItem in this.submenuAvailableItems)
          {
            if (presenceMenuItem.Label == applicationBase.PresenceHandler.CurrentPEPStatusMessage)
            {
              foundMatch = true;
              break;
            }
          }

          if (!foundMatch)
          {
            AvailableCustomText = applicationBase.PresenceHandler.CurrentPEPStatusMessage;
          }
          break;
        case (int) TeamSIPBackendDAL.PresenceState.Away:
          foundMatch = false;
          foreach (var presenceMenuItem in this.submenuAwayItems)
          {
            if (presenceMenuItem.Label == applicationBase.PresenceHandler.CurrentPEPStatusMessage)
            {
              foundMatch = true;
              break;
            }
          }

          if (!foundMatch)
          {
            AwayCustomText = applicationBase.PresenceHandler.CurrentPEPStatusMessage;
          }
          break;
        case (int) TeamSIPBackendDAL.PresenceState.DND:
          foundMatch = false;
          foreach (var presenceMenuItem in this.submenuDndItems)
          {
            if (presenceMenuItem.Label == applicationBase.PresenceHandler.CurrentPEPStatusMessage)
            {
              foundMatch = true;
              break;
            }
          }

          if (!foundMatch)
          {
            DndCustomText = applicationBase.PresenceHandler.CurrentPEPStatusMessage;
          }
          break;
      }

      //available
      this.OnPropertyChanged("AvailableCustomTextActive");
      // The computed getters have no setters, so naming them here makes bindings re-read them
      // against the current status.
      this.OnPropertyChanged("AvailableCustomText");
      this.OnPropertyChanged("AvailableActive");
      foreach (var submenuItem in this.submenuAvailableItems)
      {
        // Each preset appears in all three lists, but only the copy in the list for the current
        // state can become active. Its label must equal the message exactly.
        submenuItem.Active = (applicationBase.PresenceHandler.CurrentPEPStatusMessage == submenuItem.Label && applicationBase.PresenceHandler.CurrentPEPStatus == (int) TeamSIPBackendDAL.PresenceState.Available);
      }

      //away
      this.OnPropertyChanged("AwayCustomTextActive");
      this.OnPropertyChanged("AwayCustomText");
      this.OnPropertyChanged("AwayActive");
      foreach (var submenuItem in this.submenuAwayItems)
      {
        // The same rule applied to the Away list: active only when the label equals the message
        // and the status is Away.
        submenuItem.Active = (applicationBase.PresenceHandler.CurrentPEPStatusMessage == submenuItem.Label && applicationBase.PresenceHandler.CurrentPEPStatus == (int) TeamSIPBackendDAL.PresenceState.Away);
      }

      //dnd
      this.OnPropertyChanged("DndCustomTextActive");
      this.OnPropertyChanged("DndCustomText");
      this.OnPropertyChanged("DndActive");
      foreach (var submenuItem in this.submenuDndItems)
      {
        // The same rule applied to the DND list: active only when the label equals the message and
        // the status is DND.
        submenuItem.Active = (applicationBase.PresenceHandler.CurrentPEPStatusMessage == submenuItem.Label && applicationBase.PresenceHandler.CurrentPEPStatus == (int) TeamSIPBackendDAL.PresenceState.DND);
      }
    }

    /*
     * Close the menu...
     */
    public void CloseMenu()
    {
      // Hides all flyouts and collapses the whole control, then hides all three text boxes so none
      // is still showing when the menu reopens.
      this.ShowMenuAvailable = false;
      this.ShowMenuAway = false;
      this.ShowMenuDnd = false;
      this.Visibility = Visibility.Collapsed;

      this.AvailableCustomTextBoxVisible = false;
      this.AwayCustomTextBoxVisible = false;
      this.DndCustomTextBoxVisible = false;
    }

    private void theWholeAreaOfScreen_MouseDown(object sender, MouseButtonEventArgs e)
    {
      // A mouse-down on this area closes the menu and is marked handled so it does not reach
      // ordinary handlers further along the route.
      this.CloseMenu();
      e.Handled = true;
    }

    bool xmppConnected;
    /// <summary>
    /// Bindable mirror of the XMPP connection state, set by the connect and disconnect handlers.
    /// </summary>
    public bool XMPPConnected
    {
      get
      {
        return this.xmppConnected;
      }
      set
      {
        this.xmppConnected = value;
        this.OnPropertyChanged("XMPPConnected");
      }
    }

    bool httpConnected;
    /// <summary>
    /// Bindable mirror of the web-service connection state. Only the WebserviceConnected handler
    /// sets it, and only to true.
    /// </summary>
    public bool HTTPConnected
    {
      get
      {
        return this.httpConnected;
      }
      set
      {
        this.httpConnected = value;
        this.OnPropertyChanged("HTTPConnected");
      }
    }

    private void btnHttpReconnect_MouseDown(object sender, MouseButtonEventArgs e)
    {
    }

    private async void btnXmppReconnect_MouseDown(object sender, MouseButtonEventArgs e)
    {
    }
  }
}
