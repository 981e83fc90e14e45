/*
 * Contract for starting the download of a voice message by its id.
 */
namespace XMPPMessenger.Model
{
    public interface IVoicemessageHandler
    {
        void StartDownloadVoicemessage(long voicemessageId);
    }
}
