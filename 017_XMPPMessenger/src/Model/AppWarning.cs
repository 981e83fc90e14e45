/*
 * Warning message type that hands its text and destruct mode to the base.
 */
namespace XMPPMessenger.Model
{
    public class AppWarning : AppInformationBase
    {
        public AppWarning(string text, AppInformationManager.AppInformationDestructMode destructMode) : base(text, destructMode) { }
    }
}
