/*
 * Code-behind for the history list resources. A click on a list entry reads the VerlaufItem from
 * the clicked Grid's Tag and hands it to the VerlaufPage currently shown in the hosting
 * MainWindow. The casts assume that window and page types.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using XMPPMessenger.Dictionaries;
using XMPPMessenger.Model;
using XMPPMessenger.View;

namespace XMPPMessenger.Dictionaries
{
    public partial class VerlaufResources : ResourceDictionary
    {
        public VerlaufResources()
        {
            InitializeComponent();
        }

        // Klick-Event von der Verlaufsliste im VerlaufPage.xaml
        private void verlaufListEntry_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid grid = (Grid)sender;
            var item = (VerlaufItem)((Grid)sender).Tag;
            MainWindow window = (MainWindow)Window.GetWindow(grid);
            VerlaufPage page = (VerlaufPage)window.CurrentPage;
            page.VerlaufItemClicked(item);
        }
    }
}
