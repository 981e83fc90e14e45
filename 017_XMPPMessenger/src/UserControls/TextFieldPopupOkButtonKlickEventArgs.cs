using System;

namespace XMPPMessenger.UserControls
{
    /// <summary>
    /// Event data of a popup's OK button.
    /// </summary>
    public class TextFieldPopupOkButtonKlickEventArgs : EventArgs
    {
    }
}
