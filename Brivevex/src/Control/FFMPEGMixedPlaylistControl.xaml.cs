/*
 * Plays cached images, videos and web pages in one area, one at a time in a loop, and records how
 * long each was shown. SetMixedMediaItems keeps the playable items, then StartPlay enters
 * nextMedia, the single advance point: it reports the item just left, stamps a new start time,
 * wraps the index, deletes a file flagged as bad and hands off to playVideo, playImage or
 * playWebsite. Images and pages advance from one-shot timers, videos from player events. Timer
 * callbacks reach the controls through the Dispatcher, and Unloaded stops playback, reports the
 * last item and cancels pending timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace Brivevex.Control
{
    public partial class FFMPEGMixedPlaylistControl : UserControl
    {
        /// <summary>
        /// Holds only playable items, each cast to Brivevex.Models.MixedMedia wherever it is read;
        /// SetMixedMediaItems rebuilds it and currentMediaIndex indexes it.
        /// </summary>
        ArrayList mixedMediaItems;
        /// <summary>
        /// Maps an item's remote source to a file name under BrivevexConfig.LOCAL_DIRECTORY; the
        /// constructor stores the caller's dictionary itself, so changes the caller makes show up
        /// on the next SetMixedMediaItems.
        /// </summary>
        Dictionary<string, string> cachedDownloadFile;

        /// <summary>
        /// Handlers attach to the bubbling ClickEvent, so a parent element can also catch the click
        /// through the routed event system.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FFMPEGMixedPlaylistControl));
        private System.Timers.Timer imageSlideshowTimer;
        private System.Timers.Timer websiteTimer;
        /// <summary>
        /// Polls every 500 ms from the constructor until Unloaded, restarting a visible, open video
        /// that is not playing.
        /// </summary>
        private System.Timers.Timer checkVideoPlayingState;
        /// <summary>
        /// Index of the item on screen; StartPlay sets it to -1 so that the first advance lands on
        /// 0.
        /// </summary>
        int currentMediaIndex = 0;
        /// <summary>
        /// Path of a file that failed to play; the next nextMedia deletes it before showing
        /// anything, and leaves it set if deletion throws, so it is retried.
        /// </summary>
        String fileWillBeDeleted = null;
        /// <summary>
        /// Start of the current item in milliseconds since 1970 UTC; -1 means there is no item
        /// whose showing time should be reported.
        /// </summary>
        long tsStartShowing = -1;

        /// <summary>
        /// The dictionary maps a remote source to a file name under BrivevexConfig.LOCAL_DIRECTORY;
        /// it must be filled before SetMixedMediaItems is called.
        /// </summary>
        public FFMPEGMixedPlaylistControl(Dictionary<string, string> cachedDownloadFile)
        {
            InitializeComponent();
            this.cachedDownloadFile = cachedDownloadFile;

            // Any left-button release over the control becomes a Click; OnClick raises the routed
            // event.
            this.PreviewMouseLeftButtonUp += (sender, args) => OnClick();

            myVideo.Stretch = Stretch.UniformToFill;
            myImage.Stretch = Stretch.UniformToFill;
            myImage.Visibility = Visibility.Hidden;
            myVideo.Visibility = Visibility.Hidden;

            myVideo.MediaReady += MyMediaElement_MediaReady;
            myVideo.MediaFailed += MyMediaElement_MediaFailed1;


            checkVideoPlayingState = new System.Timers.Timer();
            checkVideoPlayingState.Elapsed += new ElapsedEventHandler(CheckVideoPlayingState_Elapsed);
            checkVideoPlayingState.Interval = 500;
            checkVideoPlayingState.Enabled = true;

            myWebBrowser.Visibility = Visibility.Hidden;
            myWebBrowser.LoadCompleted += MyWebBrowser_LoadCompleted;
        }

        private void MyWebBrowser_LoadCompleted(Object sender, NavigationEventArgs e)
        {
        }

        // Assign this to the browser's Navigated event.  It hides script error dialogs.
        public void OnNavigated(Object sender, NavigationEventArgs e)
        {
            // SetSilent needs a loaded document; before one exists Document is null and the call
            // does nothing.
            SetSilent(this.myWebBrowser, true); // make it silent
        }

        private void CheckVideoPlayingState_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so touching myVideo has
            // to go through the Dispatcher.
            Dispatcher.Invoke(new Action(() =>
            {
                // All three checks keep a hidden player, or one with no media open, from being
                // started; only a shown, open, stopped video is resumed.
                if (myVideo.Visibility == Visibility.Visible && myVideo.IsPlaying == false && myVideo.IsOpen)
                {
                    myVideo.Play();
                }
            }));
        }

        /// <summary>
        /// Skips a video that the Unosquare.FFME player cannot play: its cached file is flagged and
        /// the nextMedia call below deletes it before opening the next item. The item itself stays
        /// in the list.
        /// </summary>
        private void MyMediaElement_MediaFailed1(Object sender, Unosquare.FFME.Common.MediaFailedEventArgs e)
        {
            Brivevex.Models.MixedMedia mediaItem = (Brivevex.Models.MixedMedia)mixedMediaItems[currentMediaIndex];
            fileWillBeDeleted = mediaItem.localSource;
            nextMedia();
        }
        

        /// <summary>
        /// Starts playback once the player reports the media ready, unless it is already playing
        /// from the Play call in playVideo.
        /// </summary>
        private void MyMediaElement_MediaReady(Object sender, EventArgs e)
        {
            if (myVideo.IsPlaying)
            {
                System.Console.WriteLine("IS PLAYING");
            }
            else
            {
                System.Console.WriteLine("IS NOT PLAYING");
                myVideo.Play();
            }
        }

        /// <summary>
        /// Videos get no timer, so a video's slot ends only when an end or failure handler like
        /// this one calls nextMedia.
        /// </summary>
        private void DoMediaEnded(Object sender, RoutedEventArgs e)
        {
            nextMedia();

        }

        private void myMediaElement_MediaEnded(object sender, EventArgs e)
        {
            nextMedia();
        }


        /// <summary>
        /// Must follow SetMixedMediaItems; the -1 index, together with the initial -1
        /// tsStartShowing, makes the first nextMedia report nothing and show item 0.
        /// </summary>
        public void StartPlay()
        {
            currentMediaIndex = -1;
            nextMedia();
        }

        /// <summary>
        /// Builds a fresh list, keeping websites as they are and keeping images or videos only when
        /// their source has a cached file; other types are dropped. Kept items are the caller's
        /// objects, given an absolute localSource in place. Example: image A cached, video B not
        /// cached and website C give [A, C].
        /// </summary>
        public void SetMixedMediaItems(ArrayList mixedMediaItems)
        {
            this.mixedMediaItems = new ArrayList();

            for (int i = 0; i < mixedMediaItems.Count; i++)
            {
                Brivevex.Models.MixedMedia mediaItem = (Brivevex.Models.MixedMedia)mixedMediaItems[i];

                string media = null;
                if (mediaItem.type == "image")
                {
                    media = mediaItem.source;
                }
                else if (mediaItem.type == "video")
                {
                    media = mediaItem.source;
                }
                else if (mediaItem.type == "website")
                {
                    // For website, no need for cached file
                    this.mixedMediaItems.Add(mediaItem);
                    continue;
                }


                if (media != null && cachedDownloadFile.ContainsKey(media))
                {
                    // Joined by plain concatenation, so LOCAL_DIRECTORY must carry its own
                    // trailing separator for the later absolute Uri to name the file.
                    mediaItem.localSource = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFile[media];
                    this.mixedMediaItems.Add(mediaItem);
                }
            }
        }

        /// <summary>
        /// Same skip as the FFME failure handler, for a handler that takes WPF's
        /// ExceptionRoutedEventArgs.
        /// </summary>
        private void MyMediaElement_MediaFailed(Object sender, ExceptionRoutedEventArgs e)
        {
            Brivevex.Models.MixedMedia mediaItem = (Brivevex.Models.MixedMedia)mixedMediaItems[currentMediaIndex];
            fileWillBeDeleted = mediaItem.localSource;
            nextMedia();
        }

        

        /// <summary>
        /// Single advance point for StartPlay, the timers and the player events; it touches the
        /// controls, so it must run on the UI thread.
        /// </summary>
        private void nextMedia()
        {

            currentMediaIndex++;
            // The index is at least 0 here, so this returns only when the list is empty; a
            // non-empty list past its end wraps further down.
            if (currentMediaIndex >= mixedMediaItems.Count && mixedMediaItems.Count <= 0)
            {
                return;
            }
            // Check if we have already calculated
            int shownMediaIndex = currentMediaIndex - 1;
            // The item just left is the one before the new index. For example, leaving item 2 of 3
            // makes the index 3, reports item 2, then wraps the index to 0. After StartPlay or
            // holdSlot, tsStartShowing is -1 and nothing is reported.
            if (shownMediaIndex > -1 && mixedMediaItems != null && mixedMediaItems.Count > shownMediaIndex && tsStartShowing > -1)
            {
                // Local time since 1970 minus the local UTC offset gives UTC milliseconds since
                // 1970; at UTC+7, 14:00 local counts as 07:00 UTC.
                long tsStopShowing = (long)(System.DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(System.DateTime.UtcNow).TotalMilliseconds);
                long duration = tsStopShowing - tsStartShowing;
                if (duration > 0)
                {
                    Brivevex.Models.MixedMedia shownMedia = (Brivevex.Models.MixedMedia)mixedMediaItems[shownMediaIndex];
                    // Math.Round rounds halves to even: 3499 ms gives 3 s, 3500 ms gives 4 s and
                    // 2500 ms gives 2 s.
                    int durationInSecond = (int)Math.Round(duration / 1000f);

                    Brivevex.Models.AdsDisplayReport report = new Brivevex.Models.AdsDisplayReport(shownMedia.content_uuid, shownMedia.content_name, tsStartShowing, tsStopShowing, durationInSecond);
                    // Save
                    Brivevex.Models.AdsDisplayReport.insert(report);
                }

                
            }

            // Stamped before the next item is opened, so the time spent opening it counts toward
            // its shown duration.
            tsStartShowing = (long)(System.DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(System.DateTime.UtcNow).TotalMilliseconds);

            if (currentMediaIndex >= mixedMediaItems.Count)
                currentMediaIndex = 0;

            // Check if this file should be deleted
            if (fileWillBeDeleted != null && File.Exists(fileWillBeDeleted))
            {
                // The flag is cleared only on success; an IOException, such as one for a file
                // still in use, leaves it set for the next advance.
                try
                {
                    File.Delete(fileWillBeDeleted);
                    fileWillBeDeleted = null;
                }
                catch (IOException ex)
                {
                    ex.StackTrace.ToString();
                }

            }

            // Types other than video, image and website never reach here, because
            // SetMixedMediaItems drops them.
            Brivevex.Models.MixedMedia mediaItem = (Brivevex.Models.MixedMedia)mixedMediaItems[currentMediaIndex];
            if (mediaItem.type == "video")
            {
                Console.WriteLine("ON SLIDESHOW END NEXT IS SHOW VIDEO");
                playVideo(mediaItem);
            } else if (mediaItem.type == "image")
            {
                playImage(mediaItem);
            } else if (mediaItem.type == "website")
            {
                playWebsite(mediaItem);
            }
        }

        private void playVideo(Brivevex.Models.MixedMedia mediaItem)
        {
            myVideo.Open(new Uri(mediaItem.localSource, UriKind.Absolute));
            myVideo.Play();

            // The image source is cleared and the browser blanked, so the hidden controls let go
            // of their content while the video shows.
            myVideo.Visibility = Visibility.Visible;
            myImage.Visibility = Visibility.Hidden;
            myImage.Source = null;

            myWebBrowser.Navigate("about:blank");
            myWebBrowser.Visibility = Visibility.Hidden;
        }

        private void playImage(Brivevex.Models.MixedMedia mediaItem)
        {
            System.Console.WriteLine("PLAYING NEXT IMAGE");

            try
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                System.Console.WriteLine(" - SOURCE: " + mediaItem.source);
                System.Console.WriteLine(" - LOCAL SOURCE: " + mediaItem.localSource);
                System.Console.WriteLine(" - SLIDESHOW DURATION: " + mediaItem.image_slide_time.ToString());
                bitmapImage.UriSource = new Uri(mediaItem.localSource, UriKind.Absolute);
                bitmapImage.EndInit();
                myImage.Source = bitmapImage;


                // One-shot timer for the slide time in seconds (8 gives 8000 ms), ending in
                // OnSlideshowEnd. The field is replaced on each image. A slide time of zero or
                // less makes the Timer constructor throw an ArgumentException, which this catch
                // does not take.
                imageSlideshowTimer = new System.Timers.Timer(mediaItem.image_slide_time * 1000);
                imageSlideshowTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnSlideshowEnd);
                imageSlideshowTimer.AutoReset = false;

                imageSlideshowTimer.Enabled = true;

                myImage.Visibility = Visibility.Visible;
                myVideo.Visibility = Visibility.Hidden;
                myVideo.Stop();
                myVideo.Close();
                myWebBrowser.Navigate("about:blank");
                myWebBrowser.Visibility = Visibility.Hidden;
                System.Console.WriteLine(" - REACH HERE");
            }
            catch (Exception ex) when (ex is NotSupportedException || ex is FileNotFoundException)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                myImage.Source = null;
                try
                {
                    fileWillBeDeleted = mediaItem.localSource;
                }
                catch (IOException ex3)
                {
                    ex3.StackTrace.ToString();
                }

                ex.StackTrace.ToString();

                // A missing file keeps its slot for the slide time through holdSlot. An
                // unsupported format advances at once, and nextMedia then deletes that file, so
                // later passes over the item take the missing-file branch.
                if (ex is FileNotFoundException)
                {
                    holdSlot(mediaItem.image_slide_time);
                    return;
                }
                nextMedia();
            }
        }

        private void playWebsite(Brivevex.Models.MixedMedia mediaItem)
        {
            System.Console.WriteLine("PLAYING NEXT WEBSITE");

            try
            {
                System.Console.WriteLine("SOURCE: " + mediaItem.source);
                myWebBrowser.Navigate(new Uri(mediaItem.source, UriKind.Absolute));

                // Same one-shot scheme as for images, using website_time seconds and ending in
                // OnWebsiteEnd.
                websiteTimer = new System.Timers.Timer(mediaItem.website_time * 1000);
                websiteTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnWebsiteEnd);
                websiteTimer.AutoReset = false;

                websiteTimer.Enabled = true;

                myWebBrowser.Visibility = Visibility.Visible;
                myImage.Visibility = Visibility.Hidden;
                myImage.Source = null;
                myVideo.Visibility = Visibility.Hidden;
                myVideo.Stop();
                myVideo.Close();
                System.Console.WriteLine(" - REACH HERE");
            }
            catch (Exception ex) when (ex is NotSupportedException || ex is UriFormatException)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                myImage.Source = null;
                try
                {
                    fileWillBeDeleted = mediaItem.localSource;
                }
                catch (IOException ex3)
                {
                    ex3.StackTrace.ToString();
                }

                ex.StackTrace.ToString();

                // A malformed URL holds its slot through holdSlot, while a NotSupportedException
                // advances at once.
                if (ex is UriFormatException)
                {
                    holdSlot(mediaItem.website_time);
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
            // Clearing the start time keeps the next advance from reporting the blank slot.
            tsStartShowing = -1;
            myVideo.Visibility = Visibility.Hidden;
            // Reuses imageSlideshowTimer and OnSlideshowEnd, so Unloaded cancels a held slot the
            // same way as an image.
            imageSlideshowTimer = new System.Timers.Timer(seconds * 1000);
            imageSlideshowTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnSlideshowEnd);
            imageSlideshowTimer.AutoReset = false;
            imageSlideshowTimer.Enabled = true;
        }

        public void SetIsMuted(bool isMuted)
        {
            myVideo.IsMuted = isMuted;
        }

        private void OnSlideshowEnd(object sender, ElapsedEventArgs e)
        {
            System.Console.WriteLine("ON SLIDESHOW END");
            // The timer is nulled on the UI thread; a callback that fires after Unloaded cleared
            // it, before or after this check, does nothing.
            if (imageSlideshowTimer != null)
            {

                Dispatcher.Invoke(new Action(() =>
                {
                    if (imageSlideshowTimer == null) return;
                    // Nulling must come before nextMedia, which may store a new timer in this same
                    // field through playImage or holdSlot.
                    imageSlideshowTimer.Stop();
                    imageSlideshowTimer = null;

                    nextMedia();
                }));
            }

            
        }

        private void OnWebsiteEnd(object sender, ElapsedEventArgs e)
        {
            System.Console.WriteLine("ON WEBSITE END");
            // Runs on the UI thread because the timer fires on a pool thread; the page is blanked
            // before the next item is chosen.
            Dispatcher.Invoke(new Action(() =>
            {
                myWebBrowser.Navigate("about:blank");
                myWebBrowser.Visibility = Visibility.Hidden;
                nextMedia();
            }));
        }

        /// <summary>
        /// color is hex without the leading '#', such as FF0000 for red or 80FF0000 with alpha; a
        /// transparent value of "transparent" overrides it.
        /// </summary>
        public void SetBackgroundColor(string color, string transparent)
        {
            // Make cropping transparent
            if (transparent == "transparent")
            {
                this.Background = new SolidColorBrush(Colors.Transparent);
            }
            else
            {
                var bc = new BrushConverter();
                this.Background = (Brush)bc.ConvertFrom("#" + color);
            }
        }

        public void Crop(string crop)
        {
            // crop must not be null. "center" fills the area and crops around the middle,
            // "stretch" distorts the item to fill, and any other value fits the whole item with
            // margins.
            if (crop.Equals("center"))
            {
                // Change according myVideo
                myVideo.Stretch = System.Windows.Media.Stretch.UniformToFill;
                myImage.Stretch = System.Windows.Media.Stretch.UniformToFill;
                myVideo.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                myVideo.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }
            else if (crop.Equals("stretch"))
            {
                // Change according myVideo
                myVideo.Stretch = System.Windows.Media.Stretch.Fill;
                myImage.Stretch = System.Windows.Media.Stretch.Fill;
            }
            else
            {
                // Change according myVideo
                myVideo.Stretch = System.Windows.Media.Stretch.Uniform;
                myImage.Stretch = System.Windows.Media.Stretch.Uniform;
            }
        }

        private void RaiseClickEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(FFMPEGMixedPlaylistControl.ClickEvent);
            RaiseEvent(args);
        }

        private void OnClick()
        {
            RaiseClickEvent();
        }

        /// <summary>
        /// Ends playback: polling, video, image, browser and both timers are shut down, and the
        /// item on screen is reported.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Cancel checkVideoPlayingState timer
            if (checkVideoPlayingState != null)
            {
                checkVideoPlayingState.Stop();
                checkVideoPlayingState.Dispose();
                checkVideoPlayingState.Enabled = false;
            }

            myVideo.Stop();
            myVideo.Close();
            myImage.Source = null;

            // Stop ads report, calculate the last one before it stop displaying the content
            if (currentMediaIndex > -1 && mixedMediaItems != null && mixedMediaItems.Count > currentMediaIndex && tsStartShowing > -1)
            {
                // Unlike nextMedia, this reports the current item, which is still on screen when
                // the control unloads.
                long tsStopShowing = (long)(System.DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(System.DateTime.UtcNow).TotalMilliseconds);
                long duration = tsStopShowing - tsStartShowing;
                if (duration > 0)
                {
                    Brivevex.Models.MixedMedia shownMedia = (Brivevex.Models.MixedMedia)mixedMediaItems[currentMediaIndex];
                    int durationInSecond = (int)Math.Round(duration / 1000f);

                    Brivevex.Models.AdsDisplayReport report = new Brivevex.Models.AdsDisplayReport(shownMedia.content_uuid, shownMedia.content_name, tsStartShowing, tsStopShowing, durationInSecond);
                    // Save
                    Brivevex.Models.AdsDisplayReport.insert(report);
                }
            }

            myWebBrowser.Navigate("about:blank");
            myWebBrowser.Dispose();

            // Nulling the field makes an OnSlideshowEnd callback that is already in flight do
            // nothing.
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
        /// Turns off script error dialogs through the COM browser behind the document: the
        /// document's service provider yields the browser object, and its Silent property is set by
        /// late-bound IDispatch. This does nothing until a document exists.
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
                // Because of PreserveSig, a failing HRESULT is returned rather than thrown; only
                // the null check decides whether the property is set.
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    webBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }
        }

        /// <summary>
        /// COM service-provider interface, declared so that the browser's document can be cast to
        /// it.
        /// </summary>
        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleServiceProvider
        {
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid, [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }
    }
}
