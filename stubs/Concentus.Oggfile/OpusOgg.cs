// Stand-in for Concentus.Oggfile (Ogg Opus files): writes and reads Ogg pages (RFC 3533) that
// carry one Opus stream (RFC 7845), encoding and decoding with the Concentus package.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Concentus.Structs;

namespace Concentus.Oggfile
{
    /// <summary>
    /// The comment header; written with the vendor string only.
    /// </summary>
    public class OpusTags
    {
        /// <summary>
        /// Unlike the library's OpusTags, which has a comment and a set of named fields that go
        /// into the header, this stub has no such members, so only the vendor string is written,
        /// followed by a user comment count of zero.
        /// </summary>
        internal byte[] ToPacket()
        {
            var vendor = Encoding.UTF8.GetBytes("Concentus");
            var ms = new MemoryStream();
            ms.Write(Encoding.ASCII.GetBytes("OpusTags"), 0, 8);
            ms.Write(BitConverter.GetBytes(vendor.Length), 0, 4);
            ms.Write(vendor, 0, vendor.Length);
            ms.Write(BitConverter.GetBytes(0), 0, 4);
            return ms.ToArray();
        }
    }

    internal static class OggPage
    {
        private static readonly uint[] crcTable = CreateCrcTable();

        private static uint[] CreateCrcTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint r = i << 24;
                for (int j = 0; j < 8; j++)
                    r = (r & 0x80000000) != 0 ? (r << 1) ^ 0x04C11DB7 : r << 1;
                table[i] = r;
            }
            return table;
        }

        private static uint Crc(byte[] data)
        {
            uint crc = 0;
            foreach (byte b in data)
                crc = (crc << 8) ^ crcTable[((crc >> 24) & 0xff) ^ b];
            return crc;
        }

        /// <summary>
        /// Writes one packet as one page (packets here stay far below 255 * 255 bytes).
        /// </summary>
        public static void Write(Stream output, byte[] packet, byte headerType, long granule, int serial, int sequence)
        {
            int segments = packet.Length / 255 + 1;
            var page = new byte[27 + segments + packet.Length];
            Encoding.ASCII.GetBytes("OggS").CopyTo(page, 0);
            page[5] = headerType;
            BitConverter.GetBytes(granule).CopyTo(page, 6);
            BitConverter.GetBytes(serial).CopyTo(page, 14);
            BitConverter.GetBytes(sequence).CopyTo(page, 18);
            page[26] = (byte)segments;
            for (int i = 0; i < segments - 1; i++)
                page[27 + i] = 255;
            page[27 + segments - 1] = (byte)(packet.Length % 255);
            packet.CopyTo(page, 27 + segments);
            BitConverter.GetBytes(Crc(page)).CopyTo(page, 22);
            output.Write(page, 0, page.Length);
        }

        /// <summary>
        /// Reads all packets of the stream in order, joining packets that span pages.
        /// </summary>
        public static Queue<byte[]> ReadPackets(Stream input)
        {
            var packets = new Queue<byte[]>();
            var current = new MemoryStream();
            var header = new byte[27];
            while (ReadFully(input, header, 27))
            {
                if (Encoding.ASCII.GetString(header, 0, 4) != "OggS")
                    throw new InvalidDataException("Ogg page expected");
                var lacing = new byte[header[26]];
                ReadFully(input, lacing, lacing.Length);
                foreach (byte l in lacing)
                {
                    var data = new byte[l];
                    ReadFully(input, data, l);
                    current.Write(data, 0, l);
                    if (l < 255)
                    {
                        packets.Enqueue(current.ToArray());
                        current = new MemoryStream();
                    }
                }
            }
            return packets;
        }

        private static bool ReadFully(Stream input, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = input.Read(buffer, read, count - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }
    }

    public class OpusOggWriteStream
    {
        private readonly OpusEncoder encoder;
        private readonly Stream output;
        private readonly int frameSize;
        private readonly short[] buffer;
        private int buffered;
        private long granule;
        private int sequence;
        private readonly int serial = new Random().Next();
        private readonly byte[] packet = new byte[4000];

        public OpusOggWriteStream(OpusEncoder encoder, Stream outputStream, OpusTags fileTags)
        {
            this.encoder = encoder;
            this.output = outputStream;
            frameSize = encoder.SampleRate / 50;
            buffer = new short[frameSize * encoder.NumChannels];

            var head = new byte[19];
            Encoding.ASCII.GetBytes("OpusHead").CopyTo(head, 0);
            head[8] = 1;
            head[9] = (byte)encoder.NumChannels;
            BitConverter.GetBytes(encoder.SampleRate).CopyTo(head, 12);
            OggPage.Write(output, head, 2, 0, serial, sequence++);
            OggPage.Write(output, (fileTags ?? new OpusTags()).ToPacket(), 0, 0, serial, sequence++);
        }

        /// <summary>
        /// Samples are interleaved; they are encoded in 20 ms frames as they fill up.
        /// </summary>
        public void WriteSamples(short[] data, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                buffer[buffered++] = data[offset + i];
                if (buffered == buffer.Length)
                    WriteFrame(false);
            }
        }

        /// <summary>
        /// Pads and writes the last frame, marking the end of the stream.
        /// </summary>
        public void Finish()
        {
            Array.Clear(buffer, buffered, buffer.Length - buffered);
            WriteFrame(true);
            output.Flush();
        }

        private void WriteFrame(bool last)
        {
            int length = encoder.Encode(buffer, 0, frameSize, packet, 0, packet.Length);
            var data = new byte[length];
            Array.Copy(packet, data, length);
            granule += 48000 / 50;
            OggPage.Write(output, data, (byte)(last ? 4 : 0), granule, serial, sequence++);
            buffered = 0;
        }
    }

    public class OpusOggReadStream
    {
        private readonly OpusDecoder decoder;
        private readonly Queue<byte[]> packets;

        public OpusOggReadStream(OpusDecoder decoder, Stream oggStream)
        {
            this.decoder = decoder;
            packets = OggPage.ReadPackets(oggStream);
            // Skip the identification and comment headers.
            while (packets.Count > 0 && packets.Peek().Length >= 8
                && IsHeader(packets.Peek()))
                packets.Dequeue();
        }

        private static bool IsHeader(byte[] p)
        {
            string magic = Encoding.ASCII.GetString(p, 0, 8);
            return magic == "OpusHead" || magic == "OpusTags";
        }

        public bool HasNextPacket
        {
            get { return packets.Count > 0; }
        }

        /// <summary>
        /// Returns the interleaved samples of the next packet, or null when none is left.
        /// </summary>
        public short[] DecodeNextPacket()
        {
            if (packets.Count == 0)
                return null;
            var data = packets.Dequeue();
            var pcm = new short[5760 * decoder.NumChannels];
            int samples = decoder.Decode(data, 0, data.Length, pcm, 0, 5760, false);
            var result = new short[samples * decoder.NumChannels];
            Array.Copy(pcm, result, result.Length);
            return result;
        }
    }
}
