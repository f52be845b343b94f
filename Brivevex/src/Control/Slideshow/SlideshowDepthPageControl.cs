/*
 * Runs a two-layer slideshow in which the shown picture either slides off to the left over the
 * next one while that one grows from 60% to full size, or, for any direction other than "right",
 * is hidden while the next one slides in from the left. RunAnimationShow and RunAnimationHide call
 * each other from storyboard Completed handlers, so each call leads to the next. Show plays a
 * one-second entry, stamps tsStartShowing and hands off to hide. Hide waits dataDuration seconds,
 * files an ads display report, starts the exit and calls show for the other layer. The image
 * layers, data indexes and report fields they share are inherited from SlideshowBaseControl.
 */
#pragma warning disable
using Brivevex.Models;
using System;
using System.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Brivevex.Control.Slideshow
{
    class SlideshowDepthPageControl : SlideshowBaseControl
    {
        /// <summary>
        /// Replaces the layer's render transform with a fresh TranslateTransform pinned at X = 0, Y
        /// = 0 by zero-length animations, which drops any offset or scale an earlier cycle left
        /// behind, such as a layer parked at −ActualWidth or shrunk to 0.6.
        /// </summary>
        private void ResetPosition(Image myImage) {
            DoubleAnimation myDoubleLeftAnim = new DoubleAnimation();
            myDoubleLeftAnim.From = 0;
            myDoubleLeftAnim.To = 0;
            myDoubleLeftAnim.Duration = new Duration(TimeSpan.FromSeconds(0));
            DoubleAnimation myDoubleTopAnim = new DoubleAnimation();
            myDoubleTopAnim.From = 0;
            myDoubleTopAnim.To = 0;
            myDoubleTopAnim.Duration = new Duration(TimeSpan.FromSeconds(0));
            TranslateTransform myTranslateTransform = new TranslateTransform();
            myTranslateTransform.BeginAnimation(TranslateTransform.XProperty, myDoubleLeftAnim);
            myTranslateTransform.BeginAnimation(TranslateTransform.YProperty, myDoubleTopAnim);
            myImage.RenderTransformOrigin = new Point(0.5, 0.5);
            myImage.RenderTransform = myTranslateTransform;
        }

        /// <summary>
        /// Holds the shown layer for dataDuration seconds, then plays its exit and, in the same
        /// handler, starts RunAnimationShow for the other layer, so exit and entry run side by side
        /// for one second. currentImage must be 1 or 2; any other value leaves myImage null.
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

            // Both layers are reset so that the −ActualWidth offset or 0.6 scale from the last
            // cycle is not carried into this one.
            ResetPosition(myImageControl1);
            ResetPosition(myImageControl2);
            // An opacity animation from 1 to 1 changes nothing on screen; the storyboard only
            // serves as a dataDuration-second timer on the shown layer.
            DoubleAnimation myDoubleAnim = new DoubleAnimation();
            myDoubleAnim.From = 1;
            myDoubleAnim.To = 1;
            myDoubleAnim.Duration = new Duration(TimeSpan.FromSeconds(dataDuration));
            Storyboard myStoryboard = new Storyboard();
            myStoryboard.Children.Add(myDoubleAnim);
            Storyboard.SetTarget(myStoryboard, myImage);
            Storyboard.SetTargetProperty(myStoryboard, new PropertyPath(System.Windows.Controls.Image.OpacityProperty));
            myStoryboard.Completed += delegate (object sender, EventArgs e)
            {

                // Reporting needs the switch on, a metadata entry at currentDataImage and a start
                // stamp from RunAnimationShow; currentDataImage still indexes the picture on
                // screen, since it is advanced only in the later inner handler.
                if (BrivevexConfig.isEnableAdsReport == 1 &&
                    mSlideshowMetadata != null &&
                    mSlideshowMetadata.Length > currentDataImage &&
                    tsStartShowing > -1
                ) {
                    // Milliseconds since 1970 on the local clock, minus the local UTC offset, give
                    // Unix time in UTC; with an offset of +2 hours, 7,200,000 ms are taken off.
                    long tsEnd = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                    long tsDurationMilis = tsEnd - tsStartShowing;
                    if (tsDurationMilis > 0) {
                        // The duration is rounded to whole seconds, 5,499 ms giving 5 and 12,700
                        // ms giving 13; a zero or negative span writes no row.
                        var adsDisplayReport = new AdsDisplayReport(
                            mSlideshowMetadata[currentDataImage]["content_uuid"],
                            mSlideshowMetadata[currentDataImage]["content_name"],
                            tsStartShowing,
                            tsEnd,
                            (int)Math.Round(tsDurationMilis / 1000f)
                        );

                        AdsDisplayReport.insert(adsDisplayReport);
                    }
                    // Clearing the stamp means a later hide without a fresh show files no second
                    // report for the same display.
                    tsStartShowing = -1;
                }
                // For "right" the layer order is left as the previous cycle's inner handler set
                // it, with the outgoing layer on top sliding away over the incoming one. Otherwise
                // the outgoing layer drops to 999 and is hidden, and the incoming one at 1000
                // slides in over it from the left.
                if (dataDirection == "right")
                {

                }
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
                


                // The "right" exit moves the layer from 0 to −ActualWidth in one second; the other
                // exit shrinks the now hidden layer about its centre from 1 to 0.6.
                if (dataDirection == "right")
                {
                    DoubleAnimation myDoubleLeftAnim = new DoubleAnimation();
                    myDoubleLeftAnim.From = 0;
                    myDoubleLeftAnim.To = 0 - myGrid.ActualWidth;
                    myDoubleLeftAnim.Duration = new Duration(TimeSpan.FromSeconds(1));
                    TranslateTransform myTranslateTransform = new TranslateTransform();
                    myTranslateTransform.BeginAnimation(TranslateTransform.XProperty, myDoubleLeftAnim);
                    myImage.RenderTransform = myTranslateTransform;
                }
                else
                {
                    
                    DoubleAnimation myDoubleScaleAnim = new DoubleAnimation();
                    myDoubleScaleAnim.From = 1;
                    myDoubleScaleAnim.To = 0.6;
                    myDoubleScaleAnim.Duration = new Duration(TimeSpan.FromSeconds(1));
                    ScaleTransform myScaleTransform = new ScaleTransform();
                    myScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, myDoubleScaleAnim);
                    myScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, myDoubleScaleAnim);
                    myImage.RenderTransformOrigin = new Point(0.5, 0.5);
                    myImage.RenderTransform = myScaleTransform;
                    
                }
                

                // Another 1-to-1 opacity storyboard, here a one-second timer matching the exit,
                // after which the indexes advance.
                DoubleAnimation myDoubleAnimImage = new DoubleAnimation();
                myDoubleAnimImage.From = 1;
                myDoubleAnimImage.To = 1;
                myDoubleAnimImage.Duration = new Duration(TimeSpan.FromSeconds(1));
                Storyboard myStoryboardImage = new Storyboard();
                myStoryboardImage.Children.Add(myDoubleAnimImage);
                Storyboard.SetTarget(myStoryboardImage, myImage);
                Storyboard.SetTargetProperty(myStoryboardImage, new PropertyPath(System.Windows.Controls.Image.OpacityProperty));
                // currentImage here is the incoming layer: the closure shares the parameter, which
                // is swapped right after Begin and before this handler runs. myImage stays the
                // outgoing layer.
                myStoryboardImage.Completed += delegate (object s, EventArgs ev)
                {
                    myImage.Opacity = 1;

                    if (dataDirection == "right")
                    {
                        // With three images, "right" moves currentDataImage from 2 to 0 and
                        // nextDataImage to 1; any other direction moves it from 0 to 2 and
                        // nextDataImage to 1.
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
                    }else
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
                    
                    // The outgoing layer, the next one to come in, is passed to
                    // SetImageControlAnimation with the index after the new currentDataImage.
                    SetImageControlAnimation(myImage, nextDataImage);
                    // Puts the incoming layer on top at 1000 and hides the outgoing one beneath
                    // it.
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
                myStoryboardImage.Begin();

                // The other layer's number goes to RunAnimationShow, whose entry runs alongside
                // the one-second exit just started.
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
        /// Makes the given layer visible and plays its one-second entry, then stamps the start of
        /// display and calls RunAnimationHide for the same layer. currentImage must be 1 or 2, or
        /// myImage stays null.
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

            // For "right" the incoming layer grows about its centre from 0.6 to full size beneath
            // the layer sliding away; otherwise it slides from −ActualWidth to 0. ActualWidth is
            // read once, so the start offset does not follow a resize during the slide.
            if (dataDirection == "right")
            {
                DoubleAnimation myDoubleAnim = new DoubleAnimation();
                myDoubleAnim.From = 0.6;
                myDoubleAnim.To = 1;
                myDoubleAnim.Duration = new Duration(TimeSpan.FromSeconds(1));
                ScaleTransform myScaleTransform = new ScaleTransform();
                myScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, myDoubleAnim);
                myScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, myDoubleAnim);
                myImage.RenderTransformOrigin = new Point(0.5, 0.5);
                myImage.RenderTransform = myScaleTransform;

            }
            else
            {
                DoubleAnimation myDoubleLeftAnim = new DoubleAnimation();
                myDoubleLeftAnim.From = 0 - myGrid.ActualWidth;
                myDoubleLeftAnim.To = 0;
                myDoubleLeftAnim.Duration = new Duration(TimeSpan.FromSeconds(1));
                TranslateTransform myTranslateTransform = new TranslateTransform();
                myTranslateTransform.BeginAnimation(TranslateTransform.XProperty, myDoubleLeftAnim);
                myImage.RenderTransform = myTranslateTransform;

            }

            // One-second 1-to-1 opacity timer matching the entry.
            DoubleAnimation myDoubleAnimImage = new DoubleAnimation();
            myDoubleAnimImage.From = 1;
            myDoubleAnimImage.To = 1;
            myDoubleAnimImage.Duration = new Duration(TimeSpan.FromSeconds(1));
            Storyboard myStoryboardImage = new Storyboard();
            myStoryboardImage.Children.Add(myDoubleAnimImage);
            Storyboard.SetTarget(myStoryboardImage, myImage);
            Storyboard.SetTargetProperty(myStoryboardImage, new PropertyPath(System.Windows.Controls.Image.OpacityProperty));
            myStoryboardImage.Completed += delegate (object s, EventArgs e)
            {
                // The stamp is taken after the entry ends and the report closes before the exit,
                // so the reported span is the dwell alone, about 10,000 ms for dataDuration 10.
                tsStartShowing = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                RunAnimationHide(currentImage);
            };
            myStoryboardImage.Begin();
        }
    }
}
