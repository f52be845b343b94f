/*
 * Plays a list of cached video files in order and wraps to the first after the last. SetDataVideo
 * maps each program id to a local path through the cache dictionary given to the constructor,
 * leaving gaps for ids that are not cached. RunVideoProgram opens the entry at the current index.
 * MediaEnded and MediaFailed both go through nextVideo, which advances, wraps and calls
 * RunVideoProgram again. A failed file is remembered and deleted at the start of the next run, and
 * a 500 ms timer restarts playback whenever media is open but stopped.
 */
using Brivevex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Unosquare.FFME.Common;

namespace Brivevex.Control
{
    public partial class FFMPEGVideoPlaylistControl : UserControl
    {

        /// <summary>
        /// Maps program ids to file names under the local directory. It is set to null on unload,
        /// so SetDataVideo works only before that.
        /// </summary>
        Dictionary<string, string> cachedDownloadFile = null;
        /// <summary>
        /// Same length and order as the program; a null slot is an id that the cache did not
        /// contain.
        /// </summary>
        string[] dataVideo = null;
        /// <summary>
        /// Index of the entry being shown; only nextVideo changes it.
        /// </summary>
        int currentDataVideo = 0;

        /// <summary>
        /// Path of the file that just failed, kept until RunVideoProgram deletes it; if the
        /// deletion fails, the path is kept for the next attempt.
        /// </summary>
        string fileWillBeDeleted = null;

        JsonObject mMetadata;

        long tsStartShowing = -1;

        System.Timers.Timer checkVideoPlayingState;


        public FFMPEGVideoPlaylistControl(Dictionary<string, string> cachedDownloadFile)
        {
            InitializeComponent();
            this.cachedDownloadFile = cachedDownloadFile;

            // Left clicks anywhere over the control are re-raised as the bubbling Click routed
            // event.
            this.PreviewMouseLeftButtonUp += (sender, args) =>
                this.OnClick();
            myMediaElement.Stretch = Stretch.UniformToFill;

            myMediaElement.MediaReady += MyMediaElement_MediaReady;
            myMediaElement.MediaFailed += MyMediaElement_MediaFailed1;

            checkVideoPlayingState = new System.Timers.Timer();
            checkVideoPlayingState.Elapsed += CheckVideoPlayingState_Elapsed;
            checkVideoPlayingState.Interval = 500;
            checkVideoPlayingState.Enabled = true;

            this.Loaded += new RoutedEventHandler(FFMPEGVideoPlaylistControl_Loaded);



        }

        /// <summary>
        /// Runs on a thread-pool thread, so the check is marshalled to the UI thread; Invoke blocks
        /// the timer thread until the check is done.
        /// </summary>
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
        /// Set when the first entry is missing before the control is in a window.
        /// </summary>
        bool isWaitingToGetWindowForOpenMainWindow = false;
        /// <summary>
        /// Completes the hand-off that RunVideoProgram could not make before the control had a
        /// window.
        /// </summary>
        private void FFMPEGVideoPlaylistControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!isWaitingToGetWindowForOpenMainWindow)
            {
                return;
            }

