/*
 * Runs an endless zoom-and-fade loop over two Image controls. The visible picture is held for
 * dataDuration seconds, then grows to 1.5x and fades out over one second, while the other control
 * shrinks from 1.5x and fades in. RunAnimationHide and RunAnimationShow call each other from
 * storyboard Completed handlers, passing the number of the visible control. Each hold's end may
 * record an AdsDisplayReport, timed from tsStartShowing; RunAnimationShow sets that value and the
 * hide step sets it back to -1.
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
    internal class SlideshowZoomOutControl : SlideshowBaseControl
    {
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

            // Animating opacity from 1.0 to 1.0 changes nothing visible, so this storyboard only
            // acts as a timer of dataDuration seconds.
            DoubleAnimation myDoubleAnimation = new DoubleAnimation();
            myDoubleAnimation.From = 1.0;
            myDoubleAnimation.To = 1.0;
            myDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(dataDuration));

            Storyboard myStoryboard = new Storyboard();
            myStoryboard.Children.Add(myDoubleAnimation);
            Storyboard.SetTarget(myStoryboard, myImage);
            Storyboard.SetTargetProperty(myStoryboard, new PropertyPath("Opacity"));
            myStoryboard.Completed += new System.EventHandler(delegate (object aSender, EventArgs aE) {

                // currentDataImage has not advanced yet, so the report names the outgoing picture.
                // Setting tsStartShowing to -1 stops one interval from being reported twice.
                if (BrivevexConfig.isEnableAdsReport == 1 && mSlideshowMetadata != null && mSlideshowMetadata.Length > currentDataImage && tsStartShowing > -1)
                {
                    // Local time since 1970 minus the local UTC offset gives Unix time in
                    // milliseconds; at UTC+2, 7,200,000 ms are subtracted.
                    long endTime = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                    long totalTime = endTime - tsStartShowing;

                    if (totalTime > 0)
                    {
                        // Duration is rounded to whole seconds: 5,600 ms gives 6.
                        AdsDisplayReport adsDisplayReport = new AdsDisplayReport((string)mSlideshowMetadata[currentDataImage]["content_uuid"], (string)mSlideshowMetadata[currentDataImage]["content_name"], tsStartShowing, endTime, (int)Math.Round(totalTime / (float)1000));
                        AdsDisplayReport.insert(adsDisplayReport);
                    }
                    tsStartShowing = -1;
                }

                DoubleAnimation myDoubleAnimation2 = new DoubleAnimation();
                myDoubleAnimation2.From = 1.0;
                myDoubleAnimation2.To = 1.5;
                myDoubleAnimation2.Duration = new Duration(TimeSpan.FromSeconds(1));

                ScaleTransform myTransform = new ScaleTransform();
                myTransform.BeginAnimation(ScaleTransform.ScaleXProperty, myDoubleAnimation2);
                myTransform.BeginAnimation(ScaleTransform.ScaleYProperty, myDoubleAnimation2);

                // A new transform replaces the previous one, and the 0.5, 0.5 origin scales around
                // the centre.
                myImage.RenderTransformOrigin = new Point(0.5, 0.5);
                myImage.RenderTransform = myTransform;

                DoubleAnimation myDoubleAnimation3 = new DoubleAnimation();
                myDoubleAnimation3.From = 1.0;
                myDoubleAnimation3.To = 0.0;
                myDoubleAnimation3.Duration = new Duration(TimeSpan.FromSeconds(1));

                Storyboard myStoryboard3 = new Storyboard();
                myStoryboard3.Children.Add(myDoubleAnimation3);
                Storyboard.SetTarget(myStoryboard3, myImage);
                Storyboard.SetTargetProperty(myStoryboard3, new PropertyPath("Opacity"));
                myStoryboard3.Completed += new System.EventHandler(delegate (object aSender2, EventArgs aE2)
                {
                    // Runs one second later, once the picture is invisible. Example moving right
                    // through 3 pictures with currentDataImage 0: it becomes 1, nextDataImage
                    // becomes 2, and picture 2 is loaded into this hidden control.
                    myImage.Opacity = 0.0;
                    if (dataDirection == "right")
                    {
                        currentDataImage += 1;
                        if (currentDataImage >= dataImage.Length){ currentDataImage = 0; }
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

                    // By now currentImage holds the swapped value, so the control now showing goes
                    // on top.
                    if (currentImage == 1)
                    {                        
                        Panel.SetZIndex(myImageControl1, 1000);
                        Panel.SetZIndex(myImageControl2, 999);
                    }
                    else if (currentImage == 2)
                    {
                        Panel.SetZIndex(myImageControl2, 1000);
                        Panel.SetZIndex(myImageControl1, 999);
                    }
                });
                myStoryboard3.Begin();

                // Switches to the other control and starts its fade-in at once, so the two
                // one-second animations overlap.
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

            DoubleAnimation myDoubleAnimation = new DoubleAnimation();
            // Mirrors the hide step: the incoming picture shrinks from 1.5x to normal size while
            // fading in from 0 to 1.
            myDoubleAnimation.From = 1.5;
            myDoubleAnimation.To = 1.0;
            myDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            ScaleTransform myTransform = new ScaleTransform();
            myTransform.BeginAnimation(ScaleTransform.ScaleXProperty, myDoubleAnimation);
            myTransform.BeginAnimation(ScaleTransform.ScaleYProperty, myDoubleAnimation);

            myImage.RenderTransformOrigin = new Point(0.5, 0.5);
            myImage.RenderTransform = myTransform;

            DoubleAnimation myDoubleAnimation2 = new DoubleAnimation();
            myDoubleAnimation2.From = 0.0;
            myDoubleAnimation2.To = 1.0;
            myDoubleAnimation2.Duration = new Duration(TimeSpan.FromSeconds(1));

            Storyboard myStoryboard2 = new Storyboard();
            myStoryboard2.Children.Add(myDoubleAnimation2);
            Storyboard.SetTarget(myStoryboard2, myImage);
            Storyboard.SetTargetProperty(myStoryboard2, new PropertyPath("Opacity"));
            myStoryboard2.Completed += new System.EventHandler(delegate (object aSender, EventArgs aE) {
                tsStartShowing = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);

                // The picture is now fully shown, so its report interval starts here; calling
                // RunAnimationHide begins its hold.
                RunAnimationHide(currentImage);
            });
            myStoryboard2.Begin();
        }
    }
}
