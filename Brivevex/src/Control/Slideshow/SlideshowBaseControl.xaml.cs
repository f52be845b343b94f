/*
 * Base user control that shows slides on two image controls, myImageControl1 and myImageControl2.
 * Callers pass the slide list through SetDataImage and set direction, hold duration, scaling and
 * background. Then BeginSlideShow loads the first slide and its neighbour and hands over to
 * RunAnimationHide. The base versions of both animation methods are empty, so the animation loop
 * comes from subclasses. The protected fields hold the state that loop shares: slide paths and
 * metadata, the current and next indices, and the start time of the showing being timed.
 */
using Brivevex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Brivevex.Control.Slideshow
{
    /// <summary>
    /// Interaction logic for SlideshowBaseControl.xaml
    /// </summary>
    public partial class SlideshowBaseControl : System.Windows.Controls.UserControl
    {
        protected JsonObject mMetadata;
        /// <summary>
        /// Bubbling routed event, raised on each left-button release over the control and exposed
        /// through the Click accessors below.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SlideshowBaseControl));

        protected JsonObject[] mSlideshowMetadata = null;
        protected String[] dataImage = null;
        /// <summary>
        /// Unix time in UTC milliseconds when the current slide started showing; -1 means nothing
        /// is being timed and no report is due.
        /// </summary>
        protected long tsStartShowing = -1; // ms
        protected int currentDataImage = 0;
        protected int nextDataImage = 0;
        /// <summary>
        /// Maps a slide's src value to its cached file name, which SetDataImage appends to the
        /// local directory.
        /// </summary>
        protected Dictionary<string, string> cachedDownloadFiles;
        protected string dataDirection = null;
        protected int dataDuration = 0;
        /// <summary>
        /// When set, the file at this path is deleted the next time SetImageControlAnimation loads
        /// an image.
        /// </summary>
        protected string filePathWillBeDeleted = null;
        /// <summary>
        /// Set on unload; it makes SetImageControlAnimation return at once for storyboards that
        /// keep firing afterwards.
        /// </summary>
        protected bool isAlreadyUnloaded = false;

        public SlideshowBaseControl()
        {
            InitializeComponent();
            cachedDownloadFiles = BrivevexConfig.GetAllCachedResourceFiles();
            // PreviewMouseLeftButtonUp is a tunnelling event, so the release is seen even when a
            // child element handles it.
            PreviewMouseLeftButtonUp += (sender, args) => OnClick();
        }

        // implement data
        public void SetDataImage(JsonValue slideshow)
        {
            // Both arrays have one entry per slide and share indices; a slide whose src is not
            // cached keeps null in both, so it shows no image and is never reported.
            dataImage = new string[slideshow.Count];
            mSlideshowMetadata = new JsonObject[slideshow.Count];
            for (int i = 0; i < slideshow.Count; i++)
            {
                if (!cachedDownloadFiles.ContainsKey((string)slideshow[i]["src"]))
                {
                }
                else
                {
                    // The path is the local directory and the cached file name joined as plain
                    // strings.
                    dataImage[i] = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFiles[(string)slideshow[i]["src"]];
                    mSlideshowMetadata[i] = (JsonObject)slideshow[i];
                }
            }
        }

        /// <summary>
        /// SetDataImage must come first, since dataImage.Length is read here; the first slide is
        /// timed from this call.
        /// </summary>
        public void BeginSlideShow()
        {
            tsStartShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds
                    - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);

            int currentImage = 1;
            SetImageControlAnimation(myImageControl1, currentDataImage);
            // Picks the neighbour in the play direction with wraparound. With four slides and
            // currentDataImage 0, the right direction gives 1 and any other direction gives 3;
            // with one slide both controls get slide 0.
            if (dataDirection == "right")
            {
                nextDataImage = currentDataImage + 1;
                if (nextDataImage >= dataImage.Length)
                {
                    nextDataImage = 0; // return to start
                }
            }
            else
            {
                nextDataImage = currentDataImage - 1;
                if (nextDataImage < 0)
                {
                    nextDataImage = dataImage.Length - 1;
                }
            }
            SetImageControlAnimation(myImageControl2, nextDataImage);

            // Control 1 is the one on screen first.
            RunAnimationHide(currentImage);
        }

        /// <summary>
        /// Loads slide targetDataImage from its local file into the given control. An unloaded
        /// control and out-of-range indices, such as those computed for an empty list, are skipped.
        /// </summary>
        protected void SetImageControlAnimation(Image myImage, int targetDataImage)
        {
            if (isAlreadyUnloaded) return;

            if (targetDataImage < 0 || targetDataImage >= dataImage.Length)
            {
                return;
            }

            // After an IOException from the delete, the path is still cleared, so each deletion is
            // tried once.
            if (filePathWillBeDeleted != null && File.Exists(filePathWillBeDeleted))
            {
                try
                {
                    File.Delete(filePathWillBeDeleted);
                }
                catch (IOException e)
                {
                    e.StackTrace.ToString();
                }

                filePathWillBeDeleted = null;
            }

            String target = dataImage[targetDataImage];

            // An uncached slide (null path) or a failed load leaves the control with no image
            // rather than the previous one.
            if (target != "" && target != null)
            {
                try
                {
                    BitmapImage carouselImage = new BitmapImage();
                    carouselImage.BeginInit();
                    // UriKind.Absolute requires the path built in SetDataImage to be absolute.
                    carouselImage.UriSource = new Uri(target, UriKind.Absolute);
                    carouselImage.EndInit();
                    myImage.Source = carouselImage;
                }
                catch (NotSupportedException e)
                {
                    myImage.Source = null;
                    e.StackTrace.ToString();
                }
                catch (FileNotFoundException e)
                {
                    myImage.Source = null;
                    e.StackTrace.ToString();
                }
                catch (IOException e)
                {
                    myImage.Source = null;
                    e.StackTrace.ToString();
                }
            }
            else
            {
                myImage.Source = null;
            }

        }

        public void SetDataDirection(String dataDirection)
        {
            this.dataDirection = dataDirection;
        }

        public void SetDataDuration(int dataDuration)
        {
            this.dataDuration = dataDuration;
        }

        public void SetScaleType(String scaleType)
        {

            // Any other value leaves Stretch as it was.
            if (scaleType == "centercrop")
            {
                myImageControl1.Stretch = System.Windows.Media.Stretch.UniformToFill;
                myImageControl2.Stretch = System.Windows.Media.Stretch.UniformToFill;
            }
            else if (scaleType == "inside")
            {
                myImageControl1.Stretch = System.Windows.Media.Stretch.Uniform;
                myImageControl2.Stretch = System.Windows.Media.Stretch.Uniform;
            }
            else if (scaleType == "stretch")
            {
                myImageControl1.Stretch = System.Windows.Media.Stretch.Fill;
                myImageControl2.Stretch = System.Windows.Media.Stretch.Fill;
            }

        }

        public void SetBackgroundColor(String color, String transparent)
        {
            if (transparent == "transparent")
            {
                Background = new SolidColorBrush(Colors.Transparent);
            }
            else
            {
                BrushConverter converter = new BrushConverter();

                // color holds hex digits without the leading '#', so FF0000 becomes #FF0000.
                Background = (Brush)converter.ConvertFrom("#" + color);
            }
        }

        virtual protected void RunAnimationHide(int currentImage)
        {
        }

        virtual protected void RunAnimationShow(int currentImage)
        {
        }

        /// <summary>
        /// Clears both image sources and the cache map; the flag keeps later storyboard callbacks
        /// from loading images.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            System.Console.WriteLine("SLIDESHOW UNLOADED");
            myImageControl1.Source = null;
            myImageControl2.Source = null;
            cachedDownloadFiles = null;
            isAlreadyUnloaded = true;

            // This reports the slide that was on screen when the control was unloaded. Without
            // metadata, the storyboards that go on running afterwards report nothing more.
            reportShowing();
            mSlideshowMetadata = null;
        }

        /// <summary>
        /// Reports the showing of the current slide. tsStartShowing is -1 when no slide is
        /// currently being timed, which avoids a second report.
        /// </summary>
        protected void reportShowing()
        {
            if (BrivevexConfig.isEnableAdsReport == 1
                && mSlideshowMetadata != null && mSlideshowMetadata.Length > currentDataImage
                && tsStartShowing > -1)
            {
                long tsStopShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds
                        - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);

                // Rounded to whole seconds; 5,400 ms gives 5.
                long duration = tsStopShowing - tsStartShowing;
                if (duration > 0 && mSlideshowMetadata[currentDataImage] != null)
                {
                    AdsDisplayReport report = new AdsDisplayReport(
                    (string)mSlideshowMetadata[currentDataImage]["content_uuid"],
                    (string)mSlideshowMetadata[currentDataImage]["content_name"],
                    tsStartShowing,
                    tsStopShowing,
                    (int)Math.Round(duration / 1000f)
                    );

                    AdsDisplayReport.insert(report);
                }
                // Reset even when nothing was inserted, for example when the duration was not
                // positive.
                tsStartShowing = -1;
            }
        }

        // Provide CLR accessors for the Click event.
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// Raises Click from this control so that it bubbles up to its ancestors.
        /// </summary>
        void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(SlideshowBaseControl.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        void OnClick()
        {
            RaiseClickEvent();
        }

    }
}
