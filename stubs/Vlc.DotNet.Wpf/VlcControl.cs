// Stand-in for Vlc.DotNet.Wpf, the WPF host of the libvlc player, which no registry here
// serves. It is a renderer: an empty control whose source provider holds a stand-in player.
using System;
using System.IO;
using System.Windows.Controls;
using Vlc.DotNet.Core;

namespace Vlc.DotNet.Wpf
{
    public class VlcControl : UserControl
    {
        public VlcVideoSourceProvider SourceProvider { get; } = new VlcVideoSourceProvider();
    }

    public class VlcVideoSourceProvider : IDisposable
    {
        public VlcMediaPlayer MediaPlayer { get; private set; }

        public void CreatePlayer(DirectoryInfo vlcLibDirectory, params string[] options)
        {
            MediaPlayer = new VlcMediaPlayer();
        }

        public void Dispose()
        {
            MediaPlayer = null;
        }
    }
}
