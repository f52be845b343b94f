/*
 * Shows scrolling text through an embedded web browser. The setters only store decoded or
 * normalized strings in fields. RunMarquee writes those fields into an HTML page with a marquee
 * element and loads it from a string, so settings made after RunMarquee take effect only when it
 * runs again. After navigation the browser is set silent through its COM service provider, and
 * when loading completes a script hides the page's overflow.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Brivevex.Control
{
    /// <summary>
    /// Interaction logic for MarqueeHTMLControl.xaml
    /// </summary>
    public partial class MarqueeHTMLControl : System.Windows.Controls.UserControl
    {
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(MarqueeHTMLControl));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public MarqueeHTMLControl()
        {
            InitializeComponent();

            // Any left mouse release that reaches the control raises the bubbling Click event.
            PreviewMouseLeftButtonUp += (sender, args) => OnClick();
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
        /// Every setting starts empty, and a setting whose setter was never called goes into the
        /// page empty.
        /// </summary>
        private string textMessage = String.Empty;
        private string fontWeight = String.Empty;
        private string fontFamilyName = String.Empty;

        private string fontColor = String.Empty;
        private string bgColor = String.Empty;
        private string marqueeSpeed = String.Empty;

        public void SetTextMessage(string textMessage)
        {
            // Only URL-decodes the text here; HTML escaping happens when the page is built.
            this.textMessage = WebUtility.UrlDecode(textMessage);
        }

        public void SetFontWeight(string fontWeight)
        {
            // Maps the input words to CSS font-weight values; any other word keeps the previous
            // value.
            if (fontWeight == "regular")
            {
                this.fontWeight = "normal";
            }
            else if (fontWeight == "bold")
            {
                this.fontWeight = "bold";
            }
        }

        public void SetFontFamily(string fontFamilyName)
        {
            if (fontFamilyName != "default")
            {
                // Capitalizes only the first letter, because the name forms the font folder and
                // file path in RunMarquee; for example 'roboto' becomes 'Roboto'. An empty name
                // makes First() throw.
                this.fontFamilyName = fontFamilyName.First().ToString().ToUpper() + fontFamilyName.Substring(1);
            }
        }

        public void SetFontColor(string color)
        {
            this.fontColor = "#" + color;
        }

        public void SetBackgroundColor(string color, string transparent)
        {
            if (transparent == "transparent")
            {
                this.bgColor = "transparent";
            }
            else
            {
                // Colors arrive as bare hex, so '#' is prepended for CSS; only the word
                // 'transparent' selects a see-through background.
                this.bgColor = "#" + color;
            }

        }

        public void SetSpeed(string speed)
        {
            if (speed == "default")
            {
                // The default becomes scrollamount 8, the marquee's step per move, so larger
                // numbers scroll faster.
                this.marqueeSpeed = "8";
            }
            else
            {
                this.marqueeSpeed = speed;
            }
        }

        public void RunMarquee()
        {
            string html = string.Empty;
            html += "<html lang='en'>";
            html += "<head>";
            html += "<meta charset='utf-8'>";
            // Asks the embedded Internet Explorer engine to render in IE11 document mode.
            html += "<meta http-equiv='X-UA-Compatible' content='IE=11' />";
            html += "<style type='text/css'>";
            // Percent-escapes the family name so spaces or symbols still form a valid URL path,
            // for example Fonts/Roboto/Roboto-Regular.ttf.
            string fontPath = Uri.EscapeDataString(fontFamilyName);
            html += "@font-face { font-family: 'CustomFont'; src: url('pack://application:,,,/Fonts/" + fontPath + "/" + fontPath + "-Regular.ttf'); }";
            html += "body { font-family: CustomFont; }";
            html += "</style>";
            html += "</head>";
            // Each value is HTML-encoded before it goes into attributes or text, so quotes or
            // angle brackets in the settings show as text instead of being read as markup.
            html += "<body style='height: 100%; margin: 0px; padding: 0px; overflow: hidden; background: " + WebUtility.HtmlEncode(bgColor) + ";'>";
            // The table cell centers the marquee vertically, and 55vh sizes the text relative to
            // the browser's viewport height.
            html += "<table style='width: 100%; height: 100%;'><tr><td style='vertical-align: middle;'><marquee style='font-size: 55vh; font-weight: " + WebUtility.HtmlEncode(fontWeight) + "; color: " + WebUtility.HtmlEncode(fontColor) + "; line-height: 140%' behavior='scroll' direction='left' scrollamount='" + WebUtility.HtmlEncode(marqueeSpeed) + "'>" + WebUtility.HtmlEncode(textMessage) + "</marquee></td></tr></table>";
            html += "</body>";
            html += "</html>";

            Console.WriteLine(html);
            myWebBrowser.NavigateToString(html);
        }

        public void OnLoadCompleted(object sender, NavigationEventArgs e)
        {
            //disable scroll
            string docText = "document.body.style.overflow ='hidden';";

            WebBrowser wb = (WebBrowser)sender;
            // execScript evaluates the string as JavaScript in the loaded page's window. Because
            // sender is cast directly, it must be a WebBrowser.
            wb.InvokeScript("execScript", new object[] { docText, "JavaScript" });
        }

        public void OnNavigated(object sender, NavigationEventArgs e)
        {
            // Runs after navigation because the document, which provides the COM service, exists
            // only once a page has been loaded.
            SetSilent(myWebBrowser, true); // make it silent
        }

        /// <summary>
        /// COM service-provider interface used to reach the browser object behind the WPF control's
        /// document.
        /// </summary>
        [ComImport]
        [Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleServiceProvider
        {
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid,
                [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }

        public static void SetSilent(WebBrowser browser, bool silent)
        {
            if (browser == null) throw new ArgumentNullException("browser");

            // get an IWebBrowser2 from the document
            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
            // Before a page loads, Document is null or not a service provider, and in that case
            // nothing is changed.
            if (sp != null)
            {
                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                object webBrowser;
                // Requests the IWebBrowser2 interface of the IWebBrowserApp service. The returned
                // status is not checked; only whether an object came back decides the next step.
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    // Sets Silent by a late-bound property put through IDispatch. When true, it
                    // keeps the browser from showing dialog boxes such as script error prompts.
                    webBrowser.GetType().InvokeMember("Silent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }
        }
    }
}
