using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Brivevex.Models;
using Microsoft.Web.WebView2.Wpf;

namespace Brivevex.Control
{
    /// <summary>
    /// MixedPlaylistControl with its web items shown in WebView2 instead of WebBrowser.
    /// </summary>
    public class MixedPlaylistWebViewControl : MixedPlaylistControl
    {
        private WebView2 webView = new WebView2();
        private Timer websiteTimer;

        public MixedPlaylistWebViewControl(Dictionary<string, string> cachedDownloadFile) : base(cachedDownloadFile)
        {
            // A WebView2 window is drawn over the image and the video whatever its place in the
            // grid, so it stays hidden except while a web item plays.
            webView.Visibility = Visibility.Hidden;
            ((Grid)Content).Children.Add(webView);
            Unloaded += MixedPlaylistWebViewControl_Unloaded;
        }

        /// <summary>
        /// Setting Source starts WebView2 on the first web item. The item lasts website_time
        /// seconds.
        /// </summary>
        private protected override void playWebsite(MixedMedia mixedMediaItem)
        {
            Console.WriteLine("PLAYING NEXT WEBSITE");
            webView.Source = new Uri(mixedMediaItem.source, UriKind.Absolute);
            websiteTimer = new Timer(mixedMediaItem.website_time * 1000);
            websiteTimer.Elapsed += new ElapsedEventHandler(OnWebsiteEnd);
            websiteTimer.AutoReset = false;
            websiteTimer.Enabled = true;

            webView.Visibility = Visibility.Visible;

            myImage.Visibility = Visibility.Hidden;
            myImage.Source = null;

            myVideo.Visibility = Visibility.Hidden;
            myVideo.Stop();
            myVideo.Close();
            myVideo.Source = null;
        }

        /// <summary>
        /// Blanks and hides the page before the next item, so its sound stops and it does not
        /// cover an image or video.
        /// </summary>
        private void OnWebsiteEnd(object sender, ElapsedEventArgs e)
        {
            Console.WriteLine("ON WEBSITE END");
            Dispatcher.Invoke(() =>
            {
                webView.Source = new Uri("about:blank", UriKind.Absolute);
                webView.Visibility = Visibility.Hidden;
                nextMedia();
            });
        }

        private void MixedPlaylistWebViewControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (websiteTimer != null)
            {
                websiteTimer.Stop();
                websiteTimer = null;
            }
            webView.Dispose();
        }
    }
}
