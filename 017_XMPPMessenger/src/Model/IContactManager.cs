/*
 * Contract for contacts: loading a repository, running post-login tasks, finding a contact from a
 * name, number and Jid, and matching history or voice message items to a contact.
 */
using System.Threading.Tasks;
using TeamSIPHelper;

namespace XMPPMessenger.Model
{
    public interface IContactManager
    {
        bool RepositoryLoaded();
        Task DoPostLoginTasks();
        Task LoadContactRepositoryAsync();
        Task<ContactInfo> FindContactAsync(string name, string number, Jid jid);
        bool Matches(CallHistoryItem callHistoryItem, Kontakt kontakt);
        bool Matches(VoicemessageItem voicemessageItem, Kontakt kontakt);
    }
}
