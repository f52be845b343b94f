// Stand-in for Vlc.DotNet.Core, the libvlc player binding, which no registry here serves.
// It is a renderer: the player keeps the stream it is asked to play and draws nothing.
namespace Vlc.DotNet.Core
{
    public class VlcMediaPlayer
    {
        public string Url { get; private set; }

        public void Play(string url)
        {
            Url = url;
        }
    }
}
