// Stand-in for Android.Media: the audio service's properties and AudioTrack sizing; the sound
// itself is made by the native engine stand-in.
namespace Android.Media
{
    public enum ChannelOut { Mono = 4, Stereo = 12 }
    public enum Encoding { Default = 1, Pcm16Bit = 2, Pcm8Bit = 3, PcmFloat = 4 }
    public enum Stream { Music = 3, Ring = 2, Notification = 5 }

    public partial class AudioManager : Java.Lang.Object
    {
        public const string PropertyOutputSampleRate = "android.media.property.OUTPUT_SAMPLE_RATE";
        public const string PropertyOutputFramesPerBuffer = "android.media.property.OUTPUT_FRAMES_PER_BUFFER";

        public string GetProperty(string key)
        {
            switch (key)
            {
                case PropertyOutputSampleRate: return "44100";
                case PropertyOutputFramesPerBuffer: return "240";
            }
            return null;
        }
    }

    public partial class AudioTrack : Java.Lang.Object
    {
        /// <summary>Bytes for about 20 ms of audio, as a device would report.</summary>
        public static int GetMinBufferSize(int sampleRateInHz, ChannelOut channelConfig, Encoding audioFormat)
            => sampleRateInHz / 50 * (channelConfig == ChannelOut.Stereo ? 2 : 1) * (audioFormat == Encoding.Pcm8Bit ? 1 : 2);
    }
}
