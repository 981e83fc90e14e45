/*
 * Carry no data; they only signal an app button or text click.
 */
using System;

namespace XMPPMessenger.Model.Events
{
    public class AppButtonClickedEventArgs : EventArgs
    {
    }

    public class AppTextClickedEventArgs : EventArgs
    {
    }
}
