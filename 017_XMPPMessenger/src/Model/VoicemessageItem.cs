/*
 * Holds one voicemail entry for the timeline: caller and queue details, duration, message number,
 * whether it is new, and the path of its file.
 */
namespace XMPPMessenger.Model
{
    public class VoicemessageItem : TimelineItem
    {
        public int Id { get; set; }
        public int Duration { get; set; }
        public int MsgNum { get; set; }
        public int QueueID { get; set; }
        public string CallerID { get; set; }
        public string CallerName { get; set; }
        public string CallerNumber { get; set; }
        public string QueueName { get; set; }
        public string EstimatedEmail { get; set; }
        public string EstimatedFullNumber { get; set; }
        public bool NewMessage { get; set; }
        public string Filepath { get; set; }
    }
}
