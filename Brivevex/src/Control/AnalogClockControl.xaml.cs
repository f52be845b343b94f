/*
 * Hosts an analog clock, drawn by a jQuery clock plugin inside an embedded WebBrowser, and
 * re-raises left mouse button releases as a bubbling Click routed event. On Loaded the control
 * builds an HTML page sized to its own ActualWidth and ActualHeight, colored from bgColor, and
 * loads it from a string. OnNavigated and OnLoadCompleted then silence script errors and hide
 * scrollbars in the loaded document. The page is built only on Loaded, so SetBackgroundColor must
 * be called before the control loads for the color to show. On Unloaded the page is replaced and
 * the browser disposed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Dynamic;
using System.Windows.Threading;
using System.IO;
using System.Windows.Annotations;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Brivevex.Control
{
    /// <summary>
    /// Interaction logic for AnalogClockControl.xaml
    /// </summary>
    public partial class AnalogClockControl : UserControl
    {
        public AnalogClockControl()
        {
            InitializeComponent();
            // Preview events tunnel from the root down, so the control sees each left button
            // release over itself or any child, hosted browser area included, and turns it into
            // Click.
            PreviewMouseLeftButtonUp +=
             (sender, args) => OnClick();
        }

        /// <summary>
        /// Hex color without the leading '#', which is prepended when the page style is built;
        /// black by default.
        /// </summary>
        private string bgColor = "000000";
        /// <summary>
        /// Only stores the value; it reaches the page the next time UserControl_Loaded builds the
        /// HTML.
        /// </summary>
        public void SetBackgroundColor(string color)
        {
            bgColor = color;
        }


        public void OnLoadCompleted(object sender, NavigationEventArgs e)
        {
            string script = "document.body.style.overflow ='hidden';";
            // The cast throws if this handler is attached to anything but a WebBrowser.
            WebBrowser wb = (WebBrowser)sender;
            // Hides the page's scrollbars once loading finishes, through eval, as IE11 mode has no execScript.
            wb.InvokeScript("eval", new Object[] { script });
        }

        public void OnNavigated(object sender, NavigationEventArgs e)
        {
            
            // Uses myWebBrowser rather than sender, turning off the browser's script error dialogs
            // once a document exists to query.
            SetSilent(myWebBrowser, true);
            var wb = sender as WebBrowser;
            dynamic doc = wb.Document;

            
            // Appends a script to the head whose onerror handler returns true, which marks page
            // errors as handled so nothing is reported.
            dynamic scriptEl = doc.createElement("script");
            scriptEl.type = "text/javascript";

            scriptEl.text = @"window.onerror = function(msg,url,line) {return true;}";//inhibit javascript errors

            doc.head.appendChild(scriptEl);
        }



        /// <summary>
        /// Reaches the browser's IWebBrowser2 by asking the document's COM service provider for the
        /// IWebBrowserApp service, then sets Silent through late-bound IDispatch. If the document
        /// is null or does not expose the provider, nothing happens; only a null browser throws.
        /// </summary>
        public static void SetSilent(WebBrowser browser, bool silent)
        {
            if (browser == null)
                throw new ArgumentNullException("browser");

            // get an IWebBrowser2 from the document
            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
            if (sp != null)
            {
                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                object webBrowser;
                // The returned HRESULT is not checked; success is judged only by whether
                // webBrowser came back non-null.
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    // PutDispProperty makes InvokeMember perform a COM property put, writing
                    // silent into the Silent property.
                    webBrowser.GetType().InvokeMember("Silent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }

        }

        /// <summary>
        /// Declared locally so the document object can be cast to it through COM interop.
        /// </summary>
        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleServiceProvider
        {
            /// <summary>
            /// PreserveSig hands back the raw HRESULT instead of turning a failure into an
            /// exception.
            /// </summary>
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid,
                [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }


        #region Event Property
        /// <summary>
        /// Handlers can attach here or on any ancestor, since ClickEvent bubbles up the element
        /// tree.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add
            {
                this.AddHandler(ClickEvent, value);
            }
            remove
            {
                this.RemoveHandler(ClickEvent, value);
            }
        }

        /// <summary>
        /// Bubble routing runs this control's handlers first, then those of each parent in turn.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
        "Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AnalogClockControl));

        private void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(AnalogClockControl.ClickEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion

        private void OnClick()
        {       
            this.RaiseClickEvent();
        }

        /// <summary>
        /// Loads a placeholder string document, then disposes the WebBrowser when the control
        /// leaves the tree.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            myWebBrowser.NavigateToString("about:blank");
            myWebBrowser.Dispose();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Scripts load from the JS folder beside the executable, whatever the working directory.
            string current = AppDomain.CurrentDomain.BaseDirectory;
            string scriptsjs = System.IO.Path.Combine(current, "JS");

            string htmlstr = string.Empty;
            htmlstr += "<html>";
            htmlstr += "<head>";
            // Forces IE11 document mode, which the page's scripts and the later eval call rely on.
            htmlstr += "<meta http-equiv='X-UA-Compatible' content='IE=11' />";
            // The script src values are absolute file paths, so jquery-latest.min.js and
            // jquery.thooClock.js must exist in that folder.
            htmlstr += "<script src='" + scriptsjs +"\\jquery-latest.min.js' type='text/javascript'></script>";
            htmlstr += "<script src='" + scriptsjs+"\\jquery.thooClock.js' type='text/javascript'></script>";
            htmlstr += "<style type='text/css'>";
            // Body and table take the control's current pixel size, formatted with the invariant
            // culture so CSS always gets a dot as the decimal separator.
            htmlstr += "body, table { width: "+this.ActualWidth.ToString(System.Globalization.CultureInfo.InvariantCulture)+"px; height: " + this.ActualHeight.ToString(System.Globalization.CultureInfo.InvariantCulture) + "px; background: #" + this.bgColor + "; }";
            htmlstr += "td { vertical-align: middle; text-align: center; }";
            htmlstr += "</style>";
            Console.WriteLine(htmlstr);
            htmlstr += "</head>";
            htmlstr += "<body style='margin: 0px; overflow: hidden; text-align: center;'>";
            htmlstr += "<table >";
            htmlstr += "<tr>";
            htmlstr += "<td>";
            htmlstr += "<div id='myclock'>";
            htmlstr += "</div>";
            htmlstr += "</td>";
            htmlstr += "</tr>";
            htmlstr += "</table>";
            htmlstr += "</body>";
            htmlstr += "<script type='text/javascript'>";
            htmlstr += "$(document).ready(function() { ";
            // Clock size is the smaller body side minus 28 pixels; for a 300 by 200 body it is 200
            // - 28 = 172.
            htmlstr += "$('#myclock').thooClock({size: $('body').width() < $('body').height()? $('body').width() - 28: $('body').height() - 28, dialBackgroundColor: '#ffffff'});";
            htmlstr += "});";
            htmlstr += "</script>";
            htmlstr += "</html>";
            myWebBrowser.NavigateToString(htmlstr);
        }
    }
}
