/*
 * Shows one image from an absolute URL, optionally animated, and on unload records how long it was
 * shown and removes a file that failed to load. The display clock starts in the constructor, so
 * the reported duration runs from construction to Unloaded. setMetadata must be called before
 * unloading for a report to be written. Animation and scale are chosen by string, and unknown
 * values leave the image as it is. Left-button releases anywhere on the control bubble out as the
 * Click routed event.
 */
using System;
using System.IO;
using System.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Brivevex.Control
{
    /// <summary>
    /// Interaction logic for ImageControl.xaml
    /// </summary>
    public partial class ImageControl : UserControl
    {
        public ImageControl()
        {
            InitializeComponent();
            this.PreviewMouseLeftButtonUp += (sender, args) => OnClick();

            // Start save
            tsStartShowing = (long)(System.DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(System.DateTime.UtcNow).TotalMilliseconds);
        }

        string filePath = null;
        /// <summary>
        /// Set when loading fails; Unloaded then deletes filePath if the file still exists.
        /// </summary>
        bool isFileCorrupted = false;
        /// <summary>
        /// Stops the blink loop from restarting after unload.
        /// </summary>
        bool isUnloaded = false;
        /// <summary>
        /// Supplies content_uuid and content_name for the report; without it nothing is reported.
        /// </summary>
        JsonObject mMetadata = null;
        /// <summary>
        /// Milliseconds since 1970 UTC, stamped in the constructor with the same offset arithmetic
        /// used for the report's end time.
        /// </summary>
        long tsStartShowing = -1;

        public void setMetadata(JsonObject metadata)
        {
            mMetadata = metadata;
        }

        /// <summary>
        /// "none" and any unrecognised value leave the image still; the other three start their
        /// animation at once.
        /// </summary>
        public void BeginImageAnimation(string animationType)
        {
            if (animationType == "none")
            {

            }
            else if (animationType == "blink")
            {
                RunAnimationBlink();
            }
            else if (animationType == "fadein")
            {
                RunAnimationFadeIn();
            } else if (animationType == "rotate")
            {
                RunAnimationRotate();
            }
        }

        private void RunAnimationBlink()
        {
            var animation = new DoubleAnimation
            {
                From = 1.0,
                To = 0,
                Duration = new Duration(TimeSpan.FromSeconds(1))
            };

            var storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            Storyboard.SetTarget(storyboard, myImageControl);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath("Opacity"));
            // Restarting from Completed makes the blink repeat until the control is unloaded;
            // each cycle fades opacity from 1 to 0 over 1 s.
            storyboard.Completed += (x, y) =>
            {
                if (isUnloaded) return;
                // ... and when that completes, fire off a new fade-out storyboard.
                myImageControl.Opacity = 1;
                RunAnimationBlink();
            };
            storyboard.Begin();
        }

        /// <summary>
        /// Fades from invisible to full opacity over 5 s, then pins Opacity at 1.
        /// </summary>
        private void RunAnimationFadeIn()
        {
            var animation = new DoubleAnimation
            {
                From = 0.0,
                To = 1,
                Duration = new Duration(TimeSpan.FromSeconds(5))
            };

            var storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            Storyboard.SetTarget(storyboard, myImageControl);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath("Opacity"));
            storyboard.Completed += (x, y) =>
            {
                myImageControl.Opacity = 1;
            };
            storyboard.Begin();
        }

        /// <summary>
        /// Spins the image around its centre once a second, forever. The animation is started on
        /// the transform before the transform is attached, and Unloaded stops it.
        /// </summary>
        private void RunAnimationRotate()
        {
            DoubleAnimation da = new DoubleAnimation();
            da.From = 0;
            da.To = 360;
            da.Duration = new Duration(TimeSpan.FromSeconds(1));
            da.RepeatBehavior = RepeatBehavior.Forever;
            RotateTransform rt = new RotateTransform();
            rt.BeginAnimation(RotateTransform.AngleProperty, da);
            myImageControl.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            myImageControl.RenderTransform = rt;

        }

        /// <summary>
        /// url must be absolute, such as a full file path; a relative one makes the Uri constructor
        /// throw a UriFormatException, which this catch does not take.
        /// </summary>
        public void SetImageURL(string url)
        {
            // Store for displaying ads report
            filePath = url;

            
            // Load for displaying ads
            System.Console.WriteLine("URL: " + url);
            try
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(url, UriKind.Absolute);
                bitmapImage.EndInit();
                myImageControl.Source = bitmapImage;
            }
            catch (Exception ex) when (ex is NotSupportedException || ex is FileNotFoundException)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                myImageControl.Source = null;

                isFileCorrupted = true; // Order to delete when finish display

                // Deletes at once; if that throws, the corrupted flag lets Unloaded try again.
                try
                {
                    File.Delete(filePath);
                }
                catch (IOException ex3)
                {
                    ex3.StackTrace.ToString();
                }

                ex.StackTrace.ToString();
            }
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageControl));

        /// <summary>
        /// Unknown values keep the current Stretch. "centercrop" fills and crops, "inside" fits
        /// with margins, and "stretch" distorts to fill.
        /// </summary>
        public void SetScaleType(String scaleType)
        {
            if(scaleType == "centercrop")
            {
                myImageControl.Stretch = System.Windows.Media.Stretch.UniformToFill;

            }
            else if (scaleType == "inside")
            {
                myImageControl.Stretch = System.Windows.Media.Stretch.Uniform;

            } else if (scaleType == "stretch")
            {
                myImageControl.Stretch = System.Windows.Media.Stretch.Fill;

            }
        }

        /// <summary>
        /// color is hex without the leading '#'; a transparent value of "transparent" overrides it.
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

        private void RaiseClickEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(ImageControl.ClickEvent);
            RaiseEvent(args);
        }

        private void OnClick()
        {
            RaiseClickEvent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            myImageControl.Source = null;
            // The blink stops restarting and the endless rotation is removed, so neither keeps
            // the control alive.
            isUnloaded = true;
            (myImageControl.RenderTransform as RotateTransform)?.BeginAnimation(RotateTransform.AngleProperty, null);

            // Save the image ads
            if (BrivevexConfig.isEnableAdsReport == 1 && mMetadata != null && tsStartShowing > -1)
            {

                // Add to reporting
                long tsStopShowing = (long)(System.DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(System.DateTime.UtcNow).TotalMilliseconds);
                // Example: shown from 10000 ms to 17400 ms gives 7400 ms, which rounds to 7 s.
                long duration = tsStopShowing - tsStartShowing;
                if (duration > 0)
                {
                    int durationInSecond = (int)Math.Round(duration / 1000f);

                    Brivevex.Models.AdsDisplayReport report = new Brivevex.Models.AdsDisplayReport((string)mMetadata["content_uuid"], (string)mMetadata["content_name"], tsStartShowing, tsStopShowing, durationInSecond);
                    // Save
                    Brivevex.Models.AdsDisplayReport.insert(report);
                }

            }

            // Remove corrupted file
            if (isFileCorrupted && File.Exists(filePath))
            {
                // Deletion is retried only while the load-failure flag is set and the file still
                // exists.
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
