/*
 * Runs an endless slideshow loop that alternates between the two image controls of the base
 * control. RunAnimationHide holds the shown image for dataDuration seconds, reports how long its
 * slide was on screen, and animates it out. It then calls RunAnimationShow for the other control,
 * which animates that control in and calls RunAnimationHide again, so each step schedules the next
 * through storyboard Completed handlers. With dataDirection "right" the outgoing image slides left
 * while the incoming one grows from 60%; otherwise the incoming one slides in from the left.
 * Meanwhile the hidden control is preloaded with the following slide.
 */
using Brivevex.Models;
using System;
using System.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Brivevex.Control.Slideshow
{
    /// <summary>
    /// Slideshow that moves the current image away and brings the next one to the foreground.
    /// </summary>
    class SlideshowBGToFGControl : SlideshowBaseControl
    {
        /// <summary>
        /// Gives the image a fresh TranslateTransform, centred and held at zero offset by
        /// zero-length animations, which drops any slide offset or 0.6 scale left on it by an
        /// earlier cycle.
        /// </summary>
        private void ResetPosition(Image myImage)
        {
            DoubleAnimation _xAnimation = new DoubleAnimation();
            _xAnimation.From = 0;
            _xAnimation.To = 0;
            _xAnimation.Duration = new Duration(TimeSpan.FromSeconds(0));

            DoubleAnimation _yAnimation = new DoubleAnimation();
            _yAnimation.From = 0;
            _yAnimation.To = 0;
            _yAnimation.Duration = new Duration(TimeSpan.FromSeconds(0));


            TranslateTransform _transform = new TranslateTransform();
            _transform.BeginAnimation(TranslateTransform.XProperty, _xAnimation);
            _transform.BeginAnimation(TranslateTransform.YProperty, _yAnimation);

            myImage.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            myImage.RenderTransform = _transform;
        }

        /// <summary>
        /// currentImage is 1 or 2 and names the control now on screen; the other control already
        /// holds the next slide.
        /// </summary>
        override protected void RunAnimationHide(int currentImage)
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

            // Both controls go back to their rest position before the hold, so the image shrunk or
            // moved away in the previous cycle does not stay that way.
            ResetPosition(myImageControl1);
            ResetPosition(myImageControl2);

            // An opacity animation from 1 to 1 changes nothing visible; the storyboard only serves
            // as a timer whose Completed handler runs after dataDuration seconds, or after zero
            // seconds when dataDuration is 0.
            DoubleAnimation _animation = new DoubleAnimation();
            _animation.From = 1;
            _animation.To = 1;
            _animation.Duration = new Duration(TimeSpan.FromSeconds(dataDuration));

            Storyboard _storyboard = new Storyboard();
            _storyboard.Children.Add(_animation);
            Storyboard.SetTarget(_storyboard, myImage);
            Storyboard.SetTargetProperty(_storyboard, new System.Windows.PropertyPath(Image.OpacityProperty));

            _storyboard.Completed += delegate (object s, EventArgs e)
            {
                // Same check as reportShowing in the base control; currentDataImage still indexes
                // the slide that was on screen, because it is advanced only later, in the inner
                // handler.
                if (BrivevexConfig.isEnableAdsReport == 1
                && mSlideshowMetadata != null && mSlideshowMetadata.Length > currentDataImage
                && tsStartShowing > -1)
                {
                    // DateTime.Now minus the epoch counts local milliseconds, and subtracting the
                    // UTC offset turns that into Unix time in UTC; at UTC+2 it removes 7,200,000
                    // ms.
                    long tsStopShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds
                            - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);

                    long duration = tsStopShowing - tsStartShowing;

                    if (duration > 0 && mSlideshowMetadata[currentDataImage] != null)
                    {
                        // Seconds are rounded, so 5,400 ms is reported as 5 and 5,600 ms as 6.
                        AdsDisplayReport report = new AdsDisplayReport(
                        (string)mSlideshowMetadata[currentDataImage]["content_uuid"],
                        (string)mSlideshowMetadata[currentDataImage]["content_name"],
                        tsStartShowing,
                        tsStopShowing,
                        (int)Math.Round(duration / 1000f)
                        );

                        AdsDisplayReport.insert(report);
                    }
                    // Back to -1 so the same showing is not reported again, for example by
                    // reportShowing when the control unloads during the transition.
                    tsStartShowing = -1;
                }

                if (dataDirection == "right")
                {
                }
                else
                {
                    // In the non-right direction the outgoing control drops below the other one
                    // (999 against 1000) and is hidden.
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

                // Right direction moves the outgoing image left by the grid's width, out of view;
                // otherwise it shrinks to 60% toward its right edge.
                if (dataDirection == "right")
                {
                    DoubleAnimation _animation_left = new DoubleAnimation();
                    _animation_left.From = 0;
                    _animation_left.To = (0 - myGrid.ActualWidth);
                    _animation_left.Duration = new Duration(TimeSpan.FromSeconds(1));

                    TranslateTransform _transform_left = new TranslateTransform();
                    _transform_left.BeginAnimation(TranslateTransform.XProperty, _animation_left);

                    myImage.RenderTransform = _transform_left;
                }
                else
                {
                    // animate zoom out
                    DoubleAnimation _scaleAnimation = new DoubleAnimation();
                    _scaleAnimation.From = 1;
                    _scaleAnimation.To = 0.6;
                    _scaleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

                    ScaleTransform _scaleTransform = new ScaleTransform();
                    _scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, _scaleAnimation);
                    _scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, _scaleAnimation);
                    myImage.RenderTransformOrigin = new System.Windows.Point(1, 0.5);
                    myImage.RenderTransform = _scaleTransform;
                }

                // Another 1-to-1 opacity storyboard, used only to wait out the one-second
                // transition.
                DoubleAnimation _animation_opacity = new DoubleAnimation();
                _animation_opacity.From = 1;
                _animation_opacity.To = 1;
                _animation_opacity.Duration = new Duration(TimeSpan.FromSeconds(1));

                Storyboard _storyboard_opacity = new Storyboard();
                _storyboard_opacity.Children.Add(_animation_opacity);
                Storyboard.SetTarget(_storyboard_opacity, myImage);
                Storyboard.SetTargetProperty(_storyboard_opacity, new System.Windows.PropertyPath(Image.OpacityProperty));
                // This handler runs after the code below has swapped currentImage, and the closure
                // sees the changed variable, so here currentImage names the control now on screen
                // while myImage is still the control that just left.
                _storyboard_opacity.Completed += (ss, ee) =>
                {
                    myImage.Opacity = 1;

                    if (dataDirection == "right")
                    {
                        // Advance with wraparound: with three slides, the right direction moves
                        // current 2 to 0 and next to 1, and the other direction moves current 0 to
                        // 2 and next to 1.
                        currentDataImage = currentDataImage + 1;
                        if (currentDataImage >= dataImage.Length)
                        {
                            currentDataImage = 0; // return to start
                        }

                        nextDataImage = currentDataImage + 1;
                        if (nextDataImage >= dataImage.Length)
                        {
                            nextDataImage = 0; // return to start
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

                    // The control that just left is off screen or hidden, so it is loaded with the
                    // slide that enters on the next cycle.
                    SetImageControlAnimation(myImage, nextDataImage);

                    // Puts the control now showing above the other and hides the one just loaded
                    // with the next slide.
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
                _storyboard_opacity.Begin();

                // Switches to the other control; this also changes the value the pending Completed
                // handler above reads.
                if (currentImage == 1)
                {
                    currentImage = 2;
                }
                else if (currentImage == 2)
                {
                    currentImage = 1;
                }

                // Starts the entry animation of the other control while the exit animation is
                // still running.
                RunAnimationShow(currentImage);
            };
            _storyboard.Begin();
        }

        /// <summary>
        /// Makes the control visible, animates it in over one second, then starts timing its slide
        /// and passes it to RunAnimationHide, which continues the loop.
        /// </summary>
        private void RunAnimationShow(int currentImage)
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

            // Right direction grows the image from 60% to full size, anchored at its right edge;
            // otherwise it slides in from one grid width to the left.
            if (dataDirection == "right")
            {
                DoubleAnimation _animation_right = new DoubleAnimation();
                _animation_right.From = 0.6;
                _animation_right.To = 1;
                _animation_right.Duration = new Duration(TimeSpan.FromSeconds(1));

                ScaleTransform _scaleTransform = new ScaleTransform();
                _scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, _animation_right);
                _scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, _animation_right);
                myImage.RenderTransformOrigin = new System.Windows.Point(1, 0.5);
                myImage.RenderTransform = _scaleTransform;
            }
            else
            {
                DoubleAnimation _animation_left = new DoubleAnimation();
                _animation_left.From = (0 - myGrid.ActualWidth);
                _animation_left.To = 0;
                _animation_left.Duration = new Duration(TimeSpan.FromSeconds(1));

                TranslateTransform _transform_left = new TranslateTransform();
                _transform_left.BeginAnimation(TranslateTransform.XProperty, _animation_left);

                myImage.RenderTransform = _transform_left;
            }

            DoubleAnimation _animation_opacity = new DoubleAnimation();
            _animation_opacity.From = 1;
            _animation_opacity.To = 1;
            _animation_opacity.Duration = new Duration(TimeSpan.FromSeconds(1));


            Storyboard _storyboard_opacity = new Storyboard();
            _storyboard_opacity.Children.Add(_animation_opacity);
            Storyboard.SetTarget(_storyboard_opacity, myImage);
            Storyboard.SetTargetProperty(_storyboard_opacity, new System.Windows.PropertyPath(Image.OpacityProperty));
            // Timing starts only after the entry animation, so the reported duration covers the
            // dataDuration hold and not the entry.
            _storyboard_opacity.Completed += (s, e) =>
            {
                tsStartShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds
                            - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);

                RunAnimationHide(currentImage);
            };
            _storyboard_opacity.Begin();
        }
    }
}
