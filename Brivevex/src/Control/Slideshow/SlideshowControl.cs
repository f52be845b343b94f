/*
 * Shows pictures from a list of local file paths using two Image controls stacked in one grid
 * cell, both invisible at first. Callers set the picture list, direction, hold time, scale type
 * and background, then call BeginSlideShow. BeginSlideShow loads the current picture and its
 * neighbour into the two controls and passes control 1 to RunAnimationHide. The hide/show pair is
 * empty here, so subclass overrides must animate the controls and advance the indices.
 * SetImageControlAnimation loads every picture, and on its next call it deletes a file that failed
 * to load. A left-button release raises the bubbling Click routed event.
 */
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
    class SlideshowControl : UserControl
    {
        protected UserControl rootControl;
        protected Grid myGrid;
        protected Image myImageControl1;
        protected Image myImageControl2;
        protected Dictionary<string, string> cachedDownloadFiles;

        protected string[] dataImage = null;
        /// <summary>
        /// Index of the picture on screen and of the one preloaded into the other control. Both
        /// wrap around the ends of dataImage.
        /// </summary>
        protected int currentDataImage = 0;
        protected int nextDataImage = 0;
        /// <summary>
        /// Only "right" moves forward through dataImage; any other value, null included, moves
        /// backward.
        /// </summary>
        protected string dataDirection = null;
        protected int dataDuration = 0;

        /// <summary>
        /// Path whose load failed. SetImageControlAnimation deletes it on its next call instead of
        /// right away.
        /// </summary>
        protected string filePathWillBeDeleted = null;

        public SlideshowControl()
        {
            rootControl = new UserControl();
            this.Unloaded += UserControl_Unloaded;
            rootControl.ClipToBounds = true;

            cachedDownloadFiles = BrivevexConfig.GetAllCachedResourceFiles();

            myGrid = new Grid();
            myGrid.Name = "myGrid";

            myImageControl1 = new Image();
            myImageControl1.Opacity = 0.0;
            myImageControl1.HorizontalAlignment = HorizontalAlignment.Center;
            myImageControl1.VerticalAlignment = VerticalAlignment.Center;
            myImageControl1.Margin = new Thickness(0, 0, 0, 0);

            myImageControl2 = new Image();
            myImageControl2.Opacity = 0.0;
            myImageControl2.HorizontalAlignment = HorizontalAlignment.Center;
            myImageControl2.VerticalAlignment = VerticalAlignment.Center;
            myImageControl2.Margin = new Thickness(0, 0, 0, 0);

            // Both images share one grid cell, so the z-index decides which one is drawn on top.
            // Control 1 starts on top because BeginSlideShow shows it first.
            Panel.SetZIndex(myImageControl1, 1000);
            Panel.SetZIndex(myImageControl2, 999);

            myGrid.Children.Add(myImageControl1);
            myGrid.Children.Add(myImageControl2);

            this.AddChild(myGrid);

            this.PreviewMouseLeftButtonUp += (sender, args) => OnClick();
        }

        /// <summary>
        /// Looks up each entry's "o" string in cachedDownloadFiles and prefixes the result with
        /// LOCAL_DIRECTORY, adding no separator. A value missing from the map makes the Dictionary
        /// indexer throw KeyNotFoundException.
        /// </summary>
        public void SetDataImage(JsonValue slideshow)
        {
            dataImage = new string[slideshow.Count];
            for (int i = 0; i < slideshow.Count; i++)
            {
                dataImage[i] = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFiles[(string)slideshow[i]["o"]];
            }
        }

        /// <summary>
        /// Call SetDataImage and SetDataDirection first. An empty image list makes the indexing in
        /// SetImageControlAnimation throw.
        /// </summary>
        public void BeginSlideShow()
        {
            int currentImage = 1;

            SetImageControlAnimation(myImageControl1, currentDataImage);

            // Example with 4 pictures and currentDataImage 0: "right" gives 1, while any other
            // direction gives -1, which wraps to 3. With a single picture, both controls get index
            // 0.
            if (dataDirection == "right")
            {
                nextDataImage = currentDataImage + 1;
                if (nextDataImage >= dataImage.Length) { nextDataImage = 0; }
            }
            else
            {
                nextDataImage = currentDataImage - 1;
                if (nextDataImage < 0) { nextDataImage = dataImage.Length - 1; }
            }

            SetImageControlAnimation(myImageControl2, nextDataImage);

            RunAnimationHide(currentImage);
        }

        protected void SetImageControlAnimation(Image myImage, int targetDataImage)
        {
            // Before loading, deletes the file queued by an earlier failed load. An IOException is
            // swallowed and the queue is cleared; any other exception from File.Delete propagates
            // and leaves the path queued.
            if (filePathWillBeDeleted != null && File.Exists(filePathWillBeDeleted))
            {
                try
                {
                    File.Delete(filePathWillBeDeleted);
                }
                catch (IOException error)
                {
                    error.StackTrace.ToString();
                }
                filePathWillBeDeleted = null;
            }

            var filePath = dataImage[targetDataImage];

            try
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // The path must be absolute; a relative one throws UriFormatException, which the
                // catch below does not handle.
                bitmapImage.UriSource = new Uri(filePath, UriKind.Absolute);
                bitmapImage.EndInit();
                myImage.Source = bitmapImage;
            }
            catch (Exception error) when (error is NotSupportedException || error is FileNotFoundException)
            {
                // An unsupported format or a missing file leaves the control empty and queues the
                // path for deletion.
                myImage.Source = null;
                filePathWillBeDeleted = filePath;
                error.StackTrace.ToString();
            }
        }

        public void SetDataDirection(string dataDirection)
        {
            this.dataDirection = dataDirection;
        }

        public void SetDataDuration(int dataDuration)
        {
            this.dataDuration = dataDuration;
        }

        public void SetScaleType(string scaleType)
        {
            // "centercrop" fills the control and crops the edges, "inside" fits the whole picture,
            // and "stretch" ignores the aspect ratio. Other values leave Stretch unchanged.
            if (scaleType == "centercrop")
            {
                myImageControl1.Stretch = Stretch.UniformToFill;
                myImageControl2.Stretch = Stretch.UniformToFill;
            }
            else if (scaleType == "inside")
            {
                myImageControl1.Stretch = Stretch.Uniform;
                myImageControl2.Stretch = Stretch.Uniform;
            }
            else if (scaleType == "stretch")
            {
                myImageControl1.Stretch = Stretch.Fill;
                myImageControl2.Stretch = Stretch.Fill;
            }
        }

        public void SetBackgroundColor(string color, string transparent)
        {
            // Only the exact string "transparent" gives a clear background. Otherwise color is hex
            // without the "#", e.g. "FF0000" for red, and a string BrushConverter cannot parse
            // makes ConvertFrom throw.
            if(transparent == "transparent")
            {
                this.Background = new SolidColorBrush(Colors.Transparent);
            }
            else
            {
                BrushConverter bc = new BrushConverter();
                this.Background = (Brush)bc.ConvertFrom("#" + color);
            }
        }

        /// <summary>
        /// Empty, and the images stay at opacity 0, so this class alone displays nothing.
        /// </summary>
        protected virtual void RunAnimationHide(int currentImage)
        {
            
        }

        protected virtual void RunAnimationShow(int currentImage)
        {
            
        }

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
        "Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SlideshowControl));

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

        private void OnClick()
        {
            RaiseClickEvent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            myImageControl1.Source = null;
            myImageControl2.Source = null;
        }
    }
}
