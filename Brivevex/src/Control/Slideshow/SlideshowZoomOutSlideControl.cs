/*
 * Runs an endless slide loop over two Image controls. The visible picture is held at full size for
 * dataDuration seconds; then it shrinks to 90% by 80%, dims to 0.8 and slides out by one grid
 * width. Meanwhile the other control, shrunk and dimmed the same way, slides in from the opposite
 * side. RunAnimationHide and RunAnimationShow call each other from storyboard Completed handlers,
 * passing the number of the visible control. Each hold first clears both controls' transforms, and
 * each hold's end may record an AdsDisplayReport timed from tsStartShowing.
 */
using System;
using System.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Brivevex.Models;

namespace Brivevex.Control.Slideshow
{
    class SlideshowZoomOutSlideControl : SlideshowBaseControl
    {
        /// <summary>
        /// Replaces the image's RenderTransform, dropping any scale or slide left from the previous
        /// step; the zero-length 0-to-0 animation pins X at 0.
        /// </summary>
        void ResetPosition(Image myImage)
        {
            DoubleAnimation myDoubleAnimation = new DoubleAnimation();
            myDoubleAnimation.From = 0;
            myDoubleAnimation.To = 0;
            myDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0));

            TranslateTransform myTransform = new TranslateTransform();
            myTransform.BeginAnimation(TranslateTransform.XProperty, myDoubleAnimation);

