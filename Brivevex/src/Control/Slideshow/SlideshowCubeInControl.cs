/*
 * Runs a two-image slideshow in which each slide turns 90 degrees while moving away and the next
 * turns in from the opposite side, using the two image controls inherited from the base class.
 * RunAnimationShow brings one control into place and, when that ends, stamps the start time and
 * calls RunAnimationHide on the same control. RunAnimationHide holds the slide for dataDuration
 * seconds, may write an ad display report, animates the control out and starts RunAnimationShow on
 * the other control. Once the exit ends, it advances the data index and loads the following image
 * into the control that left. The two methods call each other indefinitely, sharing
 * currentDataImage, nextDataImage and tsStartShowing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Brivevex.Models;

namespace Brivevex.Control.Slideshow
{
    class SlideshowCubeInControl : SlideshowBaseControl
    {
        /// <summary>
        /// Replaces the image's render transform with a fresh translate pinned at zero offset, with
        /// its pivot at the image center, discarding any rotate and translate group left by an
        /// earlier entrance or exit.
        /// </summary>
        void ResetPosition(Image myImage)
        {
            DoubleAnimation translateXAnimation = new DoubleAnimation
            {
                From = 0,
                To = 0,
                Duration = TimeSpan.FromSeconds(0)
            };

            DoubleAnimation translateYAnimation = new DoubleAnimation
            {
                From = 0,
                To = 0,
                Duration = TimeSpan.FromSeconds(0)
            };

            TranslateTransform translateTransform = new TranslateTransform();
            translateTransform.BeginAnimation
                (TranslateTransform.XProperty, translateXAnimation);
            translateTransform.BeginAnimation
                (TranslateTransform.YProperty, translateYAnimation);
            myImage.RenderTransformOrigin = new Point(0.5, 0.5);
            myImage.RenderTransform = translateTransform;
        }

        /// <summary>
        /// currentImage must be 1 or 2; any other value leaves myImage null.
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

            // Both controls are reset, so the one that finished its exit in the previous cycle
            // loses its off-screen transform before it is shown again.
            ResetPosition(myImageControl1);
            ResetPosition(myImageControl2);

            // Animating Opacity from 1 to 1 changes nothing visible; this storyboard only acts as
            // a timer that holds the slide for dataDuration seconds before its Completed handler
            // starts the transition.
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
                    // A report is written only when the metadata has an entry for the current
                    // index and RunAnimationShow has recorded a start time; resetting
                    // tsStartShowing to -1 afterwards keeps the same showing from being reported
                    // twice.
                    if (mSlideshowMetadata != null && mSlideshowMetadata.Length > currentDataImage && tsStartShowing > -1)
                    {
                        // Local time since 1970-01-01 minus the local UTC offset gives Unix epoch
                        // milliseconds in UTC, the same scale as tsStartShowing.
                        long now = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                        long duration = now - tsStartShowing;
                        if (duration > 0)
                        {
                            // The last argument is the display time in whole seconds, for example
                            // 7600 ms becomes 7.6 and rounds to 8.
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

                DoubleAnimation rotateAnimation = new DoubleAnimation();
                if (dataDirection == "right")
                {
                    rotateAnimation.From = 0;
                    rotateAnimation.To = 90;
                }
                else
                {
                    rotateAnimation.From = 0;
                    rotateAnimation.To = -90;
                }

                rotateAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

                RotateTransform rotateTransform = new RotateTransform();
                rotateTransform.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);

                DoubleAnimation translateXAnimation = new DoubleAnimation();

                if (dataDirection == "right")
                {
                    translateXAnimation.From = 0;
                    // Both offsets reduce to (width + height) / 2. For a 1920 by 1080 grid, H + (W
                    // - H) / 2 = 1080 + 420 = 1500 and W - (W - H) / 2 = 1920 - 420 = 1500, so the
                    // "right" exit ends at (-1500, -1500) and any other direction ends at (1500,
                    // -1500).
                    translateXAnimation.To = 0 - (myGrid.ActualHeight + ((myGrid.ActualWidth - myGrid.ActualHeight) / 2));
                }
                else
                {
                    translateXAnimation.From = 0;
                    translateXAnimation.To = myGrid.ActualHeight + ((myGrid.ActualWidth - myGrid.ActualHeight) / 2);
                }

                translateXAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

                DoubleAnimation translateYAnimation = new DoubleAnimation();

                if (dataDirection == "right")
                {
                    translateYAnimation.From = 0;
                    translateYAnimation.To = 0 - (myGrid.ActualWidth - ((myGrid.ActualWidth - myGrid.ActualHeight) / 2));
                }
                else
                {
                    translateYAnimation.From = 0;
                    translateYAnimation.To = 0 - (myGrid.ActualWidth - ((myGrid.ActualWidth - myGrid.ActualHeight) / 2));
                }

                translateYAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

                TranslateTransform translateTransform = new TranslateTransform();
                translateTransform.BeginAnimation
                    (TranslateTransform.XProperty, translateXAnimation);
                translateTransform.BeginAnimation
                    (TranslateTransform.YProperty, translateYAnimation);

                // The rotation is applied first, about the image center set below, and the
                // translation after it.
                TransformGroup transformGroup = new TransformGroup();
                transformGroup.Children.Add(rotateTransform);
                transformGroup.Children.Add(translateTransform);

                myImage.RenderTransformOrigin = new Point(0.5, 0.5);
                myImage.RenderTransform = transformGroup;

                // Like the first storyboard, this 1-to-1 Opacity animation only times the
                // one-second exit, so its Completed handler runs once the exit is over.
                DoubleAnimation doubleAnimation = new DoubleAnimation();
                doubleAnimation.From = 1;
                doubleAnimation.To = 1;
                doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(doubleAnimation);

                Storyboard.SetTarget(storyboard, myImage);
                Storyboard.SetTargetProperty(storyboard, new PropertyPath("Opacity"));

                // The handler captures the variable currentImage, not its value, and that variable
                // is swapped below before the handler runs. Inside the handler it therefore names
                // the incoming control, while myImage is still the outgoing one.
                storyboard.Completed += (completedSender, completedArgs) =>
                {
                    myImage.Opacity = 1;
                    if (dataDirection == "right")
                    {
                        // Indices wrap around. With 4 images and "right", currentDataImage 3
                        // becomes 0 and nextDataImage becomes 1; in the other direction 0 becomes
                        // 3 and next becomes 2.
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

                    // The outgoing control is loaded with the image after the one now on screen,
                    // ready for the next turn.
                    SetImageControlAnimation(myImage, nextDataImage);

                    if (currentImage == 1)
                    {
                        // The incoming control is raised above the other. The outgoing control,
                        // now holding the next image, is hidden until RunAnimationShow makes it
                        // visible.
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

                // Swapping and calling RunAnimationShow straight after starting the exit makes the
                // entrance run during the same second as the exit.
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
        /// currentImage must be 1 or 2. The chosen control is made visible and moved over one
        /// second from the off-screen position that mirrors RunAnimationHide's exit to its resting
        /// place.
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

            DoubleAnimation rotateAnimation = new DoubleAnimation();
            // The start values mirror the exit. For "right", the entering image starts at -90
            // degrees with X = +(W + H) / 2, while the leaving one ends at +90 degrees and -(W +
            // H) / 2; Y starts at -(W + H) / 2 in both directions.
            if (dataDirection == "right")
            {
                rotateAnimation.From = -90;
                rotateAnimation.To = 0;
            }
            else
            {
                rotateAnimation.From = 90;
                rotateAnimation.To = 0;
            }
            rotateAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            RotateTransform rotateTransform = new RotateTransform();
            rotateTransform.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);

            DoubleAnimation translateXAnimation = new DoubleAnimation();
            if (dataDirection == "right")
            {
                translateXAnimation.From = myGrid.ActualHeight + ((myGrid.ActualWidth - myGrid.ActualHeight) / 2);
                translateXAnimation.To = 0;
            }
            else
            {
                translateXAnimation.From = 0 - (myGrid.ActualHeight + ((myGrid.ActualWidth - myGrid.ActualHeight) / 2));
                translateXAnimation.To = 0;
            }

            translateXAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            DoubleAnimation translateYAnimation = new DoubleAnimation();
            if (dataDirection == "right")
            {
                translateYAnimation.From = 0 - (myGrid.ActualWidth - ((myGrid.ActualWidth - myGrid.ActualHeight) / 2));
                translateYAnimation.To = 0;
            }
            else
            {
                translateYAnimation.From = 0 - (myGrid.ActualWidth - ((myGrid.ActualWidth - myGrid.ActualHeight) / 2));
                translateYAnimation.To = 0;
            }

            translateYAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            TranslateTransform translateTransform = new TranslateTransform();
            translateTransform.BeginAnimation
                (TranslateTransform.XProperty, translateXAnimation);
            translateTransform.BeginAnimation
                (TranslateTransform.YProperty, translateYAnimation);

            TransformGroup transformGroup = new TransformGroup();
            transformGroup.Children.Add(rotateTransform);
            transformGroup.Children.Add(translateTransform);

            myImage.RenderTransformOrigin = new Point(0.5, 0.5);
            myImage.RenderTransform = transformGroup;

            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = 1;
            doubleAnimation.To = 1;
            doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(doubleAnimation);

            Storyboard.SetTarget(storyboard, myImage);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath("Opacity"));

            // tsStartShowing is set only once the entrance has finished, so the duration reported
            // in RunAnimationHide covers the dataDuration hold. Passing the same control on to
            // RunAnimationHide keeps the loop running.
            storyboard.Completed += (sender, e) =>
            {
                tsStartShowing = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                RunAnimationHide(currentImage);
            };
            storyboard.Begin();
        }
    }
}
