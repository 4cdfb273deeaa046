// Stand-in helper of the Android media stack: writes and measures AAC files in ADTS framing (what MediaRecorder makes and MediaPlayer reads).
using System;
using System.IO;

namespace Android.Media
{
    internal static class AacAdts
    {
        internal const int SampleRate = 44100;
        private const int SampleRateIndex = 4;     // 44100 Hz in the ADTS table
        private const int SamplesPerFrame = 1024;

        private static readonly int[] sampleRates = { 96000, 88200, 64000, 48000, 44100, 32000, 24000, 22050, 16000, 12000, 11025, 8000, 7350 };

        // One AAC-LC mono frame of silence: a single channel element with no spectral data, then END.
        private static readonly byte[] silentFrame = { 0x01, 0x40, 0x20, 0x07 };

        // Writes a mono 44.1 kHz AAC-LC file of silence at least the given length long (at least one frame).
        internal static void WriteSilence(string path, TimeSpan length)
        {
            long frames = Math.Max(1, (long)Math.Ceiling(length.TotalSeconds * SampleRate / SamplesPerFrame));
            int frameLength = 7 + silentFrame.Length;
            var header = new byte[]
            {
                0xFF,
                0xF1,                                                       // MPEG-4, layer 0, no CRC
                (byte)((1 << 6) | (SampleRateIndex << 2)),                  // AAC LC, sample rate, channels (high bit 0)
                (byte)((1 << 6) | (frameLength >> 11)),                     // 1 channel, frame length bits 12-11
                (byte)((frameLength >> 3) & 0xFF),                          // frame length bits 10-3
                (byte)(((frameLength & 7) << 5) | 0x1F),                    // frame length bits 2-0, buffer fullness 0x7FF
                0xFC                                                        // buffer fullness, one raw data block
            };
            using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                for (long i = 0; i < frames; i++)
                {
                    file.Write(header, 0, header.Length);
                    file.Write(silentFrame, 0, silentFrame.Length);
                }
            }
        }

        // The play time of an ADTS file in ms (frames x 1024 / sample rate), or -1 when it is not one.
        internal static int DurationMs(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            double seconds = 0;
            int position = 0;
            int frames = 0;
            while (position + 7 <= data.Length)
            {
                if (data[position] != 0xFF || (data[position + 1] & 0xF6) != 0xF0)
                {
                    return -1;
                }
                int rateIndex = (data[position + 2] >> 2) & 0xF;
                int frameLength = ((data[position + 3] & 3) << 11) | (data[position + 4] << 3) | (data[position + 5] >> 5);
                int blocks = (data[position + 6] & 3) + 1;
                if (rateIndex >= sampleRates.Length || frameLength < 7 || position + frameLength > data.Length)
                {
                    return -1;
                }
                seconds += (double)blocks * SamplesPerFrame / sampleRates[rateIndex];
                position += frameLength;
                frames++;
            }
            if (frames == 0 || position != data.Length)
            {
                return -1;
            }
            return (int)Math.Round(seconds * 1000);
        }
    }
}
