/*
 * Runs the same two-image slideshow loop as the turning variant, but with a plain horizontal
 * slide. RunAnimationShow moves one image control in from one grid width away and then calls
 * RunAnimationHide. That method holds the slide for dataDuration seconds, may write an ad display
 * report, slides the control out by one grid width and starts RunAnimationShow on the other
 * control. When the exit ends, the shared data indices advance with wrap-around and the control
 * that left is loaded with the following image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Brivevex.Models;

namespace Brivevex.Control.Slideshow
{
    internal class SlideshowDefaultControl : SlideshowBaseControl
    {

        /// <summary>
        /// Replaces the render transform with a new translate pinned at X = 0, undoing the
        /// off-screen offset left by a previous exit. It touches only X and leaves
        /// RenderTransformOrigin as it is.
        /// </summary>
        void ResetPosition(Image myImage)
        {
            Console.WriteLine("DEFAULT SLIDESHOW CONTRL RUN");
            DoubleAnimation translateXAnimation = new DoubleAnimation
            {
                From = 0,
                To = 0,
                Duration = TimeSpan.FromSeconds(0)
            };

            TranslateTransform translateTransform = new TranslateTransform();
            translateTransform.BeginAnimation
                (TranslateTransform.XProperty, translateXAnimation);

            myImage.RenderTransform = translateTransform;
        }

        /// <summary>
        /// currentImage must be 1 or 2, otherwise myImage stays null.
        /// </summary>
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

            ResetPosition(myImageControl1);
            ResetPosition(myImageControl2);

            // The 1-to-1 Opacity animation is invisible and only times the dataDuration hold
            // before the exit begins.
            DoubleAnimation doubleAnimationStart = new DoubleAnimation();
            doubleAnimationStart.From = 1;
            doubleAnimationStart.To = 1;
            doubleAnimationStart.Duration = new Duration(TimeSpan.FromSeconds(dataDuration));

            Storyboard storyboardStart = new Storyboard();
            storyboardStart.Children.Add(doubleAnimationStart);

            Storyboard.SetTarget(storyboardStart, myImage);
            Storyboard.SetTargetProperty(storyboardStart, new PropertyPath("Opacity"));

            storyboardStart.Completed += delegate (object sender, EventArgs e)
            {
                //AdsDisplayReport data
                if (BrivevexConfig.isEnableAdsReport == 1)
                {
                    // Reporting needs a metadata entry for the current index and a start time from
                    // RunAnimationShow. Setting tsStartShowing back to -1 means each showing is
                    // reported at most once.
                    if (mSlideshowMetadata != null && mSlideshowMetadata.Length > currentDataImage && tsStartShowing > -1)
                    {
                        // Subtracting the local UTC offset turns local time since 1970 into UTC
                        // epoch milliseconds, matching tsStartShowing.
                        long now = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                        long duration = now - tsStartShowing;
                        if (duration > 0)
                        {
                            // The duration is sent in whole seconds, for example 4400 ms gives
                            // 4.4, which rounds to 4.
                            var adsDisplayReport = new AdsDisplayReport(
                                (string)mSlideshowMetadata[currentDataImage]["content_uuid"],
                                (string)mSlideshowMetadata[currentDataImage]["content_name"],
                               tsStartShowing,
                               now,
                               (int)Math.Round(duration / 1000f));
                            AdsDisplayReport.insert(adsDisplayReport);
                        }
                        tsStartShowing = -1;
                    }
                }


                DoubleAnimation translateXAnimation = new DoubleAnimation();

                // For "right" the image leaves to the left by the full grid width, so on a
                // 1920-wide grid X goes from 0 to -1920. Any other direction leaves to the right.
                if (dataDirection == "right")
                {
                    translateXAnimation.From = 0;
                    translateXAnimation.To = 0 - myGrid.ActualWidth;
                }
                else
                {
                    translateXAnimation.From = 0;
                    translateXAnimation.To = myGrid.ActualWidth;
                }

                translateXAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

                TranslateTransform translateTransform = new TranslateTransform();
                translateTransform.BeginAnimation
                    (TranslateTransform.XProperty, translateXAnimation);

                myImage.RenderTransform = translateTransform;

                // Another timer-only storyboard, lasting as long as the slide-out.
                DoubleAnimation doubleAnimation = new DoubleAnimation();
                doubleAnimation.From = 1;
                doubleAnimation.To = 1;
                doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(doubleAnimation);

                Storyboard.SetTarget(storyboard, myImage);
                Storyboard.SetTargetProperty(storyboard, new PropertyPath("Opacity"));

                // The handler captures the variable currentImage, which is swapped below before
                // the handler runs, so here it refers to the incoming control. That control goes
                // on top, and the outgoing one, myImage, is hidden after receiving the next image.
                storyboard.Completed += (completedSender, completedArgs) =>
                {
                    myImage.Opacity = 1;

                    if (dataDirection == "right")
                    {
                        // With 3 images and "right", index 2 wraps to 0 and next becomes 1. Going
                        // the other way, 0 wraps to 2 and next becomes 1.
                        currentDataImage++;

                        if (currentDataImage >= dataImage.Length)
                            currentDataImage = 0;

                        nextDataImage = currentDataImage + 1;

                        if (nextDataImage >= dataImage.Length)
                            nextDataImage = 0;
                    }
                    else
                    {
                        currentDataImage--;

                        if (currentDataImage < 0)
                            currentDataImage = dataImage.Length - 1;

                        nextDataImage = currentDataImage - 1;

                        if (nextDataImage < 0)
                            nextDataImage = dataImage.Length - 1;
                    }

                    SetImageControlAnimation(myImage, nextDataImage);

                    if (currentImage == 1)
                    {
                        Panel.SetZIndex(myImageControl1, 1000);
                        Panel.SetZIndex(myImageControl2, 999);
                        myImageControl2.Visibility = Visibility.Hidden;
                    }
                    else if (currentImage == 2)
                    {
                        Panel.SetZIndex(myImageControl2, 1000);
                        Panel.SetZIndex(myImageControl1, 999);
                        myImageControl1.Visibility = Visibility.Hidden;
                    }
                };
                storyboard.Begin();

                // Swapping and calling RunAnimationShow right after starting the exit makes the
                // incoming slide move in during the same second.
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
            storyboardStart.Begin();
        }

        /// <summary>
        /// The entrance mirrors the exit. For "right", X runs from +width to 0, otherwise from
        /// -width to 0, so the new image follows the old one across.
        /// </summary>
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

            myImage.Visibility = Visibility.Visible;

            DoubleAnimation translateXAnimation = new DoubleAnimation();
            if (dataDirection == "right")
            {
                translateXAnimation.From = myGrid.ActualWidth;
                translateXAnimation.To = 0;
            }
            else
            {
                translateXAnimation.From = 0 - myGrid.ActualWidth;
                translateXAnimation.To = 0;
            }

            translateXAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            TranslateTransform translateTransform = new TranslateTransform();
            translateTransform.BeginAnimation
                (TranslateTransform.XProperty, translateXAnimation);

            myImage.RenderTransform = translateTransform;

            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = 1;
            doubleAnimation.To = 1;
            doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(doubleAnimation);

            Storyboard.SetTarget(storyboard, myImage);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath("Opacity"));

            // The start is recorded only after the entrance ends, so the reported duration covers
            // the hold time. The same control then goes to RunAnimationHide to continue the loop.
            storyboard.Completed += (sender, e) =>
            {
                tsStartShowing = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                RunAnimationHide(currentImage);
            };
            storyboard.Begin();
        }
    }
}
