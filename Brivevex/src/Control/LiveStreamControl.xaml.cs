/*
 * Plays a live stream through libVLC via Vlc.DotNet and turns left-button releases into a bubbling
 * Click routed event. SetVideoURL loads the native libraries from libvlc under the current working
 * directory, choosing win-x86 in a 32-bit process (4-byte pointers) and win-x64 otherwise. It then
 * creates the player with no extra options and starts the URL. Unloaded disposes the source
 * provider, and the player with it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Vlc.DotNet.Core;
using Vlc.DotNet.Wpf;

namespace Brivevex.Control
{
    /// <summary>
    /// Interaction logic for LiveStreamControl.xaml
    /// </summary>
    public partial class LiveStreamControl : UserControl
    {
        string mediaURL;

        public LiveStreamControl()
        {
            InitializeComponent();
            this.PreviewMouseLeftButtonUp += (sender, args) => OnClick();
        }

        public void SetVideoURL(string url)
        {
            System.Console.WriteLine("LIVE URL: " + url);

            var libvlcDirectory = new DirectoryInfo(Path.Combine(Directory.GetCurrentDirectory(), "libvlc", IntPtr.Size == 4 ? "win-x86" : "win-x64"));

            var options = new string[]
            {
                // VLC options can be given here. Please refer to the VLC command line documentation.
            };
            // SetVideoURL creates the player, so it must run before anything uses MediaPlayer.
            myMediaElement.SourceProvider.CreatePlayer(libvlcDirectory, options);
            myMediaElement.SourceProvider.MediaPlayer.Play(url);
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LiveStreamControl));

        private void RaiseClickEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(LiveStreamControl.ClickEvent);
            RaiseEvent(args);
        }

        private void OnClick()
        {
            RaiseClickEvent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            myMediaElement.SourceProvider.Dispose();
        }
    }
}
