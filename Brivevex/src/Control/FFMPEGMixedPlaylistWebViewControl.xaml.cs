/*
 * A WPF user control that plays a filtered list of videos, images and web pages one after another,
 * looping back to the start. The host first calls SetMixedMediaItems and then StartPlay. From
 * there, nextMedia moves the shared currentMediaIndex forward and hands the item to playVideo,
 * playImage or playWebsite. Videos advance through media events, while images and pages advance
 * through one-shot timers whose callbacks marshal back to the UI thread before calling nextMedia
 * again. Each advance also logs how long the previous item was shown, deletes any file marked as
 * broken, and hides the other two display surfaces.
 */
using Microsoft.Web.WebView2.Core;
using Brivevex.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Unosquare.FFME.Common;

namespace Brivevex.Control
{
    /// <summary>
    /// Interaction logic for FFMPEGMixedPlaylistWebViewControl.xaml
    /// </summary>
    /// 
    public partial class FFMPEGMixedPlaylistWebViewControl : UserControl
    {
        /// <summary>
        /// Index into the filtered mixedMediaItems list; StartPlay sets it to -1 so the first
        /// nextMedia call lands on 0.
        /// </summary>
        private int currentMediaIndex = 0;

        /// <summary>
        /// Filtered playlist built by SetMixedMediaItems; it stays null until that method runs, and
        /// nextMedia reads its Count, so SetMixedMediaItems must be called before StartPlay.
        /// </summary>
        private ArrayList mixedMediaItems;
        /// <summary>
        /// Maps an item's remote source to a cached file name that is later joined onto
        /// BrivevexConfig.LOCAL_DIRECTORY.
        /// </summary>
        private Dictionary<string, string> cachedDownloadFile;
        /// <summary>
        /// Path of a file that failed to play; it is deleted at the start of the next advance
        /// rather than while the player may still hold it.
        /// </summary>
        private String fileWillBeDeleted = null;

        /// <summary>
        /// One-shot timer that ends an image slot or a held slot; it is replaced for each item and
        /// set to null once it fires.
        /// </summary>
        private System.Timers.Timer imageSlideshowTimer;
        /// <summary>
        /// One-shot timer that ends a website slot by calling OnWebsiteEnd.
        /// </summary>
        private System.Timers.Timer websiteTimer;

        /// <summary>
        /// Polls every 500 ms and restarts a visible, open video that is not playing.
        /// </summary>
        private System.Timers.Timer checkVideoPlayingState;

        /// <summary>
        /// Start of the current slot in milliseconds since the Unix epoch, UTC; -1 means there is
        /// nothing to report when the slot ends.
        /// </summary>
        long tsStartShowing = -1;

        public FFMPEGMixedPlaylistWebViewControl(Dictionary<string, string> cachedDownloadFile)
        {
            InitializeComponent();

            this.cachedDownloadFile = cachedDownloadFile;
            // Uses the tunnelling Preview event, so the Click event is raised even when a child
            // element such as the video or web view handles the mouse-up itself.
            this.PreviewMouseLeftButtonUp += (sender, args) => OnClick();

            // Default fill mode; Crop can override it later.
            myVideo.Stretch = Stretch.UniformToFill;
            myImage.Stretch = Stretch.UniformToFill;

            // Test hide first
            myImage.Visibility = Visibility.Hidden;
            myVideo.Visibility = Visibility.Hidden;


            // MediaReady starts playback as a fallback to the Play call in playVideo, and
            // MediaFailed skips the broken file.
            myVideo.MediaReady += MyMediaElement_MediaReady;
            myVideo.MediaFailed += MyMediaElement_MediaFailed1;


            // Start check to see if current video is playing or not
            checkVideoPlayingState = new System.Timers.Timer();
            checkVideoPlayingState.Elapsed += CheckVideoPlayingState_Elapsed;
            // 500 ms polling; System.Timers.Timer fires on a pool thread, so the handler goes
            // through Dispatcher.Invoke before touching myVideo.
            checkVideoPlayingState.Interval = 500;
            checkVideoPlayingState.Enabled = true;


            // wait for webview's init to complete
            webView.Visibility = Visibility.Hidden;
            webView.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;
            // Fire-and-forget initialisation; until it finishes, webView.CoreWebView2 is null,
            // which is why every navigation below checks it first.
            InitializeAsync();
        }

        private void WebView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
        }

        private async void InitializeAsync()
        {
            await webView.EnsureCoreWebView2Async(null);
        }

