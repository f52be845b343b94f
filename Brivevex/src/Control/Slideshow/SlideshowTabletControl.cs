/*
 * Runs a two-image slideshow loop in which the outgoing image tilts, rises and slides off one
 * side, while the incoming image enters tilted and lifted from the other side and settles flat at
 * the origin. RunAnimationShow and RunAnimationHide call each other through storyboard Completed
 * handlers. Show animates the entry for one second, stamps tsStartShowing and passes the control
 * to Hide. Hide holds it for dataDuration seconds, logs an ad display report, animates the exit,
 * advances currentDataImage and nextDataImage, reloads the outgoing control and starts Show on the
 * other of myImageControl1 and myImageControl2. With dataDirection "right" images move right to
 * left; with any other value they move left to right.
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
    /// Slideshow control that swipes tilted image items across.
    /// </summary>
    internal class SlideshowTabletControl : SlideshowBaseControl
    {
        /// <summary>
        /// Reset image position item.
        /// </summary>
        /// <param name="myImage"></param>
        private void ResetPosition(System.Windows.Controls.Image myImage)
        {
            // Replaces the image's transform with a TranslateTransform that zero-length animations
            // hold at X = 0 and Y = 0. This drops the skew and the offset left by an earlier exit.
            DoubleAnimation xAnimation = new DoubleAnimation
            {
                From = 0.0,
                To = 0.0,
                Duration = new Duration(TimeSpan.FromSeconds(0))
            };

            DoubleAnimation yAnimation = new DoubleAnimation
            {
                From = 0.0,
                To = 0.0,
                Duration = new Duration(TimeSpan.FromSeconds(0))
            };

            TranslateTransform tr = new TranslateTransform();
            tr.BeginAnimation(TranslateTransform.XProperty, xAnimation);
            tr.BeginAnimation(TranslateTransform.YProperty, yAnimation);
            // A centre origin matches the one set before each skew, so the tilt in
            // RunAnimationHide and RunAnimationShow pivots around the image's middle.
            myImage.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            myImage.RenderTransform = tr;
        }

        /// <summary>
        /// Run animation first or third image/text item.
        /// </summary>
        /// <param name="currentImage"></param>
        protected override void RunAnimationHide(int currentImage)
        {
            // Only 1 and 2 select an image control; any other value leaves myImage null.
            System.Windows.Controls.Image myImage = null;
            if (currentImage == 1)
            {
                myImage = myImageControl1;
            }
            else if (currentImage == 2)
            {
                myImage = myImageControl2;
            }

            // Resetting both controls at the start of the hold returns the control that exited
            // last cycle to the origin. The control being held is already at the origin, where
            // RunAnimationShow left it.
            ResetPosition(myImageControl1);
            ResetPosition(myImageControl2);

            // A 1.0-to-1.0 opacity animation that changes nothing. It only makes the storyboard
            // last dataDuration seconds, the time the slide stays up.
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
                    // transition still runs and nothing is logged.
                    if (mSlideshowMetadata != null && mSlideshowMetadata.Length > currentDataImage)
                    {
                        // -1 marks that no showing is open; the reset below means each showing is
                        // reported at most once.
                        if (tsStartShowing > -1)
                        {
                            DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                            // Epoch milliseconds on the local clock, minus the local UTC offset,
                            // give a UTC-based value that matches tsStartShowing. A 5,400 ms
                            // showing is reported as Math.Round(5.4) = 5 seconds.
                            long timeUpdate = (long)(DateTime.Now.Subtract(epochStart)).TotalMilliseconds - (long)(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow)).TotalMilliseconds;
                            long timeDifference = timeUpdate - tsStartShowing;
                            if (timeDifference > 0)
                            {
                                AdsDisplayReport myAdsDisplayReport = new AdsDisplayReport((string)mSlideshowMetadata[currentDataImage]["content_uuid"],
                                (string)mSlideshowMetadata[currentDataImage]["content_name"],
                                tsStartShowing, timeUpdate, (int)Math.Round((float)timeDifference / 1000));
                                AdsDisplayReport.insert(myAdsDisplayReport);
                            }
                            tsStartShowing = -1;
                        }
                    }
                }

                // The exit tilts the image around Y, from 0 to -10 degrees going right or to +10
                // degrees going left.
                DoubleAnimation skewAnimation = new DoubleAnimation();
                if (dataDirection == "right")
                {
                    skewAnimation.From = 0;
                    skewAnimation.To = -10;
                }
                else
                {
                    skewAnimation.From = 0;
                    skewAnimation.To = 10;
                }

                skewAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

                SkewTransform skewTransform = new SkewTransform();
                skewTransform.BeginAnimation(
                    SkewTransform.AngleYProperty,
                    skewAnimation);

                // Going right, the image slides from 0 to -ActualWidth, off the left edge;
                // otherwise it slides to +ActualWidth, off the right edge.
                DoubleAnimation xAnimation = new DoubleAnimation();
                if (dataDirection == "right")
                {
                    xAnimation.From = 0;
                    xAnimation.To = 0 - myGrid.ActualWidth;
                }
                else
                {
                    xAnimation.From = 0;
                    xAnimation.To = myGrid.ActualWidth;
                }

                xAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

                // In both directions the image rises by a fifth of the grid height as it leaves:
                // for a grid 600 high, Y goes from 0 to -120.
                DoubleAnimation yAnimation = new DoubleAnimation();
                if (dataDirection == "right")
                {
                    yAnimation.From = 0;
                    yAnimation.To = 0 - myGrid.ActualHeight * 20 / 100;
                }
                else
                {
                    yAnimation.From = 0;
                    yAnimation.To = 0 - myGrid.ActualHeight * 20 / 100;
                }

                yAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

                TranslateTransform tra = new TranslateTransform();
                tra.BeginAnimation(TranslateTransform.XProperty, xAnimation);
                tra.BeginAnimation(TranslateTransform.YProperty, yAnimation);

                // The skew comes first and the translation second, so the image is tilted in place
                // around its centre and then moved as a whole.
                TransformGroup transformGroup = new TransformGroup();
                transformGroup.Children.Add(skewTransform);
                transformGroup.Children.Add(tra);

                myImage.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                myImage.RenderTransform = transformGroup;

                // A one-second 1.0-to-1.0 timer matching the exit.
                DoubleAnimation opacityAnimation2 = new DoubleAnimation();
                opacityAnimation2.From = 1.0;
                opacityAnimation2.To = 1.0;
                opacityAnimation2.Duration = new Duration(TimeSpan.FromSeconds(1));

                Storyboard storyboard2 = new Storyboard();
                storyboard2.Children.Add(opacityAnimation2);

                Storyboard.SetTarget(storyboard2, myImage);
                Storyboard.SetTargetProperty(storyboard2, new PropertyPath(System.Windows.Controls.Image.OpacityProperty));
                // This handler fires after the toggle of currentImage below. Because the lambda
                // captures the variable, currentImage here names the incoming control and myImage
                // the outgoing one.
                storyboard2.Completed += (sender2, args2) =>
                {
                    myImage.Opacity = 1.0;
                    if (dataDirection == "right")
                    {
                        // Indices step with wrap-around. With four items going right, current 3
                        // becomes 0 and next becomes 1; going left, current 0 becomes 3 and next
                        // becomes 2.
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

                    // Once the outgoing control has been loaded with nextDataImage, the incoming
                    // one rises to Z 1000 and the outgoing one drops to 999 and is hidden. Z order
                    // changes only here, so the outgoing control stays on top during the
                    // transition itself.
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

                // The exit timer and the entry started below run together for one second.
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
            // Only 1 and 2 select a control. It is made visible because the previous cycle hid it.
            System.Windows.Controls.Image myImage = null;
            if (currentImage == 1)
            {
                myImage = myImageControl1;
            }
            else if (currentImage == 2)
            {
                myImage = myImageControl2;
            }

            myImage.Visibility = Visibility.Visible;

            // The entry tilt starts at +5 degrees going right or -5 going left and straightens to
            // 0.
            DoubleAnimation skewAnimation = new DoubleAnimation();
            if (dataDirection == "right")
            {
                skewAnimation.From = 5;
                skewAnimation.To = 0;
            }
            else
            {
                skewAnimation.From = -5;
                skewAnimation.To = 0;
            }

            skewAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            SkewTransform skewTransform = new SkewTransform();
            skewTransform.BeginAnimation(
                SkewTransform.AngleYProperty,
                skewAnimation);

            // The incoming image starts off the side opposite the exit, at +ActualWidth going
            // right or -ActualWidth going left, and ends at X = 0.
            DoubleAnimation xAnimation = new DoubleAnimation();
            if (dataDirection == "right")
            {
                xAnimation.From = myGrid.ActualWidth;
                xAnimation.To = 0;
            }
            else
            {
                xAnimation.From = 0 - myGrid.ActualWidth;
                xAnimation.To = 0;
            }

            xAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            // The image also starts lifted by a fifth of the grid height, for example -120 for a
            // 600-high grid, and drops to Y = 0.
            DoubleAnimation yAnimation = new DoubleAnimation();
            if (dataDirection == "right")
            {
                yAnimation.From = 0 - myGrid.ActualHeight * 20 / 100;
                yAnimation.To = 0;
            }
            else
            {
                yAnimation.From = 0 - myGrid.ActualHeight * 20 / 100;
                yAnimation.To = 0;
            }

            yAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            TranslateTransform tra = new TranslateTransform();
            tra.BeginAnimation(TranslateTransform.XProperty, xAnimation);
            tra.BeginAnimation(TranslateTransform.YProperty, yAnimation);

            TransformGroup transformGroup = new TransformGroup();
            transformGroup.Children.Add(skewTransform);
            transformGroup.Children.Add(tra);

            // These transforms rest at zero once the animations end. ResetPosition replaces them
            // at the start of the hold that follows.
            myImage.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            myImage.RenderTransform = transformGroup;

            // A one-second 1.0-to-1.0 timer matching the entry.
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

                // The showing starts once the entry finishes, stamped in the same UTC-based epoch
                // milliseconds the report uses. RunAnimationHide then holds this same control.
                tsStartShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0))).TotalMilliseconds - (long)(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow)).TotalMilliseconds;
                RunAnimationHide(currentImage);
            };

            myStoryboard.Begin();
        }
    }
}
