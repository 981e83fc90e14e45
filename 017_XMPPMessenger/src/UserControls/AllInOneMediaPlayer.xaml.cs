using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using TeamSIPUtilities;
using XMPPMessenger.Model;

namespace XMPPMessenger.UserControls
{
    /// <summary>
    /// Interaction logic for AllInOneMediaPlayer.xaml: plays a voice message file. Tag holds the
    /// voice message id; a file not yet on disk is downloaded when the player is shown.
    /// </summary>
    public partial class AllInOneMediaPlayer : UserControl
    {
        public static readonly DependencyProperty FilepathProperty = DependencyProperty.Register("Filepath", typeof(string), typeof(AllInOneMediaPlayer), new PropertyMetadata(null));

        public string Filepath
        {
            get { return (string)GetValue(FilepathProperty); }
            set { SetValue(FilepathProperty, value); }
        }

        /// <summary>
        /// Raised when playing starts.
        /// </summary>
        public event AllInOneMediaPlayerEventHandler PlayMedia;

        public AllInOneMediaPlayer()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(Filepath) && !File.Exists(Filepath) && Tag != null)
                ((App)Application.Current)?.Container.GetInstance<IVoicemessageHandler>().StartDownloadVoicemessage(Convert.ToInt64(Tag));
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Filepath) || !File.Exists(Filepath))
                return;
            AudioTools.PlayWavAsync(Filepath);
            PlayMedia?.Invoke(this, new AllInOneMediaPlayerEventArgs { Filepath = Filepath, Tag = Tag });
        }
    }
}
