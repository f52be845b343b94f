/*
 * Plays a looping playlist of images, videos and web pages, and records how long each item was on
 * screen. SetMixedMediaItems builds the playable list from the caller's download cache, and
 * StartPlay then enters nextMedia, which all later advances pass through: one-shot timers for
 * images and pages, the video's end or failure, and a failed load. Each advance reports the item
 * just shown, deletes any file marked by a failed load, and shows the next item while hiding and
 * releasing the other two elements. Timer callbacks run off the UI thread and are marshalled back
 * through the Dispatcher. Unloading reports the last item and stops the timers.
 */
using System;
using System.Collections.Generic;
using Brivevex.Models;
using System.Collections;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Timers;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Web.WebView2.Wpf;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Brivevex.Control
{
    /// <summary>
    /// Interaction logic for MixedPlaylistControl.xaml
    /// </summary>
    public partial class MixedPlaylistControl : UserControl
    {
        // List media item
        private ArrayList mixedMediaItems;
        // Cached downloaded files
        private Dictionary<string, string> cachedDownloadFile;
        // Image Timer
        private System.Timers.Timer imageSlideshowTimer;
        // Website timer
        private System.Timers.Timer websiteTimer;
        // Media element current index
        private int currentMediaIndex = 0;
        // File to delete before playing the next media
        private string fileWillBeDeleted = null;
        // Time Start Showing
        private long tsStartShowing = -1;

        // Click event for controller
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MixedPlaylistControl));

        // Constructor
        public MixedPlaylistControl(Dictionary<string, string> cachedDownloadFile)
        {
            InitializeComponent();
            // Keeps the caller's dictionary itself, not a copy, so entries the caller adds later
            // are seen by the next SetMixedMediaItems call.
            this.cachedDownloadFile = cachedDownloadFile;

            // The preview (tunnelling) event fires before child elements such as the browser can
            // handle the click, and it is re-raised as this control's bubbling Click event.
            this.PreviewMouseLeftButtonUp += (object sender, MouseButtonEventArgs args) => OnClick();
            myVideo.Stretch = Stretch.UniformToFill;
            myImage.Stretch = Stretch.UniformToFill;

            // All three elements start hidden, so nothing appears until the first nextMedia call
            // shows one.
            myImage.Visibility = Visibility.Hidden;
            myVideo.Visibility = Visibility.Hidden;
            myWebBrowser.Visibility = Visibility.Hidden;

            myWebBrowser.LoadCompleted += MyWebBrowser_LoadCompleted;
        }

        // Method play next Media (Last media doesn't have next media)
        private void DoMediaEnded(object sender, RoutedEventArgs e)
        {
            // Advances as soon as this handler runs, with no timer; the index wraps in nextMedia,
            // so the playlist loops.
            nextMedia();
        }

        // Method trigger when website finished loading
        private void MyWebBrowser_LoadCompleted(Object sender, System.Windows.Navigation.NavigationEventArgs e)
        {

        }

        // Set silence javascript
        public void OnNavigated(Object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Runs on each navigation because the browser document, which SetSilent needs, changes
            // with every page.
            SetSilent(myWebBrowser, true);
        }

        // Method start playing media
        public void StartPlay()
        {
            // Starting at -1 lets the increment in nextMedia land on index 0; with a previous
            // index of -1, no report is written for this first advance.
            currentMediaIndex = -1;
            nextMedia();
        }

        // Method set list media, will be play by media element
        public void SetMixedMediaItems(ArrayList mixedMediaItems)
        {
            // Must be called before StartPlay, because nextMedia reads this list. Items of any
            // other type leave sourceMustDownload null and are dropped.
            this.mixedMediaItems = new ArrayList();
            for (int i = 0; i < mixedMediaItems.Count; i++)
            {
                MixedMedia mixedMediaItem = (MixedMedia)mixedMediaItems[i];
                string sourceMustDownload = null;
                if (mixedMediaItem.type == "image")
                {
                    sourceMustDownload = mixedMediaItem.source;
                }
                else if (mixedMediaItem.type == "video")
                {
                    sourceMustDownload = mixedMediaItem.source;
                }
                else if (mixedMediaItem.type == "website")
                {
                    // Web pages are shown straight from their URL, so they need no cached file.
                    this.mixedMediaItems.Add(mixedMediaItem);
                    continue;
                }

                // An image or video whose source has no entry in the download cache is left out of
                // the playlist rather than shown broken.
                if(sourceMustDownload == null || !cachedDownloadFile.ContainsKey(sourceMustDownload))
                {
                    continue;
                }

                // Sets the path on the caller's MixedMedia object itself; for example, a cached
                // file name "a.jpg" becomes LOCAL_DIRECTORY + "a.jpg".
                mixedMediaItem.localSource = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFile[sourceMustDownload];
                this.mixedMediaItems.Add(mixedMediaItem);
            }
        }

        // Method trigger when media failed to load
        private void MyMediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Marks the failed video's file; nextMedia deletes it before loading the next item.
            MixedMedia currentMedia = (MixedMedia)mixedMediaItems[currentMediaIndex];
            fileWillBeDeleted = currentMedia.localSource;
            nextMedia();
        }

        // Method play next media
        private void nextMedia()
        {
            currentMediaIndex++;

            // This is true only when the list is empty, since the index is then at least Count;
            // nothing is reported or shown, and playback stops.
            if (currentMediaIndex >= mixedMediaItems.Count && mixedMediaItems.Count <= 0)
            {
            }
            else
            {
                // The previous index is taken before the wrap below, so after the last of 3 items
                // (index 2) the increment gives 3 and item 2 is reported before the index resets
                // to 0.
                int previousMediaIndex = currentMediaIndex - 1;
                if(previousMediaIndex > -1 && mixedMediaItems != null && mixedMediaItems.Count > previousMediaIndex && tsStartShowing > -1)
                {
                    // Save ads display report
                    long tsEndShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);

                    // The report stores whole seconds: 12,400 ms gives 12. A slot held blank has
                    // tsStartShowing set to -1, so it is skipped by the check above.
                    long duration = tsEndShowing - tsStartShowing;

                    if (duration > 0)
                    {
                        MixedMedia mm = (MixedMedia)mixedMediaItems[previousMediaIndex];
                        AdsDisplayReport adsReport = new AdsDisplayReport(mm.content_uuid, mm.content_name, tsStartShowing, tsEndShowing, (int)Math.Round(duration / 1000.0F));
                        AdsDisplayReport.insert(adsReport);
                    }
                }

                // Local wall-clock milliseconds since 1970 minus the current local UTC offset
                // gives UTC milliseconds; at UTC+2, local 12:00 loses 7,200,000 ms and becomes
                // 10:00 UTC.
                tsStartShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);

                if (currentMediaIndex >= mixedMediaItems.Count)
                {
                    currentMediaIndex = 0;
                }

                // The marked file is deleted before the next item loads, after the element that
                // held it has been released.
                if (fileWillBeDeleted != null)
                {

                    if (File.Exists(fileWillBeDeleted))
                    {
                        try
                        {
                            System.IO.File.Delete(fileWillBeDeleted);
                            fileWillBeDeleted = null;
                        }
                        catch (System.IO.IOException ex)
                        {
                            // On an IOException the path stays marked, so the delete is tried
                            // again on the next advance.
                            ex.StackTrace.ToString();
                        }
                    }
                }

                // An item of any other type shows nothing, starts no timer and never advances.
                MixedMedia mixedMediaItem = (MixedMedia)mixedMediaItems[currentMediaIndex];

                if (mixedMediaItem.type == "video")
                {
                    System.Console.WriteLine("ON SLIDESHOW END NEXT IS SHOW VIDEO");
                    playVideo(mixedMediaItem);
                } else if (mixedMediaItem.type == "image")
                {
                    playImage(mixedMediaItem);
                } else if (mixedMediaItem.type == "website")
                {
                    playWebsite(mixedMediaItem);
                }

            }
        }
        

        // Method play video
        private void playVideo(MixedMedia mixedMediaItem)
        {
            
            myVideo.Source = new Uri(mixedMediaItem.localSource, UriKind.Absolute);
            // Removing the handler before adding it keeps exactly one subscription, no matter how
            // many times a video is played.
            myVideo.MediaFailed -= new EventHandler<ExceptionRoutedEventArgs>(MyMediaElement_MediaFailed);
            myVideo.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>(MyMediaElement_MediaFailed);
            myVideo.Play();

            myVideo.Visibility = Visibility.Visible;

            myImage.Visibility = Visibility.Hidden;
            myImage.Source = null;

            // Blanking the page stops any audio or scripts from the previous web item while the
            // video plays.
            myWebBrowser.Navigate("about:blank");
            myWebBrowser.Visibility = Visibility.Hidden;

        }

        // Method play image
        private void playImage(MixedMedia mixedMediaItem) {
            System.Console.WriteLine("PLAYING NEXT IMAGE");
            try { 
                // Errors from loading the file surface in this try block, before any element is
                // switched, and the catch below handles them.
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();

                System.Console.WriteLine(" - SOURCE: " + mixedMediaItem.source);
                System.Console.WriteLine(" - LOCAL SOURCE: " + mixedMediaItem.localSource);
                System.Console.WriteLine(" - SLIDESHOW DURATION: " + mixedMediaItem.image_slide_time.ToString());

                bitmapImage.UriSource = new Uri(mixedMediaItem.localSource, UriKind.Absolute);

                bitmapImage.EndInit();

                myImage.Source = bitmapImage;

                // The item's time is in seconds, while the timer takes milliseconds; 10 seconds
                // becomes 10,000.
                imageSlideshowTimer = new System.Timers.Timer(mixedMediaItem.image_slide_time * 1000);
                imageSlideshowTimer.Elapsed += new ElapsedEventHandler(OnSlideshowEnd);
                // AutoReset false makes the timer fire once; OnSlideshowEnd advances the playlist,
                // and each image creates a new timer.
                imageSlideshowTimer.AutoReset = false;
                imageSlideshowTimer.Enabled = true;

                myImage.Visibility = Visibility.Visible;

                myVideo.Visibility = Visibility.Hidden;
                // Close releases the previous video's file, so a later delete of that file can
                // succeed.
                myVideo.Stop();
                myVideo.Close();
                myVideo.Source = null;

                myWebBrowser.Navigate("about:blank");
                myWebBrowser.Visibility = Visibility.Hidden;
                System.Console.WriteLine(" - REACH HERE");

            }
            catch (Exception ex) when (ex is NotSupportedException || ex is FileNotFoundException)
            {
                // Dispose image and memory prevent access by other processes
                GC.Collect();
                // Finalizers that release image file handles must run before the file is deleted
                // on the next advance.
                GC.WaitForPendingFinalizers();
                myImage.Source = null;
                try
                {
                    // The file is marked for deletion whichever exception occurred.
                    this.fileWillBeDeleted = mixedMediaItem.localSource;
                }
                catch (IOException ex1)
                {
                    ex1.StackTrace.ToString();
                }
                ex.StackTrace.ToString();
                // A missing file holds a blank slot for the image's usual time; an unsupported
                // format advances at once.
                if (ex is FileNotFoundException)
                {
                    holdSlot(mixedMediaItem.image_slide_time);
                    return;
                }
                nextMedia();
            }
        }

        // Method play website
        private void playWebsite(MixedMedia mixedMediaItem)
        {
            System.Console.WriteLine("PLAYING NEXT WEBSITE");
            try { 
                System.Console.WriteLine("SOURCE: " + mixedMediaItem.source);

                // Goes through the virtual showWebsite so a derived control can display the page
                // in its own view.
                showWebsite(new Uri(mixedMediaItem.source, UriKind.Absolute));
                // The timer is one-shot, like the image timer, and takes the page's time in
                // seconds times 1000.
                websiteTimer = new System.Timers.Timer(mixedMediaItem.website_time * 1000);
                websiteTimer.Elapsed += new ElapsedEventHandler(OnWebsiteEnd);
                websiteTimer.AutoReset = false;
                websiteTimer.Enabled = true;

                myImage.Visibility = Visibility.Hidden;
                myImage.Source = null;

                myVideo.Visibility = Visibility.Hidden;
                myVideo.Stop();
                myVideo.Close();
                myVideo.Source = null;
                System.Console.WriteLine(" - REACH HERE");
            }
            catch (Exception ex) when (ex is NotSupportedException || ex is UriFormatException)
            {
                // Dispose image and memory prevent access by other processes
                GC.Collect();
                GC.WaitForPendingFinalizers();
                myImage.Source = null;
                try
                {
                    this.fileWillBeDeleted = mixedMediaItem.localSource;
                }
                catch(IOException ex1)
                {
                    ex1.StackTrace.ToString();
                }
                ex.StackTrace.ToString();
                // A malformed URL holds a blank slot for the page's time; a NotSupportedException
                // advances at once.
                if (ex is UriFormatException)
                {
                    holdSlot(mixedMediaItem.website_time);
                    return;
                }
                nextMedia();
            }
        }

        // Method set voice
        // A slot that cannot be shown, its file already gone or its URL malformed, stays blank and
        // unreported for its time instead of skipping at once, which would recurse without end
        // when no item can play.
        private void holdSlot(int seconds)
        {
            // Clearing the start time keeps the blank slot out of the display report.
            tsStartShowing = -1;
            myVideo.Visibility = Visibility.Hidden;
            // Reuses the image timer field and OnSlideshowEnd, so the held slot ends like a normal
            // image and is stopped by the unload handler.
            imageSlideshowTimer = new System.Timers.Timer(seconds * 1000);
            imageSlideshowTimer.Elapsed += new ElapsedEventHandler(OnSlideshowEnd);
            imageSlideshowTimer.AutoReset = false;
            imageSlideshowTimer.Enabled = true;
        }

        public void SetIsMuted(bool isMuted)
        {
            // Only the video element has sound here, so muting affects videos alone.
            myVideo.IsMuted = isMuted;
        }

        //trigger when slideshow end
        private void OnSlideshowEnd(object sender, ElapsedEventArgs e)
        {
            System.Console.WriteLine("ON SLIDESHOW END");
            // Timers fire on a thread-pool thread, so the UI work and nextMedia are run on the UI
            // thread.
            Dispatcher.Invoke(() =>
            {
                imageSlideshowTimer.Stop();
                imageSlideshowTimer = null;
                nextMedia();
            });
        }

        //trigger when website end
        private void OnWebsiteEnd(object sender, ElapsedEventArgs e)
        {
            System.Console.WriteLine("ON WEBSITE END");
            Dispatcher.Invoke(() =>
            {
                // The page is blanked before nextMedia, so it does not keep running behind the
                // next item.
                hideWebsite();
                nextMedia();
            });
        }

        /// <summary>
        /// Shows a web item; MixedPlaylistWebViewControl shows it in WebView2 instead.
        /// </summary>
        protected virtual void showWebsite(Uri source)
        {
            // Navigating to the page fires OnNavigated, which silences script errors on that page.
            myWebBrowser.Navigate(source);
            myWebBrowser.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Blanks and hides the page when its time is up.
        /// </summary>
        protected virtual void hideWebsite()
        {
            myWebBrowser.Navigate("about:blank");
            myWebBrowser.Visibility = Visibility.Hidden;
        }

        // Method set background color
        public void SetBackgroundColor(string color, string transparent)
        {
            // The "transparent" flag overrides any colour value passed with it.
            if (transparent == "transparent") { this.Background = new SolidColorBrush(Colors.Transparent); }
            else
            {
                // The colour is given without the leading '#', as in "FF0000" becoming "#FF0000";
                // a string BrushConverter cannot parse makes ConvertFrom throw.
                System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
                this.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#" + color);
            }
        }

        // Method set crop
        public void Crop(string crop)
        {
            // A null crop value throws here; any value other than "center" or "stretch" selects
            // Uniform scaling.
            if (crop.Equals("center"))
            {
                // Fills the area while keeping the aspect ratio and centres the video, so an equal
                // margin is cut from both sides.
                this.myVideo.Stretch = Stretch.UniformToFill;
                this.myImage.Stretch = Stretch.UniformToFill;
                this.myVideo.VerticalAlignment = VerticalAlignment.Center;
                this.myVideo.HorizontalAlignment = HorizontalAlignment.Center;
            }
            else if (crop.Equals("stretch"))
            {
                // Fill distorts the aspect ratio to cover the whole area with no cropping.
                this.myVideo.Stretch = Stretch.Fill;
                this.myImage.Stretch = Stretch.Fill;
            }
            else
            {
                // Uniform shows the whole picture without cropping and may leave bars.
                this.myVideo.Stretch = Stretch.Uniform;
                this.myImage.Stretch = Stretch.Uniform;
            }
        }

        #region public events
        /// <summary>
        /// Handlers are stored with the routed event, so Click bubbles up to parent elements like
        /// any routed event.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        private void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(MixedPlaylistControl.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        private void OnClick()
        {
            RaiseClickEvent();
        }
        #endregion

        // Method trigger when user control unloaded
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Releasing the video and image files first lets them be deleted or replaced after the
            // control is gone.
            myVideo.Stop();
            myVideo.Close();
            myVideo.Source = null;
            myImage.Source = null;

            // Reports the item on screen at unload with the same arithmetic as nextMedia; a held
            // blank slot has a start time of -1 and is not reported.
            if (currentMediaIndex > -1 && mixedMediaItems != null && mixedMediaItems.Count > currentMediaIndex && tsStartShowing > -1)
            {
                // Save ads display report
                long tsEndShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);

                long duration = tsEndShowing - tsStartShowing;

                if (duration > 0)
                {
                    MixedMedia mm = (MixedMedia)mixedMediaItems[currentMediaIndex];
                    AdsDisplayReport adsReport = new AdsDisplayReport(mm.content_uuid, mm.content_name, tsStartShowing, tsEndShowing, (int)Math.Round(duration / 1000.0F));
                    AdsDisplayReport.insert(adsReport);
                }
            }

            // After Dispose the browser cannot be reused, so this control is not meant to be shown
            // again once unloaded.
            myWebBrowser.Navigate("about:blank");
            myWebBrowser.Dispose();

            // Stopping the timers prevents a late callback from advancing the playlist after
            // unload.
            if (imageSlideshowTimer != null)
            {
                imageSlideshowTimer.Stop();
                imageSlideshowTimer = null;
            }

            if (websiteTimer != null)
            {
                websiteTimer.Stop();
                websiteTimer = null;
            }
        }

        #region javascript silence
        /// <summary>
        /// COM interface used to ask the browser's document for the browser object behind it.
        /// </summary>
        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"),
         InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IOleServiceProvider
        {
            [PreserveSig]
            int QueryService([In] ref Guid guidService,
                             [In] ref Guid riid,
                             [MarshalAs(UnmanagedType.IDispatch)]
                                out object ppvObject);
        }

        public static void SetSilent(WebBrowser browser, bool silent)
        {
            if (browser == null)
                throw new ArgumentNullException("browser");

            // get an IWebBrowser2 from the document
            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
            // Before any page has loaded, the document cannot be used as this interface and
            // nothing is done.
            if (sp != null)
            {
                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                object webBrowser;
                // The service query returns the document's browser object through IDispatch, so
                // its properties can be set late-bound.
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    // Sets the browser's Silent property through an IDispatch property put, which
                    // turns off script error dialogs for the pages it shows.
                    webBrowser.GetType().InvokeMember("Silent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }
        }
        #endregion javascript silence
    }
}
