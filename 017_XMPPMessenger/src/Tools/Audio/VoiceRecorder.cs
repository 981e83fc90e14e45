/*
 * Records from wave-in device 0 straight into a WAV file at a fixed path, using WaveInEvent's
 * default format, and stops on its own once about 30 seconds of audio has been written. The
 * constructor attaches both handlers once. StartRecording opens a new writer each time, and the
 * RecordingStopped handler disposes it, so StopRecording only has to ask the device to stop.
 */
using NAudio.Wave;
using System;
using System.Runtime.ExceptionServices;

namespace XMPPMessenger.Tools.Audio
{
    public class VoiceRecorder
    {
        WaveFileWriter writer;
        WaveInEvent waveIn = new WaveInEvent();

        public VoiceRecorder()
        {
            waveIn.DataAvailable += new EventHandler<WaveInEventArgs>(DataAvailable);
            waveIn.RecordingStopped += new EventHandler<StoppedEventArgs>(RecordingStopped);
        }

        public void StartRecording()
        {
            string filename = @"C:\tmp\recorded.wav";
            writer = new WaveFileWriter(filename, waveIn.WaveFormat);
            waveIn.DeviceNumber = 0;
            waveIn.StartRecording();
        }

        public void StopRecording()
        {
            waveIn.StopRecording();
        }

        private void DataAvailable(object sender, WaveInEventArgs e)
        {
            writer.Write(e.Buffer, 0, e.BytesRecorded);
            // AverageBytesPerSecond times 30 is the byte count of 30 seconds of audio in the
            // device's format.
            if (writer.Position > waveIn.WaveFormat.AverageBytesPerSecond * 30)
            {
                waveIn.StopRecording();
            }
        }

        private void RecordingStopped(object sender, NAudio.Wave.StoppedEventArgs e)
        {
            writer?.Dispose();
            writer = null;
        }
    }
}
