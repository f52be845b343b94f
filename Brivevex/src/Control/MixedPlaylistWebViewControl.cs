using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Wpf;

namespace Brivevex.Control
{
    /// <summary>
    /// MixedPlaylistControl with its web items shown in WebView2 instead of WebBrowser.
    /// </summary>
    public class MixedPlaylistWebViewControl : MixedPlaylistControl
    {
        private WebView2 webView = new WebView2();

        public MixedPlaylistWebViewControl(Dictionary<string, string> cachedDownloadFile) : base(cachedDownloadFile)
        {
            // A WebView2 window is drawn over the image and the video whatever its place in the
            // grid, so it stays hidden except while a web item plays.
            webView.Visibility = Visibility.Hidden;
            ((Grid)Content).Children.Add(webView);
            Unloaded += (sender, e) => webView.Dispose();
        }

        /// <summary>
        /// Setting Source starts WebView2 on the first web item.
        /// </summary>
        protected override void showWebsite(Uri source)
        {
            webView.Source = source;
            webView.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Blanked as well as hidden, so the page's sound stops.
        /// </summary>
        protected override void hideWebsite()
        {
            webView.Source = new Uri("about:blank", UriKind.Absolute);
            webView.Visibility = Visibility.Hidden;
        }
    }
}
