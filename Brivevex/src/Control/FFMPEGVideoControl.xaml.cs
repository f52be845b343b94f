/*
 * Plays one video file in a cropped frame, loops it, and records how long it was on screen.
 * SetVideoURL opens the file, MediaReady starts playback, and a 500 ms timer restarts playback
 * whenever the media is open but stopped, including after the end-of-media rewind. A failed open
 * marks the file corrupted and deletes it, and unloading deletes it again if it still exists.
 * Unloading also stops the timer and closes the media. When reporting is enabled and metadata was
 * given, it also stores a display record covering the time from construction to unload.
 */
using Brivevex.Models;
using System;
using System.IO;
using System.Json;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Unosquare.FFME.Common;

namespace Brivevex.Control
{
    public partial class FFMPEGVideoControl : UserControl
    {

        /// <summary>
        /// Set by either failure handler and checked on unload to decide whether the file at
        /// filePath is deleted again.
        /// </summary>
        bool isFileCorrupted = false;
        string filePath = null;

        /// <summary>
        /// Set through setMetadata; the unload report casts its "content_uuid" and "content_name"
        /// entries to strings.
        /// </summary>
        JsonObject mMetadata;
        /// <summary>
        /// UTC milliseconds since the Unix epoch when the control was built; the value -1 blocks
        /// the report on unload.
        /// </summary>
        long tsStartShowing = -1;

        System.Timers.Timer checkVideoPlayingState;


        public FFMPEGVideoControl()
        {
            InitializeComponent();

            // Left clicks anywhere over the control, including over the video, are re-raised as
            // the bubbling Click routed event.
            this.PreviewMouseLeftButtonUp += (sender, args) =>
                this.OnClick();
            myMediaElement.Stretch = Stretch.UniformToFill;

            myMediaElement.MediaReady += MyMediaElement_MediaReady;
            myMediaElement.MediaFailed += MyMediaElement_MediaFailed1;

            // The timer polls every 500 ms and resumes playback whenever media is open but not
            // playing. It runs on a thread-pool thread, so the check goes through the Dispatcher.
            checkVideoPlayingState = new System.Timers.Timer();
            checkVideoPlayingState.Elapsed += CheckVideoPlayingState_Elapsed;
            checkVideoPlayingState.Interval = 500;
            checkVideoPlayingState.Enabled = true;

            // Subtracting the local UTC offset turns local clock time into UTC epoch milliseconds:
            // with a +2 h offset the local difference is 7,200,000 ms too large, and that amount
            // is removed.
            tsStartShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - (long)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds;
        }