            SignageWindow signageWindow = (SignageWindow)Window.GetWindow(this);
            signageWindow.openMainWindow();


        }

        public void setMetadata(JsonObject metadata)
        {
            this.mMetadata = metadata;
        }

        public void SetIsMuted(bool isMuted)
        {


            myMediaElement.IsMuted = isMuted;

        }

        /// <summary>
        /// Example: program [A, B, C] with only A and C cached gives [dir+fileA, null, dir+fileC].
        /// The local directory and the cached name are joined with no separator added. Must run
        /// before RunVideoProgram, which reads this array.
        /// </summary>
        public void SetDataVideo(JsonValue videoprogram)
        {
            this.dataVideo = new string[videoprogram.Count];

            for (int i = 0; i < videoprogram.Count; i++)
            {
                if (!cachedDownloadFile.ContainsKey((string)videoprogram[i]))
                    continue;

                this.dataVideo[i] = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFile[(string)videoprogram[i]];

                System.Console.WriteLine("URL: " + this.dataVideo[i]);

            }
        }

        public void RunVideoProgram()
        {

            // Restamped on every entry, so it marks when the current entry started.
            tsStartShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - (long)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds;

            // Deletes the previously failed file before the next one opens. The failed entry's
            // slot still holds its path, so the same path is opened again on the next lap.
            if (this.fileWillBeDeleted != null && File.Exists(this.fileWillBeDeleted))
            {
                //Delete cache and redownload file
                try
                {
                    File.Delete(this.fileWillBeDeleted);
                    this.fileWillBeDeleted = null;

                }
                catch (IOException ioEx)
                {
                    ioEx.StackTrace.ToString();
                }
            }





            // An empty program has no entry to play, so playback stops here.
            if (this.currentDataVideo >= this.dataVideo.Length) return;
            // A missing entry at position 0 hands control to the main window, at once or once the
            // control is loaded into one. A missing entry at any other position is skipped.
            if (this.dataVideo[this.currentDataVideo] == null)
            {
                if (this.currentDataVideo == 0)
                {
                    // The cast requires the host window to be a SignageWindow; GetWindow gives
                    // null while the control is in no window yet.
                    SignageWindow signageWindow = (SignageWindow)Window.GetWindow(this);
                    if (signageWindow == null)
                    {
                        isWaitingToGetWindowForOpenMainWindow = true;
                        return;
                    }
                    signageWindow.openMainWindow();
                }
                else
                    this.nextVideo();
            }
            else
            {
                // Stopping before Open keeps the previous entry from playing while the next one
                // loads; MediaReady then starts the new one.
                myMediaElement.Stop();
                myMediaElement.Open(new Uri(this.dataVideo[this.currentDataVideo], UriKind.Absolute));
            }
        }

        private void MyMediaElement_MediaReady(object sender, EventArgs e)
        {
            System.Console.WriteLine("MEDIA IS READY FOR INDEX: " + currentDataVideo.ToString());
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
        /// The index has not moved yet, so the slot at currentDataVideo holds the path that failed;
        /// skipping ahead keeps the playlist running.
        /// </summary>
        private void MyMediaElement_MediaFailed1(object sender, MediaFailedEventArgs e)
        {
            System.Console.WriteLine("DEBUG -> MEDIA FAILED BECAUSE: " + e.ErrorException.Message);
            //Delete cache and redownload file
            this.fileWillBeDeleted = this.dataVideo[this.currentDataVideo];
            this.nextVideo();


        }

        private void MyMediaElement_MediaFailed(object sender, System.Windows.ExceptionRoutedEventArgs e)
        {
            System.Console.WriteLine("DEBUG -> MEDIA FAILED BECAUSE: " + e.ErrorException.Message);
            //Delete cache and redownload file
            this.fileWillBeDeleted = this.dataVideo[this.currentDataVideo];
            this.nextVideo();


        }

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
        /// Same mapping as the single-video control: UniformToFill with an anchor corner or the
        /// center, Fill for "stretch", and Uniform for anything else.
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

        private void DoMediaEnded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.nextVideo();
        }

        /// <summary>
        /// Example with three entries: index 2 becomes 3, which wraps to 0 and replays the first.
        /// An empty program returns without a run. Missing slots recurse through RunVideoProgram
        /// until a present entry is found or slot 0 is reached.
        /// </summary>
        private void nextVideo()
        {
            this.currentDataVideo++;
            if (this.currentDataVideo >= this.dataVideo.Length && this.dataVideo.Length == 0)
            {
                return;
            }

            if (this.currentDataVideo >= this.dataVideo.Length)
            {
                this.currentDataVideo = 0;
            }
            this.RunVideoProgram();
        }

        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(FFMPEGVideoPlaylistControl));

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
        /// Stops the timer before closing the media so it cannot restart playback; after the cache
        /// map is dropped, a later SetDataVideo call throws.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (checkVideoPlayingState != null)
            {
                checkVideoPlayingState.Stop();
                checkVideoPlayingState.Dispose();
                checkVideoPlayingState.Enabled = false;
            }

            myMediaElement.Stop();
            myMediaElement.Close();

            this.cachedDownloadFile = null;
        }

        /// <summary>
        /// Both end handlers advance to the next entry without seeking, so each entry plays once
        /// per lap.
        /// </summary>
        private void myMediaElement_MediaEnded(object sender, EventArgs e)
        {
            this.nextVideo();
        }
    }
}
