/*
 * Hosts a WPF WebBrowser showing one web page and reports which address it is on. SetWebURL and
 * the Loaded handler cooperate so navigation starts once the address is known and the control is
 * loaded, in either order. A one-second System.Timers timer polls the browser's Source on the UI
 * dispatcher and raises DynamicQRContentEventHandler with each new address. Each completed load
 * raises ExternalComponentInteractiveEventHandler, applies the zoom to the page body and makes
 * links that name a target open in place. SetSilent reaches the underlying browser through COM to
 * turn its dialogs off, and unloading disposes the timer and the browser.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Timers;
using Brivevex.EventHandler;

using System.Json;

namespace Brivevex.Control
{
    public partial class WebBrowserControl : UserControl
    {
        /// <summary>
        /// Elapsed runs on a thread-pool thread, which is why CheckURLChanged switches to the
        /// dispatcher.
        /// </summary>
        private Timer myTimer;
        /// <summary>
        /// Last address sent to DynamicQRContentEventHandler; null until the first one is sent.
        /// </summary>
        private string lastURL;
        private Uri webUri;
        /// <summary>
        /// Percent applied as CSS zoom on each load; 100 leaves the page unchanged.
        /// </summary>
        private int zoomLevel;
        /// <summary>
        /// True when Loaded fired before any address was set, so each later SetWebURL navigates at
        /// once.
        /// </summary>
        private bool isAlreadyLoadedBeforeSetWebURL = false;

        public event EventHandler<DynamicQRContentEventArgs> DynamicQRContentEventHandler;
        public event EventHandler<ExternalComponentInteractiveEventArgs> ExternalComponentInteractiveEventHandler;

        public WebBrowserControl()
        {
            InitializeComponent();

            Loaded += webBrowserControl_Loaded;
            myWebBrowser.LoadCompleted += MyWebBrowser_LoadCompleted;
            myWebBrowser.Navigated += MyWebBrowser_Navigated;
            myWebBrowser.Navigating += MyWebBrowser_Navigating;
            myTimer = new Timer();
            myTimer.Elapsed += new ElapsedEventHandler(CheckURLChanged);

            // Ticks once per second from construction, before any page is set; CheckURLChanged
            // returns early while Source is null.
            myTimer.Interval = 1000;
            myTimer.Enabled = true;
        }

        private void notifyInteractiveOccur()
        {
            if(ExternalComponentInteractiveEventHandler != null)
            {
                // Whole seconds since the Unix epoch on the local clock, without the UTC-offset
                // correction the video controls apply, passed through int.
                long tsInteractive = (int)(DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
                ExternalComponentInteractiveEventArgs args = new ExternalComponentInteractiveEventArgs();
                args.interactiveTimestamp = tsInteractive;

                ExternalComponentInteractiveEventHandler(this, args);
            }
        }

        private void CheckURLChanged(object source, ElapsedEventArgs e)
        {
            // Invoke blocks the timer thread until the delegate has run on the UI thread, where
            // the WebBrowser can be read.
            Application.Current.Dispatcher.Invoke(delegate
            {
                if (myWebBrowser == null || myWebBrowser.Source == null) return;
                // lastURL is updated only when a subscriber exists, so with none the address stays
                // new and is logged on every tick.
                if (lastURL == null || lastURL != myWebBrowser.Source.ToString())
                {
                    if (DynamicQRContentEventHandler != null)
                    {
                        lastURL = myWebBrowser.Source.ToString();
                        DynamicQRContentEventArgs eventArgs = new DynamicQRContentEventArgs();
                        eventArgs.content = myWebBrowser.Source.ToString();
                        eventArgs.type = "weburl";
                        DynamicQRContentEventHandler(this, eventArgs);
                    }
                    Console.WriteLine("URL IS: " + myWebBrowser.Source.ToString());
                }
            });
        }

        private void webBrowserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Navigates now if SetWebURL already stored an address; otherwise SetWebURL starts the
            // navigation later.
            if (webUri != null)
            {
                myWebBrowser.Navigate(webUri);
            }
            else
            {
                isAlreadyLoadedBeforeSetWebURL = true;
            }
        }

        private void MyWebBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
        }

        private void MyWebBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
        }

        private void MyWebBrowser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            notifyInteractiveOccur();
            // A document that is not HTML, such as a PDF in its viewer, has no script or links to set.
            if (!(myWebBrowser.Document is mshtml.HTMLDocument)) return;
            // Zoom is written as a fraction: zoomLevel 150 gives "document.body.style.zoom =
            // 150/100;", so the body renders at 1.5 times its size.
            string Script = "document.body.style.zoom = " + zoomLevel.ToString() + "/100;";
            myWebBrowser.InvokeScript("eval", new object[] { Script });

            mshtml.HTMLDocument currentDoc = myWebBrowser.Document as mshtml.HTMLDocument;
            // Links that name a target, such as _blank, are set to _self, so following them
            // replaces this page instead of opening another window.
            foreach (mshtml.IHTMLElement link in currentDoc.links)
            {
                dynamic target = link.getAttribute("target", 0);
                if (target != null)
                {
                    link.setAttribute("target", "_self", 1);
                }
            }
        }

        public void SetWebURL(string url)
        {
            // A zoom of 100 leaves the page at its own size.
            SetWebURL(url, 100);
        }

        public void SetWebURL(string url, int zoom)
        {
            zoomLevel = zoom;
            // A relative or malformed address throws UriFormatException here; zoomLevel has
            // already been changed at that point.
            webUri = new Uri(url, UriKind.Absolute);
            if (isAlreadyLoadedBeforeSetWebURL)
            {
                myWebBrowser.Navigate(webUri);
            }
        }

        public void OnNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Turns off the browser's dialogs for the new document and reports its address.
            // lastURL is not updated here, so the next timer tick can report the same address
            // again.
            Console.WriteLine("CURRENT URL: " + myWebBrowser.Source?.ToString());
                            
            SetSilent(myWebBrowser, true);
            if (DynamicQRContentEventHandler != null)
            {
                DynamicQRContentEventArgs eventArgs = new DynamicQRContentEventArgs();
                eventArgs.content = myWebBrowser.Source.ToString();
                eventArgs.type = "weburl";
                DynamicQRContentEventHandler(this, eventArgs);
            }
        }

        /// <summary>
        /// COM service-provider interface on the MSHTML document, used here only to query for the
        /// hosting browser object.
        /// </summary>
        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IOleServiceProvider
        {
            /// <summary>
            /// PreserveSig returns the HRESULT instead of throwing on failure; SetSilent checks the
            /// returned object rather than the code.
            /// </summary>
            [PreserveSig]
            int QueryService(
            [In] ref Guid guidService,
            [In] ref Guid riid,
            [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }

        public static void SetSilent(WebBrowser browser, bool silent)
        {
            if (browser == null)
                throw new ArgumentNullException("browser");

            // get an IWebBrowser2 from the document
            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
            // Before the first navigation the document is null, so the cast yields null and
            // nothing changes.
            if (sp != null)
            {
                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                object webBrowser;
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    // Silent is set through a late-bound IDispatch property put; true suppresses
                    // the browser's dialog boxes, such as script error prompts.
                    webBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }
        }

        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Disposing the timer first means no further address polls are scheduled; the browser
            // then gets a blank page before it is disposed.
            if (myTimer != null)
            {
                myTimer.Dispose();
                myTimer = null;
            }
            myWebBrowser.NavigateToString("about:blank");
            myWebBrowser.Dispose();
        }

        private void myWebBrowser_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {

        }

        private void BtnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Concatenating a null from ?. leaves just the label, so a missing Source does not
            // throw.
            MessageBox.Show("WEB URL: " + myWebBrowser.Source?.ToString());
        }

        private void BtnNext_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }
    }
}
