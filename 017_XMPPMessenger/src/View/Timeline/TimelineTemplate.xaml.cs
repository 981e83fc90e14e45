using System.Windows;
using System.Windows.Controls;
using XMPPMessenger.Tools;
using XMPPMessenger.UserControls;

namespace XMPPMessenger.View.Timeline
{
    //When using partial keyword the namespace and the classname have to match the defintion in the xaml file!
    /// <summary>
    /// Interaktionslogik für TimelineTemplate.xaml
    /// </summary>
    public partial class TimelineTemplate : ResourceDictionary
    {
        public TimelineTemplate()
        {
            this.InitializeComponent();
        }

        private void timelineView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // user scroll event : load more past messages
            if (sender is ScrollViewer scrollViewer)
            {
                // Only scrolls that come from this viewer, reach the very top and move upward
                // count; without these checks the initial layout or a nested scroller could
                // trigger a load.
                if (e.Source == scrollViewer && scrollViewer.VerticalOffset == 0 && scrollViewer.ScrollableHeight > 0 && e.VerticalChange < 0)
                {
                    // The loader lives on the enclosing chat control, so a missing parent just
                    // skips loading.
                    TimelineChat timelineChat = Utils.FindParentOfType<TimelineChat>(scrollViewer);
                    if (timelineChat != null)
                    {
                        timelineChat.LoadNextChunkOfMessages(scrollViewer);
                    }
                }
            }   
        }
    }
}
