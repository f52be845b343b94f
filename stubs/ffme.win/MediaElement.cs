// Stand-in for Unosquare.FFME (assembly ffme.win), the FFmpeg media player, which no registry
// here serves. It is a renderer: this MediaElement hands playback on to WPF's own MediaElement.
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace Unosquare.FFME
{
    public class MediaElement : UserControl
    {
        public static event EventHandler<Common.MediaLogMessageEventArgs> FFmpegMessageLogged;

        private readonly System.Windows.Controls.MediaElement player = new System.Windows.Controls.MediaElement
        {
            LoadedBehavior = MediaState.Manual,
            UnloadedBehavior = MediaState.Manual
        };

        public event EventHandler MediaReady;
        public event EventHandler MediaEnded;
        public event EventHandler<Common.MediaFailedEventArgs> MediaFailed;

        public MediaElement()
        {
            Content = player;
            player.MediaOpened += (s, e) => { IsOpen = true; MediaReady?.Invoke(this, EventArgs.Empty); };
            player.MediaEnded += (s, e) => { IsPlaying = false; MediaEnded?.Invoke(this, EventArgs.Empty); };
            player.MediaFailed += (s, e) =>
            {
                IsOpen = false;
                IsPlaying = false;
                FFmpegMessageLogged?.Invoke(this, new Common.MediaLogMessageEventArgs(e.ErrorException.Message));
                MediaFailed?.Invoke(this, new Common.MediaFailedEventArgs(e.ErrorException));
            };
        }

        public bool IsOpen { get; private set; }
        public bool IsPlaying { get; private set; }

        public Stretch Stretch
        {
            get { return player.Stretch; }
            set { player.Stretch = value; }
        }

        public bool IsMuted
        {
            get { return player.IsMuted; }
            set { player.IsMuted = value; }
        }

        public TimeSpan Position
        {
            get { return player.Position; }
            set { player.Position = value; }
        }

        /// <summary>
        /// Opens the media without playing it, as FFME does: WPF's player in manual mode opens a
        /// new source only once asked for a state, and MediaReady follows its MediaOpened.
        /// </summary>
        public void Open(Uri source)
        {
            player.Source = source;
            player.Pause();
        }

        public void Play()
        {
            player.Play();
            IsPlaying = true;
        }

        public void Stop()
        {
            player.Stop();
            IsPlaying = false;
        }

        public void Close()
        {
            player.Close();
            player.Source = null;
            IsOpen = false;
            IsPlaying = false;
        }
    }

    public static class Library
    {
        public static string FFmpegDirectory { get; set; }

        /// <summary>WPF's player uses the system codecs, so there is nothing to load.</summary>
        public static void LoadFFmpeg()
        {
        }
    }
}

namespace Unosquare.FFME.Common
{
    public class MediaFailedEventArgs : EventArgs
    {
        public MediaFailedEventArgs(Exception errorException)
        {
            ErrorException = errorException;
        }

        public Exception ErrorException { get; }
    }

    public class MediaLogMessageEventArgs : EventArgs
    {
        public MediaLogMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
