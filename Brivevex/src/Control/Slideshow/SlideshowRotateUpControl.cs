/*
 * Runs a looping two-image slideshow in which each slide rests for dataDuration seconds, then
 * tilts and slides out sideways while rising, as the other image control swings in from the
 * opposite side and from above. Storyboard Completed handlers chain the two methods. When the
 * entry ends, it stamps tsStartShowing and starts the rest-then-exit on the same control. The exit
 * records a display report, plays the outward motion and starts the entry of the other control.
 * currentDataImage, nextDataImage, tsStartShowing and dataDirection are inherited fields shared by
 * every step. Every opacity storyboard runs from 1.0 to 1.0 and serves only as a timer.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Windows.Media;
using Brivevex.Models;
using System.Json;

namespace Brivevex.Control.Slideshow
{
    /// <summary>
    /// Transition whose exit tilts the picture 25 degrees and raises it by a fifth of its height.
    /// The controls and slide fields come from SlideshowBaseControl.
    /// </summary>
    class SlideshowRotateUpControl : SlideshowBaseControl
    {
        /// <summary>
        /// Swaps in a bare translation at 0,0, which discards the rotation from the last exit. The
        /// zero-second animations apply the zero offsets immediately.
        /// </summary>
        private void ResetPosition(Image myImage)
        {
            DoubleAnimation x1 = new DoubleAnimation();
            x1.From = 0;
            x1.To = 0;
            x1.Duration = new Duration(TimeSpan.FromSeconds(0));

            DoubleAnimation y1 = new DoubleAnimation();
            y1.From = 0;
            y1.To = 0;
            y1.Duration = new Duration(TimeSpan.FromSeconds(0));

            TranslateTransform translateTransform = new TranslateTransform();
            translateTransform.BeginAnimation(TranslateTransform.XProperty, x1);
            translateTransform.BeginAnimation(TranslateTransform.YProperty, y1);

            myImage.RenderTransformOrigin = new Point(0.5, 0.5);
            myImage.RenderTransform = translateTransform;
        }


        /// <summary>
        /// currentImage, 1 or 2, selects the control now showing; other values leave myImage null.
        /// The method waits dataDuration seconds, then plays the exit and starts RunAnimationShow
        /// for the other control.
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


            // Resetting both controls clears the off-screen, tilted transform left on the control
            // that exited last cycle.
            ResetPosition(myImageControl1);
            ResetPosition(myImageControl2);

            // A constant-opacity animation used as the rest timer of dataDuration seconds.
            DoubleAnimation myDoubleAnimation = new DoubleAnimation();
            myDoubleAnimation.From = 1.0;
            myDoubleAnimation.To = 1.0;
            myDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(dataDuration));


            // Configure the animation to target the
            // opacity property of the Image control.
            Storyboard myHideStoryboard = new Storyboard();
            myHideStoryboard.Children.Add(myDoubleAnimation);
            Storyboard.SetTarget(myHideStoryboard, myImage);
            Storyboard.SetTargetProperty(myHideStoryboard, new PropertyPath(Image.OpacityProperty));



            // Subscribe to the Completed event.
            myHideStoryboard.Completed += new System.EventHandler(
                (object s, EventArgs e) =>
                {
                    // Reporting needs the flag, metadata covering currentDataImage (still the
                    // leaving slide here), and tsStartShowing set by a completed entry.
                    if ( BrivevexConfig.isEnableAdsReport == 1 && mSlideshowMetadata != null && mSlideshowMetadata.Length > currentDataImage && tsStartShowing > -1)
                    {
                        // Subtracting the local UTC offset turns local epoch milliseconds into UTC
                        // epoch milliseconds. At UTC-5 the offset is negative, so 18,000,000 ms
                        // are added.
                        long tsEndShowing = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                        long duration = tsEndShowing - tsStartShowing;

                        if (duration > 0)
                        {
                            // Rounded seconds: a 2,400 ms showing gives 2.4 and then 2.
                            AdsDisplayReport adsDisplayReport = new AdsDisplayReport((string)mSlideshowMetadata[currentDataImage]["content_uuid"], (string)mSlideshowMetadata[currentDataImage]["content_name"], tsStartShowing, tsEndShowing, (int)Math.Round(duration / 1000f));
                            AdsDisplayReport.insert(adsDisplayReport);

                        }
                        // Cleared so a second exit cannot report this showing again before the
                        // next entry stamps a start.
                        tsStartShowing = -1;
                    }

                    // For "right" the angle goes to +25 and X to minus the width. Other directions
                    // use -25 and plus the width. Y always rises by 20 percent of the height, for
                    // example -80 for a 400-pixel-tall image.
                    DoubleAnimation aniRotate = new DoubleAnimation();
                    if (dataDirection == "right")
                    {
                        aniRotate.From = 0;
                        aniRotate.To = 25;
                    }
                    else
                    {
                        aniRotate.From = 0;
                        aniRotate.To = -25;
                    }

                    aniRotate.Duration = new Duration(TimeSpan.FromSeconds(1));
                    RotateTransform rotateTransform = new RotateTransform();
                    rotateTransform.BeginAnimation(RotateTransform.AngleProperty, aniRotate);


                    DoubleAnimation aniTranslateX = new DoubleAnimation();
                    if (dataDirection == "right")
                    {
                        aniTranslateX.From = 0;
                        aniTranslateX.To = 0 - (myImage.ActualWidth);
                    }
                    else
                    {
                        aniTranslateX.From = 0;
                        aniTranslateX.To = (myImage.ActualWidth);
                    }
                    aniTranslateX.Duration = new Duration(TimeSpan.FromSeconds(1));

                    DoubleAnimation aniTranslateY = new DoubleAnimation();
                    if (dataDirection == "right")
                    {
                        aniTranslateY.From = 0;
                        aniTranslateY.To = 0 - myImage.ActualHeight * 20 / 100;
                    }
                    else
                    {
                        aniTranslateY.From = 0;
                        aniTranslateY.To = 0 - (myImage.ActualHeight * 20 / 100);
                    }
                    aniTranslateY.Duration = new Duration(TimeSpan.FromSeconds(1));


                    TranslateTransform translateTransform = new TranslateTransform();
                    translateTransform.BeginAnimation(TranslateTransform.XProperty, aniTranslateX);
                    translateTransform.BeginAnimation(TranslateTransform.YProperty, aniTranslateY);



                    // With rotation listed before translation, the tilt happens about the centre
                    // (origin 0.5, 0.5) and the shift follows screen axes.
                    TransformGroup transform = new TransformGroup();
                    transform.Children.Add(rotateTransform);
                    transform.Children.Add(translateTransform);


                    myImage.RenderTransformOrigin = new Point(0.5, 0.5);
                    myImage.RenderTransform = transform;





                    // A one-second timer matching the exit motion, after which the slide indexes
                    // move on.
                    DoubleAnimation myDoubleAnimation2 = new DoubleAnimation();
                    myDoubleAnimation2.From = 1.0;
                    myDoubleAnimation2.To = 1.0;
                    myDoubleAnimation2.Duration = new Duration(TimeSpan.FromSeconds(1));


                    // Configure the animation to target the
                    // opacity property of the Image control.
                    Storyboard mShowStoryboard = new Storyboard();
                    mShowStoryboard.Children.Add(myDoubleAnimation2);
                    Storyboard.SetTarget(mShowStoryboard, myImage);
                    Storyboard.SetTargetProperty(mShowStoryboard, new PropertyPath(Image.OpacityProperty));


                    // Subscribe to the Completed event.
                    mShowStoryboard.Completed += new System.EventHandler(
                            (object sender, EventArgs ev) =>
                            {
                                myImage.Opacity = 1.0;

                                // The indexes wrap around dataImage. With four items and "right",
                                // currentDataImage 3 becomes 0 and nextDataImage becomes 1. Going
                                // the other way, 0 becomes 3 and nextDataImage becomes 2.
                                if (dataDirection == "right")
                                {
                                    currentDataImage = currentDataImage + 1;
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
                                    currentDataImage = currentDataImage - 1;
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

                                // The outgoing control receives nextDataImage, the slide after the
                                // new current one.
                                SetImageControlAnimation(myImage, nextDataImage);




                                // The captured currentImage already names the incoming control,
                                // because it was reassigned after this storyboard began. That
                                // control goes to Z-index 1000 and the other is hidden.
                                if (currentImage == 1)
                                {
                                    System.Windows.Controls.Panel.SetZIndex(myImageControl1, 1000);
                                    System.Windows.Controls.Panel.SetZIndex(myImageControl2, 999);

                                    myImageControl2.Visibility = Visibility.Hidden;
                                }
                                else if (currentImage == 2)
                                {
                                    System.Windows.Controls.Panel.SetZIndex(myImageControl2, 1000);
                                    System.Windows.Controls.Panel.SetZIndex(myImageControl1, 999);
                                    myImageControl1.Visibility = Visibility.Hidden;
                                }

                            }
                            );

                    mShowStoryboard.Begin();





                    // Reassigning the captured parameter both selects the control for
                    // RunAnimationShow and changes what the inner Completed handler sees.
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


            myHideStoryboard.Begin();
        }


        /// <summary>
        /// Makes the selected control visible and animates it in over one second, from the side
        /// opposite the exit and from above. Its Completed handler records tsStartShowing and calls
        /// RunAnimationHide for the same control, continuing the cycle.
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


            // For "right" the image starts at -25 degrees, one width right. Otherwise it starts at
            // +25 degrees, one width left. Both begin 20 percent of the height higher and settle
            // at 0.
            DoubleAnimation aniRotate = new DoubleAnimation();
            if (dataDirection == "right")
            {
                aniRotate.From = -25;
                aniRotate.To = 0;
            }
            else
            {
                aniRotate.From = 25;
                aniRotate.To = 0;
            }
            aniRotate.Duration = new Duration(TimeSpan.FromSeconds(1));
            RotateTransform rotateTransform = new RotateTransform();
            rotateTransform.BeginAnimation(RotateTransform.AngleProperty, aniRotate);


            DoubleAnimation aniTranslateX = new DoubleAnimation();
            if (dataDirection == "right")
            {
                aniTranslateX.From = (myImage.ActualWidth);
                aniTranslateX.To = 0;
            }
            else
            {
                aniTranslateX.From = 0 - (myImage.ActualWidth);
                aniTranslateX.To = 0;
            }
            aniTranslateX.Duration = new Duration(TimeSpan.FromSeconds(1));

            DoubleAnimation aniTranslateY = new DoubleAnimation();
            if (dataDirection == "right")
            {
                aniTranslateY.From = 0 - (myImage.ActualHeight * 20 / 100);
                aniTranslateY.To = 0;
            }
            else
            {
                aniTranslateY.From = 0 - (myImage.ActualHeight * 20 / 100);
                aniTranslateY.To = 0;
            }
            aniTranslateY.Duration = new Duration(TimeSpan.FromSeconds(1));

            TranslateTransform translateTransform = new TranslateTransform();
            translateTransform.BeginAnimation(TranslateTransform.XProperty, aniTranslateX);
            translateTransform.BeginAnimation(TranslateTransform.YProperty, aniTranslateY);


            TransformGroup transform = new TransformGroup();
            transform.Children.Add(rotateTransform);
            transform.Children.Add(translateTransform);

            myImage.RenderTransformOrigin = new Point(0.5, 0.5);
            myImage.RenderTransform = transform;



            // Unchanged opacity, so the Completed handler simply fires when the one-second entry
            // is done.
            DoubleAnimation myDoubleAnimation = new DoubleAnimation();
            myDoubleAnimation.From = 1.0;
            myDoubleAnimation.To = 1.0;
            myDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));


            // Configure the animation to target the
            // opacity property of the Image control.
            Storyboard myShowStoryboard = new Storyboard();
            myShowStoryboard.Children.Add(myDoubleAnimation);
            Storyboard.SetTarget(myShowStoryboard, myImage);
            Storyboard.SetTargetProperty(myShowStoryboard, new PropertyPath(Image.OpacityProperty));


            // Subscribe to the Completed event.
            myShowStoryboard.Completed += new System.EventHandler(
                    (object s, EventArgs e) =>
                    {

                        // Same UTC epoch calculation as the exit handler, so the later subtraction
                        // gives the time the slide stayed fully in place.
                        tsStartShowing = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);

                        RunAnimationHide(currentImage);
                    }
                    );


            myShowStoryboard.Begin();
        }

    }
}
