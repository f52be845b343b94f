/*
 * Plays a two-image slideshow loop that alternates between myImageControl1 and myImageControl2,
 * holding each slide for dataDuration seconds before switching. RunAnimationShow and
 * RunAnimationHide start each other from storyboard Completed handlers. Show brings an image in
 * over one second, stamps tsStartShowing and hands the same control to Hide. Hide holds it, logs
 * an ad display report, starts the exit, advances currentDataImage and nextDataImage, reloads the
 * outgoing control with the next item and starts Show on the other control. With dataDirection
 * "right" the top image slides off to the left over a still image beneath it; otherwise the
 * outgoing image drops behind and is hidden while the incoming one slides in from the left.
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
    /// Slideshow control that stacks image items over each other.
    /// </summary>
    internal class SlideshowStackControl : SlideshowBaseControl
    {
        /// <summary>
        /// Reset image position item.
        /// </summary>
        /// <param name="myImage"></param>
        private void ResetPosition(System.Windows.Controls.Image myImage)
        {
            // Gives the image a new TranslateTransform that a zero-length animation holds at X =
            // 0. This discards any offset left by an earlier slide, such as the -ActualWidth where
            // a right-direction exit ends.
            DoubleAnimation xAnimation = new DoubleAnimation
            {
                From = 0.0,
                To = 0.0,
                Duration = new Duration(TimeSpan.FromSeconds(0))
            };

            TranslateTransform tr = new TranslateTransform();
            tr.BeginAnimation(TranslateTransform.XProperty, xAnimation);
            myImage.RenderTransform = tr;
        }

        /// <summary>
        /// Run animation first or third image/text item.
        /// </summary>
        /// <param name="currentImage"></param>
        protected override void RunAnimationHide(int currentImage)
        {
            // Only the values 1 and 2 select an image control; any other value leaves myImage
            // null.
            System.Windows.Controls.Image myImage = null;
            if (currentImage == 1)
            {
                myImage = myImageControl1;
            }
            else if (currentImage == 2)
            {
                myImage = myImageControl2;
            }

            // Both controls are reset at the start of each hold, so the control that slid off in
            // the previous cycle is back at X = 0 before it is used again.
            ResetPosition(myImageControl1);
            ResetPosition(myImageControl2);

            // The From and To of 1.0 leave opacity unchanged. The animation only makes the
            // storyboard last dataDuration seconds, the time the slide stays on screen before its
            // Completed handler starts the transition.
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
                    // The report needs metadata at the current index; without it, or with reports
                    // disabled, the transition still runs but nothing is logged.
                    if (mSlideshowMetadata != null && mSlideshowMetadata.Length > currentDataImage)
                    {
                        // tsStartShowing is -1 when no showing is open. RunAnimationShow sets it
                        // once the slide is in place, and this block resets it after use, so each
                        // showing is reported at most once.
                        if (tsStartShowing > -1)
                        {
                            DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                            // Milliseconds since 1970 on the local clock, minus the local UTC
                            // offset, give a UTC-based epoch time comparable with tsStartShowing,
                            // which RunAnimationShow computes the same way. For a UTC+2 zone the
                            // subtracted offset is 7,200,000 ms.
                            long timeUpdate = (long)(DateTime.Now.Subtract(epochStart)).TotalMilliseconds - (long)(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow)).TotalMilliseconds;
                            long timeDifference = timeUpdate - tsStartShowing;
                            if (timeDifference > 0)
                            {
                                // The shown duration is stored in whole seconds: a difference of
                                // 7,600 ms gives 7.6, which Math.Round turns into 8.
                                AdsDisplayReport myAdsDisplayReport = new AdsDisplayReport((string)mSlideshowMetadata[currentDataImage]["content_uuid"],
                                (string)mSlideshowMetadata[currentDataImage]["content_name"],
                                tsStartShowing, timeUpdate, (int)Math.Round((float)timeDifference / 1000));
                                AdsDisplayReport.insert(myAdsDisplayReport);
                            }
                            tsStartShowing = -1;
                        }
                    }
                }

                // In the left direction the outgoing image drops to Z 999, below the incoming one
                // at 1000, and is hidden at once, so only the incoming image's slide-in is seen.
                // In the right direction the Z order stays as the previous cycle left it, with the
                // outgoing image on top.
                if (dataDirection == "right") { }
                else
                {
                    if (currentImage == 1)
                    {
                        Panel.SetZIndex(myImageControl1, 999);
                        Panel.SetZIndex(myImageControl2, 1000);
                        myImageControl1.Visibility = Visibility.Hidden;
                    }
                    else if (currentImage == 2)
                    {
                        Panel.SetZIndex(myImageControl2, 999);
                        Panel.SetZIndex(myImageControl1, 1000);
                        myImageControl2.Visibility = Visibility.Hidden;
                    }
                }

                if (dataDirection == "right")
                {
                    // Run TranslateTransform Right To Left
                    DoubleAnimation xAnimation = new DoubleAnimation
                    {
                        From = 0,
                        To = 0 - myGrid.ActualWidth,
                        Duration = new Duration(TimeSpan.FromSeconds(1))
                    };
                    // The animation starts on a new transform that then replaces the image's
                    // transform. The image moves from X = 0 to -ActualWidth and uncovers the
                    // incoming image, which RunAnimationShow keeps still underneath.
                    TranslateTransform tr = new TranslateTransform();
                    tr.BeginAnimation(TranslateTransform.XProperty, xAnimation);
                    myImage.RenderTransform = tr;
                }
                else
                {
                    // Keep position
                    DoubleAnimation xAnimation = new DoubleAnimation
                    {
                        From = 0,
                        To = 0,
                        Duration = new Duration(TimeSpan.FromSeconds(1))
                    };
                    // In the left direction the outgoing image is already hidden; this
                    // zero-distance transform only replaces whatever transform it had.
                    TranslateTransform tr = new TranslateTransform();
                    tr.BeginAnimation(TranslateTransform.XProperty, xAnimation);
                    myImage.RenderTransform = tr;
                }

                // Another 1.0-to-1.0 timer, one second long to match the slide, after which the
                // data indices advance.
                DoubleAnimation opacityAnimation2 = new DoubleAnimation();
                opacityAnimation2.From = 1.0;
                opacityAnimation2.To = 1.0;
                opacityAnimation2.Duration = new Duration(TimeSpan.FromSeconds(1));

                Storyboard storyboard2 = new Storyboard();
                storyboard2.Children.Add(opacityAnimation2);

                Storyboard.SetTarget(storyboard2, myImage);
                Storyboard.SetTargetProperty(storyboard2, new PropertyPath(System.Windows.Controls.Image.OpacityProperty));
                // This handler fires after the toggle of currentImage further below has run.
                // Because the lambda captures the parameter variable, currentImage here names the
                // incoming control, while myImage still holds the outgoing one.
                storyboard2.Completed += (sender2, args2) =>
                {
                    myImage.Opacity = 1.0;
                    if (dataDirection == "right")
                    {
                        // Indices move one step in dataDirection and wrap around dataImage. With
                        // three items going right, current 2 becomes 0 and next becomes 1; going
                        // left, current 0 becomes 2 and next becomes 1.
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
                    // control goes on top at Z 1000 and the outgoing one is hidden beneath it
                    // until its own turn to show.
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

                // storyboard2 and the RunAnimationShow call below run at the same time, both one
                // second long, so the exit and the entry move together.
                storyboard2.Begin();

                // Switches to the other control, 1 to 2 or 2 to 1, for RunAnimationShow.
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
            // Only 1 and 2 pick a control. The chosen control is made visible because an earlier
            // cycle may have hidden it.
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

            // Going right, the incoming image stays at X = 0 under the outgoing image as that one
            // slides away. Going left, the incoming image is on top and slides in from
            // -ActualWidth to 0.
            if (dataDirection == "right")
            {
                // Keep position
                DoubleAnimation xAnimation = new DoubleAnimation
                {
                    From = 0,
                    To = 0,
                    Duration = new Duration(TimeSpan.FromSeconds(1))
                };
                TranslateTransform tr = new TranslateTransform();
                tr.BeginAnimation(TranslateTransform.XProperty, xAnimation);
                myImage.RenderTransform = tr;
            }
            else
            {
                // Run TranslateTransform Left To Right
                DoubleAnimation xAnimation = new DoubleAnimation
                {
                    From = 0 - myGrid.ActualWidth,
                    To = 0,
                    Duration = new Duration(TimeSpan.FromSeconds(1))
                };
                TranslateTransform tr = new TranslateTransform();
                tr.BeginAnimation(TranslateTransform.XProperty, xAnimation);
                myImage.RenderTransform = tr;
            }

            // A one-second 1.0-to-1.0 timer matching the entry; when it completes, the slide is
            // fully in place.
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

                // The showing time starts only here, after the entry, in the same UTC-based epoch
                // milliseconds the report uses. RunAnimationHide then holds this same control for
                // dataDuration seconds.
                tsStartShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0))).TotalMilliseconds - (long)(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow)).TotalMilliseconds;
                RunAnimationHide(currentImage);
            };

            myStoryboard.Begin();
        }
    }
}
