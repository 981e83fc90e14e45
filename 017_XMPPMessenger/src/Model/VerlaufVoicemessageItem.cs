/*
 * Builds a history entry for a voicemail by copying fields from a VoicemessageItem. It takes the
 * display name and number from the parsed caller ID and uses the sent time as the entry timestamp.
 * The action is always set to voicemail.
 */
using System;

namespace XMPPMessenger.Model
{
    public class VerlaufVoicemessageItem : VerlaufItem
    {
        public VerlaufVoicemessageItem(VoicemessageItem voicemessageItem)
        {
            Id = voicemessageItem.Id;
            Duration = voicemessageItem.Duration;
            MsgNum = voicemessageItem.MsgNum;
            QueueID = voicemessageItem.QueueID;
            Timestamp = voicemessageItem.SentTime;
            // Uses the first element of the parsed caller ID pair as Name, while the second
            // element later fills Nummer, so the caller ID is parsed twice.
            Name = Tools.Utils.ParseVoicemailCallerId(voicemessageItem.CallerID).Item1;
            QueueName = voicemessageItem.QueueName;
            EstimatedEmail = voicemessageItem.EstimatedEmail;
            EstimatedFullNumber = voicemessageItem.EstimatedFullNumber;
            // Keeps the unparsed caller ID next to the name and number taken from it.
            CallerID = voicemessageItem.CallerID;
            Nummer = Tools.Utils.ParseVoicemailCallerId(voicemessageItem.CallerID).Item2;
            NewMessage = voicemessageItem.NewMessage;
            Action = VerlaufItem.ActionType.Voicemail;
        }

        public int Id { get; set; }
        public int Duration { get; set; }
        public int MsgNum { get; set; }
        public int QueueID { get; set; }
        public string QueueName { get; set; }
        public string Nummer { get; set; }
        public string CallerID { get; set; }
        public string EstimatedEmail { get; set; }
        public string EstimatedFullNumber { get; set; }
        public bool NewMessage { get; set; }
    }
}
