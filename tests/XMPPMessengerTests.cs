/*
 * Tests the messenger's logic without a window. Settings objects go through the store encoding and
 * are overlaid from registry values onto defaults. A chat goes to JSON and back through ChatStore.
 * Chat text is split by three regex passes. A one-second sine wave is encoded to an Opus file and
 * decoded back to WAV. Each test builds its own data; only the registry test writes to the current
 * user's key, and the key is left in place afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using XMPPMessenger.Business.Audio;
using XMPPMessenger.Model;
using XMPPMessenger.Model.DTO;
using XMPPMessenger.Tools;
using XMPPMessenger.Tools.Audio;
using Xunit;

namespace Tests
{
    /// <summary>The messenger's WPF-free logic: the settings store, the chat store, the chat text split and voice messages.</summary>
    public class XMPPMessengerTests
    {
        [Fact]
        public void SettingsObjectsSurviveTheStoreEncoding()
        {
            var device = new AudioDevice { Name = "Headset", DirectSoundModuleName = "{0.0.1}", Channels = 2, ProductGuid = Guid.NewGuid() };
            // The encoded string has to round-trip back to an object whose fields and Guid are
            // equal.
            string stored = Settings.SerializeSettingsObject(Settings.StoreTargetType.DatabaseLocal, device);
            var loaded = (AudioDevice)Settings.DeserializeSettingsObject(stored);
            Assert.Equal("Headset", loaded.Name);
            Assert.Equal("{0.0.1}", loaded.DirectSoundModuleName);
            Assert.Equal(2, loaded.Channels);
            Assert.Equal(device.ProductGuid, loaded.ProductGuid);

            // The boxed false comes back equal through the same encoding.
            Assert.Equal(false, Settings.DeserializeSettingsObject(Settings.SerializeSettingsObject(Settings.StoreTargetType.DatabaseLocal, false)));
            // For the server store target, the expected encoding of a bool is just its lowercase
            // text.
            Assert.Equal("true", Settings.SerializeSettingsObject(Settings.StoreTargetType.DatabaseServer, true));
            // A string not in the encoded form is expected to give null, not an exception.
            Assert.Null(Settings.DeserializeSettingsObject("plain"));
        }

        [Fact]
        public void RegistryValuesOverlayTheDefaults()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Quarolin\TeamSIP 2go\NET\"))
            {
                key.SetValue("idleAutoAwayTime", "7");
                key.SetValue("minimizeInsteadOfClose", Settings.SerializeSettingsObject(Settings.StoreTargetType.DatabaseLocal, true));
                key.SetValue("imnotifyfile", "");
            }
            var settings = new Settings(null);
            settings.Initialize();

            // The registry holds "7" as a string, and the getter is expected to return it as the
            // int 7.
            Assert.Equal(7, settings.GetIntValue(typeof(SettingIdleAutoAwayTime)));
            Assert.True(settings.GetBoolValue(typeof(SettingMinimizeInsteadOfClose)));
            // The registry has no value for this setting, so true must come from its default.
            Assert.True(settings.GetBoolValue(typeof(SettingPlayNotifySound)));
            Assert.Equal("", settings.GetStringValue(typeof(SettingNotifySoundFile)));
            // An unset setting with no default is expected to read as null.
            Assert.Null(settings.GetIntValue(typeof(SettingWindowLeft)));
            // A type that isn't a setting class is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => settings.GetIntValue(typeof(string)));
        }

        [Fact]
        public void ChatComesBackFromTheServiceStoreWithItsMessages()
        {
            var chat = new Chat { otherParty = new TeamSIPHelper.Jid("bob@example.org/pc") };
            var text = new TextMessage { MessageId = "1", Text = "Hallo", Direction = TeamSIPHelper.CommonDefines.Direction.Outgoing, SentTime = DateTime.Now };
            // After loading, a text message with a receipt is expected to have the Read send
            // state.
            text.SetReceipt(true, DateTime.Now);
            chat.messages.Add(text);
            chat.messages.Add(new SubscriptionRequestMessage { MessageId = "2", Text = "add me" });
            chat.messages.Add(new FileMessage { MessageId = "3", Filename = "a.pdf", Filesize = 42, Type = TeamSIPHelper.CommonDefines.MessageType.File });

            // As JsonIpcInterface stores and loads it.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(new ChatStore(chat, false));
            // Each message must come back as its own subclass, so the JSON keeps the concrete type
            // of every list item.
            var loaded = new Chat(Newtonsoft.Json.JsonConvert.DeserializeObject<ChatStore>(json));

            Assert.Equal("bob@example.org", loaded.otherParty.Bare);
            Assert.Equal("Hallo", Assert.IsType<TextMessage>(loaded.messages[0]).Text);
            Assert.Equal(Message.SentStateType.Read, loaded.messages[0].SendState);
            Assert.IsType<SubscriptionRequestMessage>(loaded.messages[1]);
            Assert.Equal(42, Assert.IsType<FileMessage>(loaded.messages[2]).Filesize);
            Assert.True(loaded.SetDisplayed(true));
            // With true as the second argument, ChatStore is expected to carry no messages.
            Assert.Empty(new ChatStore(chat, true).Messages);
        }

        [Fact]
        public void ChatTextIsSplitIntoLinksMailsAndNumbers()
        {
            var chunks = new List<TextChunk> { new TextChunk { Type = TextChunk.ChunkType.Text, Text = "Mail an anna@example.org oder www.example.org, Tel. +49 30 1234567." } };
            // The passes run on the chunk list in order: mail, then URI, then phone. The expected
            // result keeps the mail address whole, and the trailing comma and full stop stay in
            // plain text chunks.
            Utils.SplitText(RegularExpression.EmailPattern, TextChunk.ChunkType.Email, ref chunks);
            Utils.SplitText(RegularExpression.UriPattern, TextChunk.ChunkType.Uri, ref chunks);
            Utils.SplitText(RegularExpression.PhonenumberPattern, TextChunk.ChunkType.Phonenumber, ref chunks);

            Assert.Equal(new[] { "Mail an ", "anna@example.org", " oder ", "www.example.org", ", Tel. ", "+49 30 1234567", "." }, chunks.ConvertAll(c => c.Text));
            Assert.Equal(TextChunk.ChunkType.Email, chunks[1].Type);
            Assert.Equal(TextChunk.ChunkType.Uri, chunks[3].Type);
            Assert.Equal(TextChunk.ChunkType.Phonenumber, chunks[5].Type);
        }

        [Fact]
        public void VoiceMessageIsStoredAsOggOpusAndDecodedToWav()
        {
            string dir = Path.Combine(Path.GetTempPath(), "voice-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // 48000 16-bit samples, two bytes each, written little-endian: low byte first, then
            // the high byte.
            var pcm = new byte[48000 * 2];
            for (int i = 0; i < 48000; i++)
            {
                // A 440 Hz sine at amplitude 8000 has an RMS of about 8000 / √2 ≈ 5657, which lies
                // inside the 3000–8000 window checked after decoding.
                short v = (short)(8000 * Math.Sin(2 * Math.PI * 440 * i / 48000));
                pcm[2 * i] = (byte)v;
                pcm[2 * i + 1] = (byte)(v >> 8);
            }

            Assert.True(new OpusRecorder(null).WriteOpusFile(Path.Combine(dir, "memo.opus"), pcm));
            string wav = OpusRecorder.DecodeOpusFile(Path.Combine(dir, "memo.opus"));

            using (var reader = new NAudio.Wave.WaveFileReader(wav))
            {
                // Decoding may add up to 960 samples of padding after the 48000 encoded ones.
                Assert.InRange(reader.SampleCount, 48000, 48000 + 960);
                var decoded = new byte[reader.Length];
                reader.Read(decoded, 0, decoded.Length);
                double sum = 0;
                for (int i = 0; i < decoded.Length / 2; i++)
                    sum += Math.Pow(BitConverter.ToInt16(decoded, 2 * i), 2);
                // The RMS of the decoded samples must lie near the input's RMS. This checks that
                // the audio survived the lossy codec, not that the bytes match.
                Assert.InRange(Math.Sqrt(sum / (decoded.Length / 2)), 3000, 8000);
            }
        }
    }
}
