/*
 * Shows an image or animated GIF taken from a path or URI, sets how it stretches and what
 * background sits behind it, and turns any left-button release on the control into a bubbling
 * Click routed event. SetImageURL gives a BitmapImage to WpfAnimatedGif's ImageBehavior, which
 * plays the frames on myImageControl, and Unloaded clears that source again. A local file that
 * fails to load is deleted from disk.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Json;
using Brivevex.Helpers;
using System.IO;
using WpfAnimatedGif;

namespace Brivevex.Control
{
    /// <summary>
    /// Interaction logic for AnimationControl.xaml
    /// </summary>
    public partial class AnimationControl : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Registered with Bubble routing, so a handler on any ancestor element also receives Click
        /// from this control.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent
            ("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AnimationControl));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public AnimationControl()
        {
            InitializeComponent();
            // PreviewMouseLeftButtonUp tunnels to the control before its children see the release,
            // so Click is raised even when a child marks the mouse-up handled; no press is
            // checked, so only the release over the control matters.
            PreviewMouseLeftButtonUp += (sender, args) => OnClick();
        }
        

        public void SetImageURL(String url)
        {
            try
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // UriKind.Absolute needs a full drive path or URI; a relative string throws
                // UriFormatException, which the catch filter below does not take, so it reaches
                // the caller.
                bitmapImage.UriSource = new Uri(url, UriKind.Absolute);
                // For a local file, EndInit does the load, so a missing file or an undecodable
                // format surfaces here as the exceptions caught below.
                bitmapImage.EndInit();
                ImageBehavior.SetAnimatedSource(myImageControl, bitmapImage);
            }
            catch (Exception e) when (e is NotSupportedException || e is FileNotFoundException)
            {
                // Collecting and waiting for finalizers first lets any handle left open by the
                // failed decode be released before File.Delete runs.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                myImageControl.Source = null;
                // File.Exists is false for web addresses, so only a local path is ever deleted.
                if (File.Exists(url))
                {
                    try
                    {
                        File.Delete(url);
                    }
                    catch (IOException ex)
                    {
                        ex.StackTrace.ToString();
                    }
                }
                e.StackTrace.ToString();
            }
        }

        public void SetScaleType(String scaleType)
        {
            // Matching is exact and case-sensitive; any other value, including null, keeps the
            // current Stretch.
            if (scaleType == "centercrop")
            {
                myImageControl.Stretch = Stretch.UniformToFill;
            }
            else if (scaleType == "inside")
            {
                myImageControl.Stretch = Stretch.Uniform;
            }
        }

        public void SetBackgroundColor(string color, string transparent)
        {
            // The transparent flag wins, and color is then ignored. Otherwise color is hex digits
            // without the '#', e.g. "FF8800" becomes "#FF8800", and ConvertFrom throws on text
            // that is not a colour.
            if (transparent == "transparent")
            {
                this.Background = new SolidColorBrush(Colors.Transparent);
                return;
            }

            BrushConverter converter = new BrushConverter();
            this.Background = (System.Windows.Media.Brush)converter.ConvertFrom("#" + color);
        }

        private void DoMediaEnded(object sender, RoutedEventArgs e)
        {
        }

        private void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(AnimationControl.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        private void OnClick()
        {
            RaiseClickEvent();
        }

        /// <summary>
        /// Clearing the animated source on unload stops the animation and releases the decoded
        /// frames of a large animation.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ImageBehavior.SetAnimatedSource(myImageControl, null);
        }
    }
}
