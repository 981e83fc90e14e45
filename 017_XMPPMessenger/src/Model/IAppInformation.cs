/*
 * Contract for an information item with text, a creation time and a destruct mode.
 */
using System;

namespace XMPPMessenger.Model
{
    public interface IAppInformation
    {
        string Text { get; set; }
        DateTime CreationTime { get; set; }
        AppInformationManager.AppInformationDestructMode DestructMode { get; set; }
    }
}
