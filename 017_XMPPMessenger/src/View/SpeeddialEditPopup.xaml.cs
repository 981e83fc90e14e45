/*
 * Provides an edit panel for one Kurzwahl entry. The host passes the entry in through SetData and
 * the user edits it through SpeeddialEditPopupViewModel. OK, Return, Cancel and Escape close the
 * panel by setting Visibility to Hidden, not by removing it. On OK the view model applies the
 * edits, the entry saves itself, and OkButtonClick reports the saved entry with the previous one,
 * or with null when the entry started empty.
 */
using log4net;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using XMPPMessenger.Model;
using XMPPMessenger.ViewModel;
using XMPPMessenger.Tools;

namespace XMPPMessenger.View
{
    /// <summary>
    /// Interaction logic for SpeeddialEditPopup.xaml
    /// </summary>
    public partial class SpeeddialEditPopup : UserControl, INotifyPropertyChanged
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBase applicationBase;

        public SpeeddialEditPopupViewModel ViewModel { get; set; }

        public event SpeedialEditOkEventHandler OkButtonClick;

        public SpeeddialEditPopup()
        {
            this.applicationBase = ((App)App.Current).ApplicationBase;
            // The view model is created before InitializeComponent, so it already exists when the
            // markup's elements are built.
            this.ViewModel = new SpeeddialEditPopupViewModel(this.applicationBase);
            InitializeComponent();
        }

        /// <summary>
        /// Must be called before OK is handled, because HandleOkAsync reads ViewModel.Speeddial
        /// without a null check.
        /// </summary>
        public void SetData(Kurzwahl speeddial)
        {
            this.ViewModel.Speeddial = speeddial;
        }

        private async Task HandleOkAsync()
        {
            // -
            // Close popup
            // -
            this.Visibility = Visibility.Hidden;

            // -
            // Remember whether this is a new speeddial
            // -
            bool isNewSpeeddial = false;
            // This is checked before UpdateSpeeddialAsync so that the flag reflects the entry as
            // it was when the popup opened. The flag later decides whether the event carries
            // OldSpeeddial or null.
            if (this.ViewModel.Speeddial.IsEmpty())
            {
                isNewSpeeddial = true;
            }

            // -
            // Update and save speeddial
            // -
            await this.ViewModel.UpdateSpeeddialAsync();
            // Saving comes after the update, so the stored entry holds the edited values.
            await this.ViewModel.Speeddial.SaveAsync();

            // -
            // Fire OK event with new and old speeddial
            // -
            if (this.OkButtonClick != null)
            {
                this.OkButtonClick(this, new SpeedialEditOkEventArgs(this.ViewModel.Speeddial, isNewSpeeddial ? null : this.ViewModel.OldSpeeddial));
            }
        }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            await HandleOkAsync();
        }

        /// <summary>
        /// Only hides the panel: nothing is saved and OkButtonClick is not raised.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// PreviewKeyDown tunnels down from this control, so Return and Escape are caught here
        /// before a child field can handle them.
        /// </summary>
        private async void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Moving focus to the OK button takes it off any edit field first. Bindings that
                // push their value on focus loss then update the view model before the save.
                this.btnOk.Focus();
                await HandleOkAsync();
            }
            else if (e.Key == Key.Escape)
            {
                this.Visibility = Visibility.Hidden;
                e.Handled = true;
            }
        }
    }
}
