using System;

namespace XMPPMessenger.Tools.Audio
{
    /// <summary>
    /// Time recorded so far, reported each second while recording.
    /// </summary>
    public class OpusTimerEventArgs : EventArgs
    {
        public TimeSpan RecordingTime { get; }

        public OpusTimerEventArgs(TimeSpan recordingTime)
        {
            RecordingTime = recordingTime;
        }
    }
}