        private void CheckVideoPlayingState_Elapsed(object sender, ElapsedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (!myMediaElement.IsPlaying && myMediaElement.IsOpen)
                {
                    myMediaElement.Play();
                }
            }));
        }

        /// <summary>
        /// Starts playback as soon as the media is open, so calling SetVideoURL is enough to show
        /// the video.
        /// </summary>
        private void MyMediaElement_MediaReady(object sender, EventArgs e)
        {
            if (myMediaElement.IsPlaying)
            {
                System.Console.WriteLine("IS PLAYING");
            }
            else
            {
                System.Console.WriteLine("IS NOT PLAYING");
                myMediaElement.Play();
            }
        }

        /// <summary>
        /// Marks the file corrupted and deletes it so a later fetch can replace it; only
        /// IOException is caught, so other exceptions from File.Delete leave the handler.
        /// </summary>
        private void MyMediaElement_MediaFailed1(object sender, MediaFailedEventArgs e)
        {
            isFileCorrupted = true;

            //Delete cache and redownload file
            try
            {
                File.Delete(filePath);

            }
            catch (IOException ioEx)
            {
                ioEx.StackTrace.ToString();
            }
        }

        public void setMetadata(JsonObject metadata)
        {
            this.mMetadata = metadata;
        }


        /// <summary>
        /// The string is parsed as an absolute URI, so a relative path throws. The same string is
        /// the path deleted when playback fails.
        /// </summary>
        public void SetVideoURL(string url)
        {
            this.filePath = url;
            myMediaElement.Open(new Uri(filePath, UriKind.Absolute));
        }

        private void MyMediaElement_MediaFailed(object sender, System.Windows.ExceptionRoutedEventArgs e)
        {
            isFileCorrupted = true;

            //Delete cache and redownload file
            try
            {
                File.Delete(filePath);

            }
            catch (IOException ioEx)
            {
                ioEx.StackTrace.ToString();
            }
        }

        public void SetIsMuted(bool isMuted)
        {


            myMediaElement.IsMuted = isMuted;

        }

        /// <summary>
        /// Any value other than "transparent" is read as hex after a leading "#", so "FF0000" is
        /// red and "80FF0000" is half-transparent red; text the converter cannot parse throws.
        /// </summary>
        public void SetBackgroundColor(string color, string transparent)
        {
            if (transparent == "transparent")
            {
                this.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
            }
            else
            {
                var bc = new BrushConverter();
                this.Background = (Brush)bc.ConvertFrom("#" + color);
            }

        }


        /// <summary>
        /// UniformToFill scales the video until the frame is covered and clips the overflow, and
        /// the alignment picks which corner, or the center, stays visible. "stretch" distorts the
        /// video to fill the frame and keeps the alignment from earlier calls. Any other name
        /// letterboxes the video with Uniform. A null name throws.
        /// </summary>
        public void Crop(string crop)
        {
            if (crop.Equals("topleft"))
            {
                myMediaElement.Stretch = System.Windows.Media.Stretch.UniformToFill;
                myMediaElement.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                myMediaElement.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
            else if (crop.Equals("topright"))
            {
                myMediaElement.Stretch = System.Windows.Media.Stretch.UniformToFill;
                myMediaElement.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                myMediaElement.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;

            }
            else if (crop.Equals("bottomright"))
            {
                myMediaElement.Stretch = System.Windows.Media.Stretch.UniformToFill;
                myMediaElement.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                myMediaElement.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
            else if (crop.Equals("bottomleft"))
            {
                myMediaElement.Stretch = System.Windows.Media.Stretch.UniformToFill;
                myMediaElement.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                myMediaElement.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
            else if (crop.Equals("center"))
            {
                myMediaElement.Stretch = System.Windows.Media.Stretch.UniformToFill;
                myMediaElement.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                myMediaElement.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }
            else if (crop.Equals("stretch"))
            {
                myMediaElement.Stretch = System.Windows.Media.Stretch.Fill;
            }
            else
            {
                myMediaElement.Stretch = System.Windows.Media.Stretch.Uniform;
            }
        }

        /// <summary>
        /// Loops by seeking to one second into the video and playing again.
        /// </summary>
        private void DoMediaEnded(object sender, System.Windows.RoutedEventArgs e)
        {


            myMediaElement.Position = new TimeSpan(0, 0, 1);
            myMediaElement.Play();

        }

        /// <summary>
        /// Only rewinds; the 500 ms timer then finds open media that is not playing and calls Play.
        /// </summary>
        private void myMediaElement_MediaEnded(object sender, EventArgs e)
        {
            myMediaElement.Position = TimeSpan.FromMilliseconds(1);
        }

        /// <summary>
        /// Registered once per type; RaiseClickEvent sends it from this control up the element
        /// tree.
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(FFMPEGVideoControl));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ClickEvent);
            RaiseEvent(newEventArgs);
        }

        void OnClick()
        {
            RaiseClickEvent();
        }

        /// <summary>
        /// The timer stops first so it cannot restart the media being closed. The report is written
        /// next, and a corrupted file is removed last.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (checkVideoPlayingState != null)
            {
                checkVideoPlayingState.Stop();
                checkVideoPlayingState.Dispose();
                checkVideoPlayingState.Enabled = false;
            }

            System.Console.WriteLine("VIDEO UNLOADED");

            myMediaElement.Stop();
            myMediaElement.Close();

            if (BrivevexConfig.isEnableAdsReport == 1 && mMetadata != null && tsStartShowing > -1)
            {
                // Same UTC conversion as the constructor, so both ends use one clock and the
                // difference is the elapsed milliseconds.
                long tsEndShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - (long)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds;

                long duration = tsEndShowing - tsStartShowing;

                //1000 => ms
                if (duration > 0)
                {
                    // Duration is rounded to whole seconds: 12,600 ms gives 13. Math.Round rounds
                    // halves to even, so 2,500 ms gives 2. A zero or negative span, for example
                    // after a clock change, writes no record.
                    AdsDisplayReport adsDisplayReport = new AdsDisplayReport((string)mMetadata["content_uuid"], (string)mMetadata["content_name"], tsStartShowing, tsEndShowing, (int)Math.Round((float)duration / 1000));
                    AdsDisplayReport.insert(adsDisplayReport);
                }


            }


            if (isFileCorrupted && File.Exists(filePath))
            {
                //Delete cache and redownload file
                try
                {
                    File.Delete(filePath);

                }
                catch (IOException ioEx)
                {
                    ioEx.StackTrace.ToString();
                }
            }


        }
    }
}
