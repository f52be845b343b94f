/*
 * Plays a list of downloaded videos one after another and starts again after the last.
 * SetDataVideo turns the program's URLs into local paths through the shared URL-to-file-name map,
 * leaving a null slot for each URL with no download. RunVideoProgram plays the slot at
 * currentDataVideo, and nextVideo advances and wraps that index when a video ends, fails or is
 * clicked. A failed file is remembered and deleted at the start of the next RunVideoProgram. When
 * slot 0 is empty, the hosting SignageWindow is asked to open its main window; if the control has
 * no window yet, the request waits for the Loaded event.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Json;
using System.Windows.Media;
using System.Windows.Input;

namespace Brivevex.Control
{
    public partial class VideoPlaylistControl : UserControl
    {
        /// <summary>
        /// Maps each program URL to a local file name under LOCAL_DIRECTORY. The map is held by
        /// reference and set to null on unload, so SetDataVideo cannot run after that.
        /// </summary>
        private Dictionary<string, string> cachedDownloadFile;
        private JsonObject mMetadata;
        /// <summary>
        /// Null until SetDataVideo runs; RunVideoProgram and nextVideo read its Length, so
        /// SetDataVideo must be called first.
        /// </summary>
        private string[] dataVideo = null;
        private int currentDataVideo = 0;
        /// <summary>
        /// Path of the last file that failed to play, kept until a delete at the start of
        /// RunVideoProgram succeeds.
        /// </summary>
        private string fileWillBeDeleted = null;
        private long tsStartShowing = -1;
        /// <summary>
        /// Set when the main window had to be opened before the control was in a window; the Loaded
        /// handler acts on it.
        /// </summary>
        private bool isWaitingToGetWindowForOpenMainWindow = false;

        public VideoPlaylistControl(Dictionary<string, string> cachedDownloadFile)
        {
            InitializeComponent();

            this.cachedDownloadFile = cachedDownloadFile;

            this.PreviewMouseLeftButtonUp += (sender, args) => OnClick();
            myMediaElement.MouseDown += MyMediaElement_MouseDown;
            myMediaElement.Stretch = Stretch.UniformToFill;

            myMediaElement.MediaFailed += MyMediaElement_MediaFailed;

            Loaded += VideoPlaylistControl_Loaded;
        }

        private void MyMediaElement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("CLICKED");
            // Shows a message box, then skips to the next entry.
            nextVideo();
        }

        private void VideoPlaylistControl_Loaded(object sender, RoutedEventArgs e)
        {
            if(isWaitingToGetWindowForOpenMainWindow)
            {
                // The cast requires the hosting window to be a SignageWindow.
                SignageWindow signageWindow = (SignageWindow)Window.GetWindow(this);
                signageWindow.openMainWindow();
            }
        }

        public void setMetadata(JsonObject metadata)
        {
            this.mMetadata = metadata;
        }

        public void SetIsMuted(bool isMuted)
        {
            myMediaElement.IsMuted = isMuted;
        }

        public void SetDataVideo(JsonValue videoprogram)
        {
            // The array is sized to the whole program, so slot i is program entry i. For example,
            // program [u1, u2, u3] with only u1 and u3 downloaded gives [dir+f1, null, dir+f3].
            dataVideo = new string[videoprogram.Count];
            for(int i = 0; i < videoprogram.Count; i++)
            {
                // Entries whose URL was never downloaded stay null but keep their index. Playback
                // skips them, so slot positions always match the program order.
                if (!cachedDownloadFile.ContainsKey((string)videoprogram[i])) continue;
                // The cached value is joined to LOCAL_DIRECTORY by plain concatenation, so the
                // directory string must carry its own trailing separator to give a valid path.
                dataVideo[i] = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFile[(string)videoprogram[i]];
                Console.WriteLine("URL: " + dataVideo[i]);
            }
        }

        public void RunVideoProgram()
        {
            Console.WriteLine("RUN VIDEO PROGRAM");
            // UTC epoch milliseconds, taken again each time an entry starts.
            tsStartShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
            // The failed file is deleted here, before a new Source is set. On IOException the path
            // stays recorded, so the next call tries again.
            if (fileWillBeDeleted != null && File.Exists(fileWillBeDeleted))
            {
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

            // An empty program returns here, because index 0 is not below a length of 0.
            if (currentDataVideo >= dataVideo.Length) return;
            // With [a, null, c], the end of a moves to index 1, which is null, so nextVideo goes
            // straight on to c; after c the index wraps to 0 and a plays. With [null, b], wrapping
            // after b lands on the empty slot 0, so the main window is requested instead of
            // skipping, and playback stops there.
            if (dataVideo[currentDataVideo] == null)
            {
                if (currentDataVideo == 0)
                {
                    // GetWindow returns null before the control is attached; the Loaded handler
                    // then makes the request.
                    SignageWindow signageWindow = (SignageWindow)Window.GetWindow(this);
                    if (signageWindow == null) { isWaitingToGetWindowForOpenMainWindow = true; return; }
                    signageWindow.openMainWindow();
                }
                else nextVideo();
                return;
            }
            Console.WriteLine("VIDEO AT : " + currentDataVideo + " IS : " + dataVideo[currentDataVideo]);
            myMediaElement.Source = new Uri(dataVideo[currentDataVideo], UriKind.Absolute);
            myMediaElement.Play();
        }

        private void MyMediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            Console.WriteLine("DEBUG -> MEDIA FAILED BECAUSE: " + e.ErrorException.Message);

            // The index still points at the failed entry here, so its path is recorded before
            // nextVideo moves on.
            fileWillBeDeleted = dataVideo[currentDataVideo];
            nextVideo();
        }

        /// <summary>
        /// color is hex without the '#', such as "00FF00"; an exact "transparent" in the second
        /// argument overrides it.
        /// </summary>
        public void SetBackgroundColor(string color, string transparent)
        {
            if(transparent == "transparent")
            {
                this.Background = new SolidColorBrush(Colors.Transparent);
            }
            else
            {
                BrushConverter brushConverter = new BrushConverter();
                this.Background = (Brush)brushConverter.ConvertFrom("#" + color);
            }
        }

        /// <summary>
        /// Corner and center values use UniformToFill, with the alignment choosing the visible
        /// part. "stretch" uses Fill, and anything else shows the whole frame with Uniform. crop
        /// must not be null.
        /// </summary>
        public void Crop(string crop)
        {
            if (crop.Equals("topleft"))
            {
                myMediaElement.Stretch = Stretch.UniformToFill;
                myMediaElement.VerticalAlignment = VerticalAlignment.Top;
                myMediaElement.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else if (crop.Equals("topright"))
            {
                myMediaElement.Stretch = Stretch.UniformToFill;
                myMediaElement.VerticalAlignment = VerticalAlignment.Top;
                myMediaElement.HorizontalAlignment = HorizontalAlignment.Right;
            }
            else if (crop.Equals("bottomright"))
            {
                myMediaElement.Stretch = Stretch.UniformToFill;
                myMediaElement.VerticalAlignment = VerticalAlignment.Bottom;
                myMediaElement.HorizontalAlignment = HorizontalAlignment.Right;
            }
            else if (crop.Equals("bottomleft"))
            {
                myMediaElement.Stretch = Stretch.UniformToFill;
                myMediaElement.VerticalAlignment = VerticalAlignment.Bottom;
                myMediaElement.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else if (crop.Equals("center"))
            {
                myMediaElement.Stretch = Stretch.UniformToFill;
                myMediaElement.VerticalAlignment = VerticalAlignment.Center;
                myMediaElement.HorizontalAlignment = HorizontalAlignment.Center;
            }
            else if (crop.Equals("stretch"))
            {
                myMediaElement.Stretch = Stretch.Fill;
            }
            else
            {
                myMediaElement.Stretch = Stretch.Uniform;
            }
        }

        private void DoMediaEnded(object sender, RoutedEventArgs e)
        {
            // Advancing after every finished video is what makes the list loop.
            nextVideo();
        }

        private void nextVideo()
        {
            // Wraps around: with a length of 3, index 2 becomes 3 and then 0. Each null slot adds
            // one nested nextVideo/RunVideoProgram call, and the chain ends at a playable entry or
            // at slot 0.
            currentDataVideo++;
            if (currentDataVideo >= dataVideo.Length)
            {
                // An empty array returns without starting anything.
                if (dataVideo.Length == 0) return;
                currentDataVideo = 0;
            }
            RunVideoProgram();
        }

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
               "Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VideoPlaylistControl));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(VideoPlaylistControl.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        private void OnClick()
        {
            RaiseClickEvent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            myMediaElement.Stop();
            myMediaElement.Close();
            myMediaElement.Source = null;

            // After this, SetDataVideo would fail on the null map.
            cachedDownloadFile = null;
        }
    }
}
