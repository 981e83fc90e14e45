/*
 * Captures 48000 Hz 16-bit mono PCM from a wave-in device into memory and reports elapsed time
 * once per second through the callback given to the constructor. StartRecording must come before
 * StopRecording, which raises a flag and waits on a shared event until the capture callback has
 * stored one more buffer, then tears the device down and returns the bytes. WriteOpusFile encodes
 * those bytes into an Ogg Opus file. The static Play and DecodeOpusFile decode Ogg Opus back to
 * the same PCM format, either to play it or to write a .wav beside the source. Helper methods
 * convert between little-endian byte pairs and 16-bit samples.
 */
using Concentus.Enums;
using Concentus.Oggfile;
using Concentus.Structs;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace XMPPMessenger.Tools.Audio
{
    public class OpusRecorder
    {
        /// <summary>
        /// Signature of the elapsed-time callback raised from Timer_Tick.
        /// </summary>
        public delegate void OpusTimerEventHandler(object sender, OpusTimerEventArgs e);

        private WaveInEvent waveIn;
        /// <summary>
        /// Set by StopRecording and read in WaveIn_DataAvailable, which then detaches itself and
        /// signals stopRecordingEvent.
        /// </summary>
        private bool stopRecording;
        /// <summary>
        /// Holds the raw PCM of the current recording; StartRecording replaces it, and
        /// StopRecording disposes it only when not cancelling.
        /// </summary>
        private MemoryStream recordingOutput;

        private DateTime startTime;
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static, so every OpusRecorder instance shares it; being manual-reset, it stays signalled
        /// until the next StartRecording resets it.
        /// </summary>
        private static EventWaitHandle stopRecordingEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

        /// <summary>
        /// Created on the first StartRecording and reused; as a DispatcherTimer, its Tick runs on
        /// the dispatcher of the thread that created it.
        /// </summary>
        private DispatcherTimer timer;
        private event OpusTimerEventHandler timerEvt;

        public OpusRecorder(OpusTimerEventHandler timerEvt)
        {
            this.timerEvt = timerEvt;
        }
        public void StartRecording(int deviceNumber)
        {
            try
            {
                stopRecording = false;
                // Reset before capture starts so the wait in StopRecording blocks for this
                // session's last buffer instead of returning at once from an earlier stop.
                stopRecordingEvent.Reset();
                startTime = DateTime.Now;

                recordingOutput = new MemoryStream();

                waveIn = new WaveInEvent();
                // At 48000 Hz, 16-bit mono (96000 bytes per second), each 50 ms buffer holds about
                // 4800 bytes.
                waveIn.BufferMilliseconds = 50;
                waveIn.DeviceNumber = deviceNumber;

                waveIn.DataAvailable += WaveIn_DataAvailable;
                // This format has to match the 48000 Hz mono encoder in WriteOpusFile, which reads
                // the bytes as 16-bit little-endian samples.
                waveIn.WaveFormat = new WaveFormat(48000, 16, 1);

                waveIn.StartRecording();
                // The Tick handler is attached only once, so repeated recordings do not stack
                // duplicate handlers.
                if (timer == null)
                {
                    timer = new DispatcherTimer();
                    timer.Interval = TimeSpan.FromMilliseconds(1000);
                    timer.Tick += Timer_Tick;
                }
                timer.Start();
            }
            catch (Exception e)
            {
                // Failures are only logged, so the caller cannot tell from this method whether
                // capture started.
                log.Error("", e);
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Elapsed time counts from startTime, so the third tick reports about 3 seconds.
            TimeSpan span = DateTime.Now - startTime;
            timerEvt?.Invoke(this, new OpusTimerEventArgs(span));
        }

        private void WaveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            try
            {
                // Only BytesRecorded bytes are copied, because the buffer can be longer than its
                // filled part.
                recordingOutput.Write(e.Buffer, 0, e.BytesRecorded);
                // The buffer is stored before the flag is checked, so the chunk arriving after
                // StopRecording is kept.
                if (stopRecording)
                {
                    // Detaching here stops further writes to recordingOutput, which StopRecording
                    // may dispose right after its wait.
                    waveIn.DataAvailable -= WaveIn_DataAvailable;
                    stopRecordingEvent.Set();
                }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
        }

        public byte[] StopRecording(bool cancel)
        {
            try
            {
                // A call without a running recording, such as a second stop, returns null.
                if (waveIn == null)
                {
                    return null;
                }
                stopRecording = true;
                // Waits at most 2 seconds for the capture callback to see the flag; after the
                // timeout it carries on regardless.
                stopRecordingEvent.WaitOne(2000);

                timer.Stop();
                waveIn.StopRecording();
                waveIn.Dispose();
                waveIn = null;
                // Cancelling discards the captured bytes and returns null, the same result as an
                // error.
                if (cancel)
                {
                    return null;
                }
                else
                {
                    // ToArray copies the whole buffer regardless of the stream's position.
                    var output = recordingOutput.ToArray();
                    recordingOutput.Dispose();
                    return output;
                }
            }
            catch (Exception e)
            {
                log.Error("", e);
                return null;
            }
        }

        /// <summary>
        /// Decodes the whole file into memory before playing; playback runs asynchronously, so the
        /// method returns once it starts, and the PlaybackStopped handler disposes the WaveOut.
        /// </summary>
        public static void Play(string filepath, int deviceNumber)
        {
            byte[] decoded = null;
            using (FileStream fileIn = new FileStream(filepath, FileMode.Open))
            {
                using (MemoryStream decodedStream = new MemoryStream())
                {
                    // The decoder is fixed at 48000 Hz mono, the recording format, so its samples
                    // can be played as 16-bit mono PCM.
                    OpusOggReadStream oggIn = new OpusOggReadStream(new OpusDecoder(48000, 1), fileIn);

                    while (oggIn.HasNextPacket)
                    {
                        short[] packet = oggIn.DecodeNextPacket();
                        // Null packets are skipped rather than ending the loop.
                        if (packet != null)
                        {
                            byte[] shortBytes = ShortsToBytes(packet);
                            decodedStream.Write(shortBytes, 0, shortBytes.Length);
                        }
                    }
                    decoded = decodedStream.ToArray();

                }
            }
            // If nothing decoded, the method returns without opening an output device.
            if (decoded == null || decoded.Length == 0)
                return;

            RawSourceWaveStream src = new RawSourceWaveStream(new MemoryStream(decoded), new WaveFormat(48000, 16, 1));
            // A function callback lets WaveOut signal buffer completion without a window.
            WaveOut waveOut = new WaveOut(WaveCallbackInfo.FunctionCallback());
            waveOut.DeviceNumber = deviceNumber;
            waveOut.Init(src);
            waveOut.PlaybackStopped += (s, eventArgs) => 
            {
                waveOut.Dispose();
                return;
            };
            waveOut.Play();
        }

        /// <summary>
        /// Caches the decoded audio as a .wav with the same base name in the same folder, so
        /// C:\a\voice.opus maps to C:\a\voice.wav, and an existing .wav is returned without
        /// decoding.
        /// </summary>
        public static string DecodeOpusFile(string filepath)
        {
            string dir = System.IO.Path.GetDirectoryName(filepath);
            string fileWithoutExt = System.IO.Path.GetFileNameWithoutExtension(filepath);
            string wavfile = dir + "\\" + fileWithoutExt + ".wav";
            if (System.IO.File.Exists(wavfile))
            {
                log.Info("Datei bereits decodiert: " + filepath);
                return wavfile;
            }

            byte[] decoded = null;
            using (FileStream fileIn = new FileStream(filepath, FileMode.Open))
            {
                using (MemoryStream decodedStream = new MemoryStream())
                {
                    OpusOggReadStream oggIn = new OpusOggReadStream(new OpusDecoder(48000, 1), fileIn);

                    while (oggIn.HasNextPacket)
                    {
                        short[] packet = oggIn.DecodeNextPacket();
                        if (packet != null)
                        {
                            byte[] shortBytes = ShortsToBytes(packet);
                            decodedStream.Write(shortBytes, 0, shortBytes.Length);
                        }
                    }
                    decoded = decodedStream.ToArray();

                }
            }
            // When nothing decodes, the .wav path is still returned even though no file was
            // written.
            if (decoded == null || decoded.Length == 0)
                return wavfile;

            // The header describes 48000 Hz 16-bit mono, matching what the decoder produced.
            using (var writer = new WaveFileWriter(wavfile, new WaveFormat(48000, 16, 1)))
            {
                writer.Write(decoded, 0, decoded.Length);
            }
            return wavfile;
        }

        /// <summary>
        /// Encodes raw PCM, as returned by StopRecording, into an Ogg Opus file and overwrites any
        /// existing file; it returns false only for null data, while I/O or encoder errors
        /// propagate.
        /// </summary>
        public bool WriteOpusFile(string filepath, byte[] data)
        {
            if (data == null)
            {
                return false;
            }
            using (FileStream fileOut = new FileStream(filepath, FileMode.Create))
            {
                
                OpusEncoder encoder = new OpusEncoder(48000, 1, OpusApplication.OPUS_APPLICATION_VOIP);
                // VOIP application mode at 16 kbit/s tunes the encoder for speech.
                encoder.Bitrate = 16 * 1000; // bits per second
                OpusTags tags = new OpusTags();
                OpusOggWriteStream oggOut = new OpusOggWriteStream(encoder, fileOut, tags);
                // An odd trailing byte is dropped by BytesToShorts.
                short[] shorts = BytesToShorts(data);
                oggOut.WriteSamples(shorts, 0, shorts.Length);
                // Finish has to run before fileOut is disposed so buffered samples reach the file.
                oggOut.Finish();
            }

            return true;
        }

        /// <summary>
        /// Copies from the input's current position to its end into a new array.
        /// </summary>
        public static byte[] Stream2Byte(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
        #region helper methods
        public void FireAndForget()
        {
        }
        /// <summary>
        /// Null input gives null instead of an exception.
        /// </summary>
        public static short[] BytesToShorts(byte[] input)
        {
            if (input == null)
            {
                return null;
            }
            return BytesToShorts(input, 0, input.Length);
        }

        public static short[] BytesToShorts(byte[] input, int offset, int length)
        {
            // Division rounds down, so 5 bytes give 2 samples and the last byte is ignored.
            short[] processedValues = new short[length / 2];
            for (int i = 0; i < processedValues.Length; i++)
            {
                // Little-endian, low byte first: bytes 0x34, 0x12 give 0x1234, and 0x00, 0xFF give
                // -256 because the shifted high byte is cast to a signed short.
                processedValues[i] = (short)(input[i * 2 + offset]);
                processedValues[i] += (short)(input[i * 2 + 1 + offset] << 8);
            }
            return processedValues;
        }

        public static byte[] ShortsToBytes(short[] input)
        {
            // Converts the whole array; null input throws because input.Length is read.
            return ShortsToBytes(input, 0, input.Length);
        }

        public static byte[] ShortsToBytes(short[] input, int in_offset, int samples)
        {
            byte[] output = new byte[samples * 2];
            ShortsToBytes(input, in_offset, output, 0, samples);
            return output;
        }

        public static void ShortsToBytes(short[] input, int in_offset, byte[] output, int out_offset, int samples)
        {
            for (int i = 0; i < samples; i++)
            {
                // Writes each sample low byte first, mirroring BytesToShorts, so -256 becomes the
                // bytes 0x00, 0xFF.
                output[i * 2 + out_offset] = (byte)(input[i + in_offset] & 0xFF);
                output[i * 2 + out_offset + 1] = (byte)((input[i + in_offset] >> 8) & 0xFF);
            }
        }
        #endregion
    }
}
