/*
 * Code-behind for the voice message timeline item: after the media player plays a message, it
 * reports that message as read to the web service.
 */
using Concentus.Oggfile;
using NAudio.Utils;
using NAudio.Wave;
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using XMPPMessenger.Model;
using XMPPMessenger.UserControls;

namespace XMPPMessenger.View.Timeline
{
    /// <summary>
    /// Interaktionslogik für VoicemessageItem.xaml
    /// </summary>
    public partial class VoicemessageItem : ResourceDictionary
    {
        public VoicemessageItem()
        {
            InitializeComponent();
        }

        private async void OnPlayMedia(object sender, AllInOneMediaPlayerEventArgs e)
        {
            // change isRead property after playing
            var VoicemessageId = Convert.ToInt64(e.Tag);

            // The player's Tag carries the voice message id. The call uses the application's
            // shutdown cancellation token, so the request is cancelled when the application shuts
            // down.
            await ((App)Application.Current)?.Container.GetInstance<IWebservice>().SetVoicemessageReadAsync(VoicemessageId,
                true,
                ((App)Application.Current).ApplicationBase.ApplicationShutdowncancellationToken,
                false);
        }
    }
}
