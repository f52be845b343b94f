// Stand-in for AudioSwitcher.AudioApi.CoreAudio, the Windows audio device API, which no
// registry here serves. It is a device: the default playback device only keeps its volume.
using System;

namespace AudioSwitcher.AudioApi.CoreAudio
{
    public class CoreAudioController : IDisposable
    {
        private static readonly CoreAudioDevice defaultPlaybackDevice = new CoreAudioDevice();

        public CoreAudioDevice DefaultPlaybackDevice
        {
            get { return defaultPlaybackDevice; }
        }

        public void Dispose()
        {
        }
    }

    public class CoreAudioDevice
    {
        public double Volume { get; set; } = 100;
    }
}