            myImage.RenderTransform = myTransform;
        }

        protected override void RunAnimationHide(int currentImage)
        {
            Image myImage = null;
            if (currentImage == 1)
            {
                myImage = myImageControl1;
            }
            else if (currentImage == 2)
            {
                myImage = myImageControl2;
            }

            // By the time this runs the show step has ended. The incoming image therefore jumps
            // from its shrunken size to full size, and the hidden outgoing one returns to its
            // place for its next turn.
            ResetPosition(myImageControl1);
            ResetPosition(myImageControl2);

            DoubleAnimation myDoubleAnimation = new DoubleAnimation();
            myDoubleAnimation.From = 1.0;
            myDoubleAnimation.To = 1.0;
            // Opacity stays at 1.0, so this storyboard only acts as a timer of dataDuration
            // seconds.
            myDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(dataDuration));

            Storyboard myStoryboard = new Storyboard();
            myStoryboard.Children.Add(myDoubleAnimation);
            Storyboard.SetTarget(myStoryboard, myImage);
            Storyboard.SetTargetProperty(myStoryboard, new PropertyPath("Opacity"));
            myStoryboard.Completed += new System.EventHandler(delegate (object aSender, EventArgs aE) {
                // currentDataImage advances only later, so the report names the picture just held.
                // Resetting tsStartShowing to -1 reports each interval once, and totalTime is
                // rounded to whole seconds, e.g. 2,400 ms gives 2.
                if (BrivevexConfig.isEnableAdsReport == 1 && mSlideshowMetadata != null && mSlideshowMetadata.Length > currentDataImage && tsStartShowing > -1)
                {
                    // Unix time in milliseconds: local time since 1970 minus the local UTC offset.
                    long endTime = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                    long totalTime = endTime - tsStartShowing;

                    if (totalTime > 0)
                    {
                        AdsDisplayReport adsDisplayReport = new AdsDisplayReport((string)mSlideshowMetadata[currentDataImage]["content_uuid"], (string)mSlideshowMetadata[currentDataImage]["content_name"], tsStartShowing, endTime, (int)Math.Round(totalTime / (float)1000));
                        AdsDisplayReport.insert(adsDisplayReport);
                    }
                    tsStartShowing = -1;
                }

                DoubleAnimation myDoubleAnimationY = new DoubleAnimation();
                myDoubleAnimationY.From = 1.0;
                myDoubleAnimationY.To = 0.8;
                myDoubleAnimationY.Duration = new Duration(TimeSpan.FromSeconds(0.2));

                DoubleAnimation myDoubleAnimationX = new DoubleAnimation();
                myDoubleAnimationX.From = 1.0;
                myDoubleAnimationX.To = 0.9;
                myDoubleAnimationX.Duration = new Duration(TimeSpan.FromSeconds(0.2));

                ScaleTransform myScaleTransform = new ScaleTransform();
                myScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, myDoubleAnimationY);
                myScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, myDoubleAnimationX);

                DoubleAnimation myDoubleAnimationSlideX = new DoubleAnimation();

                // Example with an 800-pixel grid: "right" moves this image from 0 to -800 while
                // RunAnimationShow brings the other in from 800; any other direction mirrors this.
                // ActualWidth is read once, so a resize during the slide is not followed.
                if (dataDirection == "right")
                {
                    myDoubleAnimationSlideX.From = 0;
                    myDoubleAnimationSlideX.To = -myGrid.ActualWidth;
                }
                else
                {
                    myDoubleAnimationSlideX.From = 0;
                    myDoubleAnimationSlideX.To = myGrid.ActualWidth;
                }
                myDoubleAnimationSlideX.Duration = new Duration(TimeSpan.FromSeconds(1));

                TranslateTransform myTransformSlideX = new TranslateTransform();
                myTransformSlideX.BeginAnimation(TranslateTransform.XProperty, myDoubleAnimationSlideX);

                // Scale comes before translation, so the slide distance is the full grid width,
                // unscaled.
                TransformGroup myTransformGroup = new TransformGroup();
                myTransformGroup.Children.Add(myScaleTransform);
                myTransformGroup.Children.Add(myTransformSlideX);

                myImage.RenderTransformOrigin = new Point(0.5, 0.5);
                myImage.RenderTransform = myTransformGroup;

                // Holds opacity at 0.8 for the one-second slide; its completion marks the end of
                // the slide-out.
                DoubleAnimation myDoubleAnimation2 = new DoubleAnimation();
                myDoubleAnimation2.From = 0.8;
                myDoubleAnimation2.To = 0.8;
                myDoubleAnimation2.Duration = new Duration(TimeSpan.FromSeconds(1));

                Storyboard myStoryboard2 = new Storyboard();
                myStoryboard2.Children.Add(myDoubleAnimation2);
                Storyboard.SetTarget(myStoryboard2, myImage);
                Storyboard.SetTargetProperty(myStoryboard2, new PropertyPath("Opacity"));
                myStoryboard2.Completed += new System.EventHandler(delegate (object aSender2, EventArgs aE2)
                {
                    // Runs once the image is off screen. Example moving right through 3 pictures
                    // with currentDataImage 2: it wraps to 0, nextDataImage becomes 1, and picture
                    // 1 is loaded into this control.
                    myImage.Opacity = 1.0;
                    if (dataDirection == "right")
                    {
                        currentDataImage += 1;
                        if (currentDataImage >= dataImage.Length) { currentDataImage = 0; }
                        nextDataImage = currentDataImage + 1;
                        if (nextDataImage >= dataImage.Length) { nextDataImage = 0; }
                    }
                    else
                    {
                        currentDataImage -= 1;
                        if (currentDataImage < 0) { currentDataImage = dataImage.Length - 1; }
                        nextDataImage = currentDataImage - 1;
                        if (nextDataImage < 0) { nextDataImage = dataImage.Length - 1; }
                    }
                    SetImageControlAnimation(myImage, nextDataImage);

                    // The comparison uses the value swapped below (the control that was just
                    // shown). The lambda captures the parameter and reads it only after the swap.
                    if (currentImage == 1)
                    {
                        Panel.SetZIndex(myImageControl1, 1000);
                        Panel.SetZIndex(myImageControl2, 999);
                        // Hides the control that slid out; RunAnimationShow makes it visible again
                        // on its next turn.
                        myImageControl2.Visibility = Visibility.Hidden;
                    }
                    else if (currentImage == 2)
                    {
                        Panel.SetZIndex(myImageControl2, 1000);
                        Panel.SetZIndex(myImageControl1, 999);
                        myImageControl1.Visibility = Visibility.Hidden;
                    }
                });
                myStoryboard2.Begin();

                // Switches to the other control and starts its slide-in at once, so both slides
                // run during the same second.
                if (currentImage == 1)
                {
                    currentImage = 2;
                }
                else if (currentImage == 2)
                {
                    currentImage = 1;
                }
                RunAnimationShow(currentImage);
            });
            myStoryboard.Begin();
        }

        protected override void RunAnimationShow(int currentImage)
        {
            Image myImage = null;
            if (currentImage == 1)
            {
                myImage = myImageControl1;
            }
            else if (currentImage == 2)
            {
                myImage = myImageControl2;
            }
            // Undoes the Hidden set at the end of this control's previous slide-out.
            myImage.Visibility = Visibility.Visible;

            DoubleAnimation myDoubleAnimationY = new DoubleAnimation();
            myDoubleAnimationY.From = 1.0;
            myDoubleAnimationY.To = 0.8;
            myDoubleAnimationY.Duration = new Duration(TimeSpan.FromSeconds(0.2));

            DoubleAnimation myDoubleAnimationX = new DoubleAnimation();
            myDoubleAnimationX.From = 1.0;
            myDoubleAnimationX.To = 0.9;
            myDoubleAnimationX.Duration = new Duration(TimeSpan.FromSeconds(0.2));

            ScaleTransform myScaleTransform = new ScaleTransform();
            myScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, myDoubleAnimationY);
            myScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, myDoubleAnimationX);

            DoubleAnimation myDoubleAnimationSlideX = new DoubleAnimation();

            if (dataDirection == "right")
            {
                // Starts one grid width to the right for "right", and to the left otherwise,
                // ending centred; the outgoing image moves the same way at the same time.
                myDoubleAnimationSlideX.From = myGrid.ActualWidth;
                myDoubleAnimationSlideX.To = 0;
            }
            else
            {
                myDoubleAnimationSlideX.From = -myGrid.ActualWidth;
                myDoubleAnimationSlideX.To = 0;
            }
            myDoubleAnimationSlideX.Duration = new Duration(TimeSpan.FromSeconds(1));

            TranslateTransform myTransformSlideX = new TranslateTransform();
            myTransformSlideX.BeginAnimation(TranslateTransform.XProperty, myDoubleAnimationSlideX);

            TransformGroup myTransformGroup = new TransformGroup();
            myTransformGroup.Children.Add(myScaleTransform);
            myTransformGroup.Children.Add(myTransformSlideX);

            myImage.RenderTransformOrigin = new Point(0.5, 0.5);
            myImage.RenderTransform = myTransformGroup;

            DoubleAnimation myDoubleAnimation2 = new DoubleAnimation();
            myDoubleAnimation2.From = 0.8;
            myDoubleAnimation2.To = 0.8;
            myDoubleAnimation2.Duration = new Duration(TimeSpan.FromSeconds(1));

            Storyboard myStoryboard2 = new Storyboard();
            myStoryboard2.Children.Add(myDoubleAnimation2);
            Storyboard.SetTarget(myStoryboard2, myImage);
            Storyboard.SetTargetProperty(myStoryboard2, new PropertyPath("Opacity"));
            myStoryboard2.Completed += new System.EventHandler(delegate (object aSender, EventArgs aE) {
                // Once the slide ends, the report interval starts and the opacity is set back to
                // 1.0. RunAnimationHide then resets the transforms and begins the hold.
                tsStartShowing = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                myImage.Opacity = 1.0;
                RunAnimationHide(currentImage);
            });
            myStoryboard2.Begin();
        }
    }
}
