/*
 * Runs a two-image slideshow loop in which the outgoing image shrinks to nothing about its centre
 * while the incoming image grows from nothing to full size. RunAnimationShow grows an image over
 * one second, stamps tsStartShowing and passes the control to RunAnimationHide. RunAnimationHide
 * holds it for dataDuration seconds, logs an ad display report, shrinks it, advances
 * currentDataImage and nextDataImage, reloads the shrunken control with the next item and calls
 * RunAnimationShow on the other of myImageControl1 and myImageControl2. Visibility is never
 * changed here: a control at scale 0 stays unseen because its scale animation holds its end value.
 * Opacity animations from 1.0 to 1.0 serve only as timers.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Json;
using Brivevex;
using Brivevex.Models;

namespace Brivevex.Control.Slideshow
{
    /// <summary>
    /// Slideshow control that zooms image items in and out.
    /// </summary>
    internal class SlideshowZoomInControl : SlideshowBaseControl
    {
        /// <summary>
        /// Run animation first or third image/text item.
        /// </summary>
        /// <param name="currentImage"></param>
        protected override void RunAnimationHide(int currentImage)
        {
            // Only 1 and 2 select a control; any other value leaves myImage null.
            System.Windows.Controls.Image myImage = null;
            if (currentImage == 1)
            {
                myImage = myImageControl1;
            }
            else if (currentImage == 2)
            {
                myImage = myImageControl2;
            }

            // A 1.0-to-1.0 opacity animation that only makes the storyboard last dataDuration
            // seconds, the time the slide is held.
            DoubleAnimation myDoubleAnimation = new DoubleAnimation();
            myDoubleAnimation.From = 1.0;
            myDoubleAnimation.To = 1.0;
            myDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(dataDuration));

            Storyboard myStoryboard = new Storyboard();
            myStoryboard.Children.Add(myDoubleAnimation);

            Storyboard.SetTarget(myStoryboard, myImage);
            Storyboard.SetTargetProperty(myStoryboard, new PropertyPath(System.Windows.Controls.Image.OpacityProperty));
            myStoryboard.Completed += delegate (object s, EventArgs e)
            {

                if (BrivevexConfig.isEnableAdsReport == 1)
                {
                    // Reports need the ads flag and metadata at currentDataImage; otherwise the
                    // shrink still runs and nothing is logged.
                    if (mSlideshowMetadata != null && mSlideshowMetadata.Length > currentDataImage)
                    {
                        if (tsStartShowing > -1)
                        {
                            DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                            // These are UTC-based epoch milliseconds, the local clock minus the
                            // local UTC offset, as in tsStartShowing. The difference is reported
                            // in rounded seconds, so 12,300 ms becomes 12.
                            long timeUpdate = (long)(DateTime.Now.Subtract(epochStart)).TotalMilliseconds - (long)(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow)).TotalMilliseconds;
                            long timeDifference = timeUpdate - tsStartShowing;
                            if (timeDifference > 0)
                            {
                                AdsDisplayReport myAdsDisplayReport = new AdsDisplayReport((string)mSlideshowMetadata[currentDataImage]["content_uuid"],
                                (string)mSlideshowMetadata[currentDataImage]["content_name"],
                                tsStartShowing, timeUpdate, (int)Math.Round((float)timeDifference / 1000));
                                AdsDisplayReport.insert(myAdsDisplayReport);
                            }
                            // Clearing to -1 closes the showing so it cannot be reported twice.
                            tsStartShowing = -1;
                        }
                    }
                }

                // The same animation drives ScaleX and ScaleY, so the image shrinks evenly from
                // full size to 0 about its centre in one second.
                DoubleAnimation scaleAnimation = new DoubleAnimation();
                scaleAnimation.From = 1;
                scaleAnimation.To = 0;
                scaleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

                // Set ScaleTransform for Scale Effect
                ScaleTransform sta = new ScaleTransform();
                sta.BeginAnimation(ScaleTransform.ScaleXProperty, scaleAnimation);
                sta.BeginAnimation(ScaleTransform.ScaleYProperty, scaleAnimation);
                myImage.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                myImage.RenderTransform = sta;

                // A one-second timer matching the shrink.
                DoubleAnimation opacityAnimation2 = new DoubleAnimation();
                opacityAnimation2.From = 1.0;
                opacityAnimation2.To = 1.0;
                opacityAnimation2.Duration = new Duration(TimeSpan.FromSeconds(1));

                Storyboard storyboard2 = new Storyboard();
                storyboard2.Children.Add(opacityAnimation2);

                Storyboard.SetTarget(storyboard2, myImage);
                Storyboard.SetTargetProperty(storyboard2, new PropertyPath(System.Windows.Controls.Image.OpacityProperty));
                // This handler runs after the toggle below. Because the lambda captures
                // currentImage as a variable, it names the incoming control here, while myImage is
                // the outgoing one.
                storyboard2.Completed += (sender2, args2) =>
                {
                    myImage.Opacity = 1.0;
                    if (dataDirection == "right")
                    {
                        // Indices step with wrap-around. With two items going right, current 1
                        // becomes 0 and next becomes 1; going left, current 0 becomes 1 and next
                        // becomes 0.
                        currentDataImage++;
                        if (currentDataImage >= dataImage.Length)
                        {
                            currentDataImage = 0;
                        }

                        nextDataImage = currentDataImage + 1;
                        if (nextDataImage >= dataImage.Length)
                        {
                            nextDataImage = 0;
                        }
                    }
                    else
                    {
                        currentDataImage--;
                        if (currentDataImage < 0)
                        {
                            currentDataImage = dataImage.Length - 1;
                        }

                        nextDataImage = currentDataImage - 1;
                        if (nextDataImage < 0)
                        {
                            nextDataImage = dataImage.Length - 1;
                        }
                    }

                    // Set next image OnAnimation
                    SetImageControlAnimation(myImage, nextDataImage);

                    // The fully grown incoming control goes above the shrunken one. That control
                    // stays at scale 0 beneath it until RunAnimationShow gives it a new transform.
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
                };

                // The shrink timer and the growth started below run together for one second, with
                // the outgoing control still on top.
                storyboard2.Begin();

                // Switches to the other control for RunAnimationShow.
                if (currentImage == 1)
                {
                    currentImage = 2;
                }
                else if (currentImage == 2)
                {

                    currentImage = 1;
                }

                RunAnimationShow(currentImage);
            };

            myStoryboard.Begin();
        }

        /// <summary>
        /// Run animation second or fouth image/text item.
        /// </summary>
        /// <param name="currentImage"></param>
        protected override void RunAnimationShow(int currentImage)
        {

            // Only 1 and 2 select a control; other values leave myImage null.
            System.Windows.Controls.Image myImage = null;
            if (currentImage == 1)
            {
                myImage = myImageControl1;
            }
            else if (currentImage == 2)
            {
                myImage = myImageControl2;
            }

            // Set sacle animation
            DoubleAnimation scaleAnimation = new DoubleAnimation();
            scaleAnimation.From = 0;
            scaleAnimation.To = 1;
            scaleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            // Set ScaleTransform for Scale Effect
            ScaleTransform sta = new ScaleTransform();
            sta.BeginAnimation(ScaleTransform.ScaleXProperty, scaleAnimation);
            sta.BeginAnimation(ScaleTransform.ScaleYProperty, scaleAnimation);
            // A centre origin makes the image grow outward from its middle. Assigning a new
            // ScaleTransform also discards the scale-0 transform held from its last exit.
            myImage.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            myImage.RenderTransform = sta;

            // A one-second timer matching the growth.
            DoubleAnimation myDoubleAnimation = new DoubleAnimation();
            myDoubleAnimation.From = 1.0;
            myDoubleAnimation.To = 1.0;
            myDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            Storyboard myStoryboard = new Storyboard();
            myStoryboard.Children.Add(myDoubleAnimation);

            Storyboard.SetTarget(myStoryboard, myImage);
            Storyboard.SetTargetProperty(myStoryboard, new PropertyPath(System.Windows.Controls.Image.OpacityProperty));
            myStoryboard.Completed += (s, e) =>
            {
                // Showing time starts only after the growth finishes; RunAnimationHide then holds
                // this same control.
                tsStartShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0))).TotalMilliseconds - (long)(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow)).TotalMilliseconds;
                RunAnimationHide(currentImage);
            };

            myStoryboard.Begin();
        }
    }
}
