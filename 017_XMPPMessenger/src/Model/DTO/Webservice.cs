using System.Collections.Generic;

namespace XMPPMessenger.Model.DTO
{
    /// <summary>
    /// A participant of the company as the web service finds it by number.
    /// </summary>
    public class Participant
    {
        public string Email { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Jid { get; set; }
        public List<ParticipantNumber> Numbers { get; set; } = new List<ParticipantNumber>();
    }

    public class ParticipantNumber
    {
        public string Number { get; set; }
        /// <summary>
        /// The web service's number type as its raw value.
        /// </summary>
        public int Type { get; set; }
    }

    /// <summary>
    /// Login data for chat and phone, handed out by the web service after the login.
    /// </summary>
    public class AuthInfo
    {
        public string DisplayName { get; set; }
        public string ImServer { get; set; }
        public string ImUserName { get; set; }
        public string ImPassword { get; set; }
        public string SipServer { get; set; }
        public string SipUsername { get; set; }
        public string SipPassword { get; set; }
        public string WsUrl { get; set; }
        public string Context { get; set; }
        public string AttachmentServer { get; set; }
    }
}
