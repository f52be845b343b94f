using System;
using System.IO;
using System.Windows;

namespace Brivevex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Checks the FFmpeg files before StartupUri names the main window, so the media
        /// element never runs without its native libraries.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                // Every listed library and tool must be present; one missing file counts as an
                // incomplete install.
                if (
                        Directory.Exists(@"c:\ffmpeg") &&
                        File.Exists(@"c:\ffmpeg\avcodec-58.dll") &&
                        File.Exists(@"c:\ffmpeg\avdevice-58.dll") &&
                        File.Exists(@"c:\ffmpeg\avfilter-7.dll") &&
                        File.Exists(@"c:\ffmpeg\avformat-58.dll") &&
                        File.Exists(@"c:\ffmpeg\avutil-56.dll") &&
                        File.Exists(@"c:\ffmpeg\postproc-55.dll") &&
                        File.Exists(@"c:\ffmpeg\swresample-3.dll") &&
                        File.Exists(@"c:\ffmpeg\swscale-5.dll") &&
                        File.Exists(@"c:\ffmpeg\ffmpeg.exe") &&
                        File.Exists(@"c:\ffmpeg\ffplay.exe") &&
                        File.Exists(@"c:\ffmpeg\ffprobe.exe")
                )
                {
                    Console.WriteLine("FFMPEG IS EXISTS");
                    Unosquare.FFME.Library.FFmpegDirectory = @"c:\ffmpeg";
                    // The directory must be set before loading, since the load reads its files
                    // from there.
                    Unosquare.FFME.Library.LoadFFmpeg();
                    Unosquare.FFME.MediaElement.FFmpegMessageLogged += (s, ev) =>
                    {
                        System.Diagnostics.Debug.WriteLine(ev.Message);
                    };
                }
                else
                {
                    Console.WriteLine("FFMPEG IS NOT EXISTS");

                    MessageBoxResult result = MessageBox.Show(
                                "Please install ffmpeg folder into drive C:// (Read the installation file)",
                                "Incomplete Installation",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning
                    );

                    if (result == MessageBoxResult.OK)
                    {
                        Application.Current.Shutdown();
                    }
                    // No StartupUri is set on this path, so no main window is created after
                    // shutdown is requested.
                    return;
                }
            }
            
            // On 32-bit Windows the check is skipped and startup goes ahead without loading
            // FFmpeg. The page sits under src/ in the build's resources.
            StartupUri = new Uri("src/MainWindow.xaml", UriKind.Relative);
            base.OnStartup(e);
        }
    }
}
