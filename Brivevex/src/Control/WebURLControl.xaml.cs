using System;
using System.Windows;
using System.Windows.Controls;

namespace Brivevex.Control
{
    /// <summary>
    /// Interaction logic for WebURLControl.xaml. A web page in WebView2; the web embedded and
    /// YouTube blocks are this control showing other content.
    /// </summary>
    public partial class WebURLControl : UserControl
    {
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(WebURLControl));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public WebURLControl()
        {
            InitializeComponent();

            PreviewMouseLeftButtonUp += (sender, args) => OnClick();
            // WebView2 takes the mouse in its own window, so WPF sees no click on it: each page
            // reports its clicks as a message instead, which raises Click for the block's link.
            webView.NavigationCompleted += (sender, args) => webView.ExecuteScriptAsync(
                "document.addEventListener('click', function () { window.chrome.webview.postMessage('click'); }, true);");
            webView.WebMessageReceived += (sender, args) => OnClick();
        }

        /// <summary>
        /// Setting Source starts WebView2 if it has not started yet, and navigates once it has.
        /// </summary>
        public void SetWebURL(string url)
        {
            webView.Source = new Uri(url, UriKind.Absolute);
        }

        private void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ClickEvent);
            RaiseEvent(newEventArgs);
        }

        private void OnClick()
        {
            RaiseClickEvent();
        }

        /// <summary>
        /// Disposing stops the page, so its sound does not go on after the layout changes.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            webView.Dispose();
        }
    }
}
