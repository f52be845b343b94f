/*
 * Plays one video file in a looping media element and reports how long it was on screen.
 * SetVideoURL loads and starts the file. A playback failure marks the file as corrupted and tries
 * to delete it. The unload handler stops the player and writes a display report, using the
 * metadata passed to setMetadata and the start time taken in the constructor; it then tries the
 * delete again. Crop and SetBackgroundColor adjust layout, and a left-button release inside the
 * control raises the bubbling Click routed event.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Json;
using System.Windows.Media;

namespace Brivevex.Control
{
    public partial class VideoControl : UserControl
    {
        private JsonObject mMetadata;
        private bool isFileCorrupted = false;
        private string filePath = null;
        private long tsStartShowing = -1;

        public VideoControl()
        {
            InitializeComponent();
            // The preview event tunnels down from the root, so the release is seen here before the
            // media element or another child can handle it.
            this.PreviewMouseLeftButtonUp += (sender, args) => OnClick();

            myMediaElement.Stretch = Stretch.UniformToFill;

            // Milliseconds since the Unix epoch in UTC: the local wall-clock span since the epoch,
            // minus the current local offset. At UTC+07:00, a local clock of 08:00 on the epoch
            // day gives 28,800,000 − 25,200,000 = 3,600,000 ms, which is one hour after the epoch
            // in UTC.
            tsStartShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
        }

        public void setMetadata(JsonObject metadata)
        {
            this.mMetadata = metadata;
        }

        public void SetVideoURL(string url)
        {
            // filePath is stored before playback starts because the failure handler deletes
            // whatever path it holds.
            filePath = url;
            myMediaElement.Source = new Uri(url, UriKind.Absolute);
            myMediaElement.MediaFailed += MyMediaElement_MediaFailed;
            myMediaElement.Play();
        }

        private void MyMediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // The flag makes the unload handler try the delete again when this attempt throws
            // IOException, which is caught here and goes no further.
            isFileCorrupted = true;
            try
            {
                File.Delete(filePath);
            }
            catch (IOException ex)
            {
                ex.StackTrace.ToString();
            }
        }

        public void SetIsMuted(bool isMuted)
        {
            myMediaElement.IsMuted = isMuted;
        }

        /// <summary>
        /// color is hex digits without the leading '#', such as "FF0000" for red or "80FF0000" for
        /// half-transparent red. An exact "transparent" in the second argument overrides color, and
        /// a string BrushConverter cannot parse makes this throw.
        /// </summary>
        public void SetBackgroundColor(string color, string transparent)
        {
            if (transparent == "transparent")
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
        /// Each corner and center value uses UniformToFill, which fills the control and trims the
        /// overflow, and the alignment picks the part that stays visible; for example, "topleft"
        /// keeps the top-left of the frame. "stretch" distorts to fill and keeps the current
        /// alignment, and any other value shows the whole frame letterboxed. crop must not be null,
        /// since Equals is called on it.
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
            // Loops by seeking to one second in rather than to zero, so the first second plays
            // only on the first pass.
            myMediaElement.Position = new TimeSpan(0, 0, 1);
            myMediaElement.Play();
        }

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
               "Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VideoControl));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        void RaiseClickEvent()
        {
            // The event is raised on this control and bubbles up to handlers on its ancestors.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(VideoControl.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        private void OnClick()
        {
            RaiseClickEvent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("VIDEO UNLOADED");
            // The player is stopped, closed and cleared before the delete further down, so the
            // element no longer points at the file.
            myMediaElement.Stop();
            myMediaElement.Close();
            myMediaElement.Source = null;

            // The showing is reported as the FFmpeg video control reports it.
            if (BrivevexConfig.isEnableAdsReport == 1 && mMetadata != null && tsStartShowing > -1)
            {
                // Same UTC epoch-millisecond formula as the constructor, so the two stamps can be
                // subtracted.
                long tsEndShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                long duration = tsEndShowing - tsStartShowing;
                // A zero or negative span, which happens if the clock moved back during playback,
                // writes no report.
                if (duration > 0)
                {
                    // The duration is rounded from milliseconds to seconds. Math.Round rounds
                    // halves to even, so 12,499 ms gives 12, 12,500 ms gives 12 and 13,500 ms
                    // gives 14.
                    Models.AdsDisplayReport.insert(new Models.AdsDisplayReport((string)mMetadata["content_uuid"], (string)mMetadata["content_name"], tsStartShowing, tsEndShowing, (int)Math.Round((float)duration / 1000)));
                }
            }

            // Only a file that failed to play is removed; the existence check skips the call when
            // the failure handler already deleted it.
            if (isFileCorrupted && File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (IOException ex)
                {
                    ex.StackTrace.ToString();
                }
                
            }
        }
    }
}
