using System.Net;

namespace Brivevex.Control
{
    /// <summary>
    /// A web view showing HTML given by the server rather than a URL.
    /// </summary>
    public class WebEmbeddedControl : WebURLControl
    {
        /// <summary>
        /// The HTML comes URL-encoded, like the other texts. NavigateToString needs CoreWebView2,
        /// which starts once the control is loaded.
        /// </summary>
        public async void SetTextHTML(string html)
        {
            await webView.EnsureCoreWebView2Async(null);
            webView.NavigateToString(WebUtility.UrlDecode(html));
        }
    }
}
