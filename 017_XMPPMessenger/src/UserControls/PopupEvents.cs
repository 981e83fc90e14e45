/*
 * Delegate signature for handlers receiving a sender and TextFieldPopupOkButtonKlickEventArgs.
 */
namespace XMPPMessenger.UserControls
{
    public delegate void TextFieldPopupOkButtonKlickEventHandler(object sender, TextFieldPopupOkButtonKlickEventArgs e);
}