        private void MyWebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
        }


        private void CheckVideoPlayingState_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // All three conditions are needed: a hidden or closed player is left alone, so the
                // poll does not restart a video after playImage or playWebsite has hidden and
                // closed it.
                if (myVideo.Visibility == Visibility.Visible && !myVideo.IsPlaying && myVideo.IsOpen)
                {
                    myVideo.Play();
                }
            }));
        }

        private void MyMediaElement_MediaFailed1(object sender, MediaFailedEventArgs e)
        {
            // When file video is broken, immediately skip
            MixedMedia mixedMediaItem = (MixedMedia)mixedMediaItems[currentMediaIndex];
            // Marks the broken file so that nextMedia deletes it before showing the next item.
            fileWillBeDeleted = mixedMediaItem.localSource;
            nextMedia();
        }

        private void MyMediaElement_MediaReady(object sender, EventArgs e)
        {
            if (myVideo.IsPlaying)
            {
                Console.WriteLine("IS PLAYING");
            }
            else
            {
                Console.WriteLine("IS NOT PLAYING");
                // Starts playback once the media is ready in case the earlier Play call in
                // playVideo did not take effect.
                myVideo.Play();
            }
        }

        private void DoMediaEnded(object sender, RoutedEventArgs e)
        {
            nextMedia();
        }

        private void myMediaElement_MediaEnded(object sender, EventArgs e)
        {
            nextMedia();
        }

        public void StartPlay()
        {
            currentMediaIndex = -1;
            nextMedia();
        }

        public void SetMixedMediaItems(ArrayList mixedMediaItems)
        {
            // Rebuilds the list from scratch, so repeated calls replace the playlist rather than
            // adding to it.
            this.mixedMediaItems = new ArrayList();
            for (int i = 0; i < mixedMediaItems.Count; i++)
            {
                MixedMedia mixedMediaItem = (MixedMedia)mixedMediaItems[i];

                String keyName = null;

                // Image and video items both use their remote source as the cache key, and a
                // website goes straight into the list because it plays from its URL.
                if (mixedMediaItem.type == "image")
                {
                    keyName = mixedMediaItem.source;
                }
                else if (mixedMediaItem.type == "video")
                {
                    keyName = mixedMediaItem.source;
                }
                else if (mixedMediaItem.type == "website")
                {
                    this.mixedMediaItems.Add(mixedMediaItem);
                    continue; // go to other loops, do not check at cachedDownload files
                }

                // Items of any other type (keyName still null) and items whose source is not yet
                // in the cache are dropped, so only playable items get an index.
                if (keyName == null || !cachedDownloadFile.ContainsKey(keyName)) continue;

                // Plain string concatenation, so any path separator has to come from
                // LOCAL_DIRECTORY or from the cached name.
                mixedMediaItem.localSource = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFile[keyName];

                this.mixedMediaItems.Add(mixedMediaItem);

            }
        }

        // Swicthed to above (change in MediaFaild in MediaElement
        private void MyMediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {


            // When file video is broken, immediately skip
            MixedMedia mixedMediaItem = (MixedMedia)mixedMediaItems[currentMediaIndex];
            // Same skip-and-mark handling as MyMediaElement_MediaFailed1, but for a WPF
            // ExceptionRoutedEventArgs failure.
            fileWillBeDeleted = mixedMediaItem.localSource;
            nextMedia();
        }

        private void nextMedia()
        {
            // The index is advanced before logging, so the item that just finished sits at
            // currentMediaIndex - 1, including the last item when the index has just run past the
            // end.
            currentMediaIndex++;

            if (currentMediaIndex >= mixedMediaItems.Count)
            {
                // An empty list ends playback here; the index is left past the end and nothing is
                // shown.
                if (mixedMediaItems.Count <= 0)
                {
                    return;
                }
            }

            // START INSERT LOG
            if (currentMediaIndex - 1 > -1)
            {
                if (mixedMediaItems != null && mixedMediaItems.Count > currentMediaIndex - 1)
                {
                    if (tsStartShowing > -1)
                    {
                        // Local time since 1970 minus the local UTC offset gives UTC milliseconds;
                        // for example, with the clock 7 hours ahead of UTC, 25,200,000 ms is taken
                        // off.
                        long tsEndShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                        long duration = tsEndShowing - tsStartShowing;
                        if (duration > 0)
                        {
                            // At this point currentMediaIndex has already been incremented, so
                            // the entry just shown is the one before it.
                            MixedMedia content = (MixedMedia)mixedMediaItems[currentMediaIndex - 1];
                            // The duration is rounded to whole seconds with Math.Round's default
                            // to-even rule: 7,400 ms gives 7, 7,600 gives 8, and 2,500 gives 2.
                            AdsDisplayReport tmpAdsDisplayReport = new AdsDisplayReport(content.content_uuid, content.content_name, tsStartShowing, tsEndShowing, (int)Math.Round(duration / 1000.0f));

                            AdsDisplayReport.insert(tmpAdsDisplayReport);
                        }
                    }
                }
            }

            // Record time when about to show 
            tsStartShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);


            // END INSERT LOG

            //Check if mixminedia items still contains items or not
            if (mixedMediaItems.Count <= 0)
            {
                return;
            }

            // Wraps to the first item after the last one, so the playlist loops without end.
            if (currentMediaIndex >= mixedMediaItems.Count)
            {
                currentMediaIndex = 0;
            }

            //Delete last video file
            if ((fileWillBeDeleted != null) && File.Exists(fileWillBeDeleted))
            {
                try
                {
                    File.Delete(fileWillBeDeleted);
                    fileWillBeDeleted = null;
                }
                catch (IOException inputOutputException)
                {
                    // If deletion fails, fileWillBeDeleted keeps its value, so the next advance
                    // tries again.
                    inputOutputException.StackTrace.ToString();
                }
            }

            // Only video, image and website items reach the list, so one of the three branches
            // runs.
            MixedMedia mixedMediaItem = (MixedMedia)mixedMediaItems[currentMediaIndex];
            if (mixedMediaItem.type == "video")
            {
                Console.WriteLine("ON SLIDESHOW END NEXT IS SHOW VIDEO");
                playVideo(mixedMediaItem);
            }
            else if (mixedMediaItem.type == "image")
            {
                playImage(mixedMediaItem);
            }
            else if (mixedMediaItem.type == "website")
            {
                playWebsite(mixedMediaItem);
            }

        }

        private void playVideo(MixedMedia mixedMediaItem)
        {
            // The URI must be absolute; localSource is the joined cache path built in
            // SetMixedMediaItems.
            myVideo.Open(new Uri(mixedMediaItem.localSource, UriKind.Absolute));
            myVideo.Play();

            myVideo.Visibility = Visibility.Visible;
            myImage.Visibility = Visibility.Hidden;

            // Clears the image so the previous bitmap is released while the video shows.
            myImage.Source = null;

            // Navigating to about:blank unloads the previous page, so its scripts or audio stop
            // while it is hidden.
            Uri tmpBlankUri = new Uri("about:blank", UriKind.Absolute);
            if (webView != null && webView.CoreWebView2 != null)
            {
                webView.CoreWebView2.Navigate(tmpBlankUri.AbsoluteUri);
            }
            webView.Visibility = Visibility.Hidden;
        }

        private void playImage(MixedMedia mixedMediaItem)
        {
            Console.WriteLine("PLAYING NEXT IMAGE");
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                Console.WriteLine(" - SOURCE: " + mixedMediaItem.source);
                Console.WriteLine(" - LOCAL SOURCE: " + mixedMediaItem.localSource);
                Console.WriteLine(" - SLIDESHOW DURATION: " + mixedMediaItem.image_slide_time);
                // Loads from the cached local file; a missing file or an unsupported format raises
                // the exceptions caught below.
                image.UriSource = new Uri(mixedMediaItem.localSource, UriKind.Absolute);
                image.EndInit();

                myImage.Source = image;

                // Start slideshow duration (in ms)
                imageSlideshowTimer = new System.Timers.Timer(mixedMediaItem.image_slide_time * 1000);
                imageSlideshowTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnSlideshowEnd);
                imageSlideshowTimer.AutoReset = false;
                imageSlideshowTimer.Enabled = true;


                // The image is shown before the video is hidden, stopped and closed, so the
                // previous video's file is released.
                myImage.Visibility = Visibility.Visible;
                myVideo.Visibility = Visibility.Hidden;
                myVideo.Stop();
                myVideo.Close();

                Uri tmpBlankUri = new Uri("about:blank", UriKind.Absolute);
                if (webView != null && webView.CoreWebView2 != null)
                {
                    webView.CoreWebView2.Navigate(tmpBlankUri.AbsoluteUri);
                }
                webView.Visibility = Visibility.Hidden;


                Console.WriteLine(" - REACH HERE");

            }
            catch (Exception exception) when (exception is NotSupportedException || exception is FileNotFoundException)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();

                myImage.Source = null;
                try
                {
                    fileWillBeDeleted = mixedMediaItem.localSource;
                }
                catch (IOException ioException)
                {

                    ioException.StackTrace.ToString();
                }
                exception.StackTrace.ToString();
                // A missing file holds the slot for its full time, while an unreadable format
                // skips to the next item at once.
                if (exception is FileNotFoundException)
                {
                    holdSlot(mixedMediaItem.image_slide_time);
                    return;
                }
                nextMedia();
            }


        }

        private void playWebsite(MixedMedia mixedMediaItem)
        {

            Console.WriteLine("PLAYING NEXT WEBSITE");

            try
            {

                Console.WriteLine("SOURCE: " + mixedMediaItem.source);
                // UriKind.Absolute rejects relative or malformed strings with UriFormatException,
                // which leads to a held slot.
                Uri uri = new Uri(mixedMediaItem.source, UriKind.Absolute);

                // If WebView2 is not ready yet, nothing is loaded, but the timer still runs and
                // the slot shows an empty view.
                if (webView != null && webView.CoreWebView2 != null)
                {
                    webView.CoreWebView2.Navigate(uri.AbsoluteUri);
                }

                // Start slideshow duration (in ms)
                websiteTimer = new System.Timers.Timer(mixedMediaItem.website_time * 1000);
                websiteTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnWebsiteEnd);
                websiteTimer.AutoReset = false;
                websiteTimer.Enabled = true;

                webView.Visibility = Visibility.Visible;
                myImage.Visibility = Visibility.Hidden;
                myImage.Source = null;
                myVideo.Visibility = Visibility.Hidden;
                myVideo.Stop();
                myVideo.Close();

                Console.WriteLine(" - REACH HERE");
            }
            catch (Exception exception) when (exception is NotSupportedException || exception is UriFormatException)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();

                myImage.Source = null;
                try
                {
                    fileWillBeDeleted = mixedMediaItem.localSource;
                }
                catch (IOException ioException)
                {

                    ioException.StackTrace.ToString();
                }
                exception.StackTrace.ToString();
                // A malformed URL holds the slot for website_time, while a NotSupportedException
                // skips at once.
                if (exception is UriFormatException)
                {
                    holdSlot(mixedMediaItem.website_time);
                    return;
                }
                nextMedia();
            }


        }

        // A slot that cannot be shown, its file already gone or its URL malformed, stays blank and
        // unreported for its time instead of skipping at once, which would recurse without end
        // when no item can play.
        private void holdSlot(int seconds)
        {
            tsStartShowing = -1;
            myVideo.Visibility = Visibility.Hidden;
            // Reuses imageSlideshowTimer so OnSlideshowEnd ends the held slot exactly as it ends
            // an image.
            imageSlideshowTimer = new System.Timers.Timer(seconds * 1000);
            imageSlideshowTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnSlideshowEnd);
            imageSlideshowTimer.AutoReset = false;
            imageSlideshowTimer.Enabled = true;
        }

        public void SetIsMuted(bool isMuted)
        {
            // Passes the mute flag straight to the video player; image and website slots are not
            // affected.
            myVideo.IsMuted = isMuted;
        }

        private void OnSlideshowEnd(Object source, System.Timers.ElapsedEventArgs e)
        {
            Console.WriteLine("ON SLIDESHOW END");

            // The null check is repeated on the UI thread because Unloaded or another advance may
            // null the timer between the pool-thread check and the dispatched call.
            if (imageSlideshowTimer != null)
            {
                Console.WriteLine("IMAGESLIDESHOWTIMER NOT NULL");
                this.Dispatcher.Invoke(() =>
                {
                    if (imageSlideshowTimer != null)
                    {
                        imageSlideshowTimer.Stop();
                        // Nulling the field before nextMedia means a late or duplicate Elapsed
                        // finds null and does not advance twice.
                        imageSlideshowTimer = null;

                        // Start play another media
                        nextMedia();
                    }
                });

            }
            else
            {
                Console.WriteLine("IMAGESLIDESHOWTIMER NULL");
            }

        }

        /// <summary>
        /// Blanks the page first and advances only when that navigation completes. The old page is
        /// therefore gone before the next item is shown. Without a CoreWebView2 there is no page,
        /// so it advances at once.
        /// </summary>
        private void OnWebsiteEnd(Object source, System.Timers.ElapsedEventArgs e)
        {

            Console.WriteLine("ON WEBSITE END");
            this.Dispatcher.Invoke(() =>
            {
                Uri tmpBlankUri = new Uri("about:blank", UriKind.Absolute);
                if (webView != null && webView.CoreWebView2 != null)
                {
                    webView.CoreWebView2.Navigate(tmpBlankUri.AbsoluteUri);
                    // The handler is attached after Navigate is called; it runs on the UI thread
                    // when the blank page finishes loading.
                    webView.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
                }
                else
                {
                    nextMedia();
                }
            });

        }
        private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // The handler detaches itself, so later about:blank navigations made by playVideo,
            // playImage or Unloaded do not trigger another advance.
            webView.CoreWebView2.NavigationCompleted -= CoreWebView2_NavigationCompleted;
            webView.Visibility = Visibility.Hidden;
            nextMedia();
        }

        public void SetBackgroundColor(String color, String transparent)
        {
            // The second argument is compared to the exact text "transparent"; any other value
            // uses the colour.
            if (transparent == "transparent")
            {
                this.Background = new SolidColorBrush(Colors.Transparent);
            }
            else
            {
                BrushConverter conv = new BrushConverter();
                // The colour is given without the hash sign; for example, "1E90FF" becomes
                // "#1E90FF" before conversion.
                this.Background = (Brush)conv.ConvertFrom("#" + color);
            }
        }


        public void Crop(String crop)
        {
            // "center" fills and crops the excess around the centre, "stretch" distorts to fill,
            // and any other value fits the whole media with bars.
            if (crop.Equals("center"))
            {
                myVideo.Stretch = Stretch.UniformToFill;
                myImage.Stretch = Stretch.UniformToFill;
                myVideo.VerticalAlignment = VerticalAlignment.Center;
                myVideo.HorizontalAlignment = HorizontalAlignment.Center;
            }
            else if (crop.Equals("stretch"))
            {
                myVideo.Stretch = Stretch.Fill;
                myImage.Stretch = Stretch.Fill;
            }
            else
            {
                myVideo.Stretch = Stretch.Uniform;
                myImage.Stretch = Stretch.Uniform;
            }
        }

        #region Click Event Handler
        // Register the routed event
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent
            (
             "Click",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
            typeof(FFMPEGMixedPlaylistWebViewControl)
            );

        // Provide CLR accessors for the event
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        // This method raises the Click event
        void RaiseClickEvent()
        {
            // The event args carry ClickEvent so that routing delivers them to Click handlers.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(FFMPEGMixedPlaylistWebViewControl.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        void OnClick()
        {
            RaiseClickEvent();
        }
        #endregion

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the 500 ms poll first, so it cannot restart the video that is closed just
            // below.
            if (checkVideoPlayingState != null)
            {
                checkVideoPlayingState.Stop();
                checkVideoPlayingState.Dispose();
                checkVideoPlayingState.Enabled = false;
            }

            myVideo.Stop();
            myVideo.Close();

            myImage.Source = null;

            // START INSERT LOG
            if (currentMediaIndex > -1)
            {
                // The Count check also covers the case where nextMedia returned early and left the
                // index past the end.
                if (mixedMediaItems != null && mixedMediaItems.Count > currentMediaIndex)
                {
                    if (tsStartShowing > -1)
                    {
                        long tsEndShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                        long duration = tsEndShowing - tsStartShowing;
                        if (duration > 0)
                        {
                            MixedMedia content = (MixedMedia)mixedMediaItems[currentMediaIndex];
                            AdsDisplayReport tmpAdsDisplayReport = new AdsDisplayReport(content.content_uuid, content.content_name, tsStartShowing, tsEndShowing, (int)Math.Round(duration / 1000.0f));
                            AdsDisplayReport.insert(tmpAdsDisplayReport);
                        }
                    }
                }
            }
            // END INSERT LOG

            Uri tmpBlankUri = new Uri("about:blank", UriKind.Absolute);
            if (webView != null && webView.CoreWebView2 != null)
            {
                webView.CoreWebView2.Navigate(tmpBlankUri.AbsoluteUri);
            }
            webView.Dispose(); // Stop music if currently playing, very important! if webview not stop when page changed but stil living - currently playing audio from the other website for example

            // Nulling imageSlideshowTimer makes both checks in OnSlideshowEnd fail, so a pending
            // image slot does not advance after unload.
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

        /// <summary>
        /// Works on the older WPF WebBrowser control rather than WebView2; it sets the IWebBrowser2
        /// Silent property, which suppresses script error dialogs.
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
                // The HRESULT return value is not checked; a null out value is what stops the
                // property set.
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    // Sets Silent through IDispatch late binding with PutDispProperty, since no
                    // managed IWebBrowser2 type is declared here.
                    webBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }
        }

        /// <summary>
        /// Declares only the single QueryService method that SetSilent needs to reach the browser
        /// object.
        /// </summary>
        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleServiceProvider
        {
            /// <summary>
            /// PreserveSig returns the HRESULT as an int instead of turning a failure into a thrown
            /// exception.
            /// </summary>
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid, [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }
    }
}
