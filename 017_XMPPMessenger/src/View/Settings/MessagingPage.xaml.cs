/*
 * Code-behind for a XAML resource dictionary; the constructor only loads the dictionary's markup.
 */
using System.Windows;

namespace XMPPMessenger.View.Settings
{
    /// <summary>
    /// Interaktionslogik für MessagingPage.xaml
    /// </summary>
    public partial class MessagingPage : ResourceDictionary
    {
        public MessagingPage()
        {
            InitializeComponent();
        }
    }
}
