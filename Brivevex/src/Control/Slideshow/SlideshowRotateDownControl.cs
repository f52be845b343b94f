/*
 * Runs a looping two-image slideshow in which each slide rests for dataDuration seconds, then
 * tilts and slides out sideways while dropping, as the other image control swings in from the
 * opposite side. RunAnimationShow and RunAnimationHide call each other from storyboard Completed
 * handlers. When the entry motion ends, the start time is stored and the rest-then-exit begins on
 * the same control. The exit then starts the entry of the other control. Shared inherited state
 * drives the loop: currentDataImage and nextDataImage index dataImage, tsStartShowing holds the
 * time a slide became fully visible or -1, and dataDirection picks the side.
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
    /// Transition whose exit tilts the picture 25 degrees and lowers it by a fifth of its height.
    /// The image controls and slide fields it uses are inherited from SlideshowBaseControl.
    /// </summary>
    class SlideshowRotateDownControl : SlideshowBaseControl
    {
        /// <summary>
        /// Replaces the whole RenderTransform with a translation held at 0,0, which also drops any
        /// rotation. The zero-length animations settle X and Y at once, so a control left
        /// off-screen returns to its resting place.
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
        /// currentImage must be 1 or 2 and names the control on screen; any other value leaves
        /// myImage null. The image stays still for dataDuration seconds, then moves out while
        /// RunAnimationShow brings in the other control.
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


            // Both controls are reset, so the one that left in the previous cycle loses its
            // tilted, off-screen transform before it is reused.
            ResetPosition(myImageControl1);
            ResetPosition(myImageControl2);

            // Opacity goes from 1.0 to 1.0, so nothing fades; the animation only makes the
            // storyboard last dataDuration seconds.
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
                    // A report needs the flag, metadata for the slide still at currentDataImage
                    // (it advances only after the exit), and a start time set by RunAnimationShow.
                    if (BrivevexConfig.isEnableAdsReport == 1 && mSlideshowMetadata != null && mSlideshowMetadata.Length > currentDataImage && tsStartShowing > -1)
                    {
                        // Local milliseconds since 1970 minus the local UTC offset give a UTC
                        // epoch value; at UTC+7 the code removes 25,200,000 ms.
                        long tsEndShowing = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                        long duration = tsEndShowing - tsStartShowing;

                        if (duration > 0)
                        {
                            // Whole seconds, rounded: 4,600 ms gives 4.6 and then 5.
                            AdsDisplayReport adsDisplayReport = new AdsDisplayReport((string)mSlideshowMetadata[currentDataImage]["content_uuid"], (string)mSlideshowMetadata[currentDataImage]["content_name"], tsStartShowing, tsEndShowing, (int)Math.Round(duration / 1000f));
                            AdsDisplayReport.insert(adsDisplayReport);

                        }
                        // Back to -1, so this showing cannot be reported twice.
                        tsStartShowing = -1;
                    }

                    // For "right" the angle goes to -25 and X to minus the full width (left).
                    // Other directions mirror this to +25 and rightward. Y always drops 20 percent
                    // of the height, for example 120 for a 600-pixel-tall image.
                    DoubleAnimation aniRotate = new DoubleAnimation();
                    if (dataDirection == "right")
                    {
                        aniRotate.From = 0;
                        aniRotate.To = -25;
                    }
                    else
                    {
                        aniRotate.From = 0;
                        aniRotate.To = 25;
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
                        aniTranslateY.To = myImage.ActualHeight * 20 / 100;
                    }
                    else
                    {
                        aniTranslateY.From = 0;
                        aniTranslateY.To = (myImage.ActualHeight * 20 / 100);
                    }
                    aniTranslateY.Duration = new Duration(TimeSpan.FromSeconds(1));


                    TranslateTransform translateTransform = new TranslateTransform();
                    translateTransform.BeginAnimation(TranslateTransform.XProperty, aniTranslateX);
                    translateTransform.BeginAnimation(TranslateTransform.YProperty, aniTranslateY);



                    // Rotation comes first, so the image tilts about its centre and is then
                    // shifted along screen axes, not along its tilted axes.
                    TransformGroup transform = new TransformGroup();
                    transform.Children.Add(rotateTransform);
                    transform.Children.Add(translateTransform);


                    myImage.RenderTransformOrigin = new Point(0.5, 0.5);
                    myImage.RenderTransform = transform;





                    // A one-second 1.0-to-1.0 timer that matches the exit motion, so the indexes
                    // advance only after the slide has left.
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

                                // The indexes wrap within dataImage. With three items and "right",
                                // currentDataImage 2 becomes 0 and nextDataImage becomes 1. In the
                                // other direction, 0 becomes 2 and nextDataImage becomes 1.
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

                                // The control that just left is given the slide after the new
                                // current one.
                                SetImageControlAnimation(myImage, nextDataImage);





                                // The lambda captures the parameter currentImage, which was
                                // already switched to the incoming control. This branch therefore
                                // raises the control now on screen and hides the one that left.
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




                    // The switch runs right after the exit storyboard starts, so the entry
                    // overlaps the exit during the same second.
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
        /// Shows the chosen control (1 or 2) and brings it in over one second from the side
        /// opposite the exit, undoing the tilt and the drop. Its Completed handler stamps
        /// tsStartShowing and calls RunAnimationHide on this same control, which closes the loop.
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


            // For "right" the image starts at +25 degrees, one width to the right; otherwise it
            // starts at -25, one width to the left. Both start 20 percent of the height low and
            // rise to 0.
            DoubleAnimation aniRotate = new DoubleAnimation();
            if (dataDirection == "right")
            {
                aniRotate.From = 25;
                aniRotate.To = 0;
            }
            else
            {
                aniRotate.From = -25;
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
                aniTranslateY.From = (myImage.ActualHeight * 20 / 100);
                aniTranslateY.To = 0;
            }
            else
            {
                aniTranslateY.From = (myImage.ActualHeight * 20 / 100);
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



            // An unchanged-opacity timer whose Completed handler fires when the one-second entry
            // ends.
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

                        // Uses the same UTC epoch calculation as the exit handler, so the reported
                        // duration is the exit time minus this value.
                        tsStartShowing = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);

                        RunAnimationHide(currentImage);
                    }
                    );


            myShowStoryboard.Begin();
        }

    }
}
