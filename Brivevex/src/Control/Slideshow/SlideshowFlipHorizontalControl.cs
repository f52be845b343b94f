/*
 * Flips between two stacked image layers by squeezing the shown one horizontally to nothing, then
 * widening the other from nothing, each in half a second about the centre. Unlike the cross-fade,
 * the two steps run one after the other. RunAnimationHide waits dataDuration seconds, files an ads
 * display report, plays the squeeze, advances the data indexes and only then calls
 * RunAnimationShow. RunAnimationShow plays the widening, stamps tsStartShowing and calls
 * RunAnimationHide for the same layer.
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
    class SlideshowFlipHorizontalControl : SlideshowBaseControl
    {
        /// <summary>
        /// currentImage must be 1 or 2; any other value leaves myImage null. The first storyboard
        /// only holds opacity at 1 and acts as a dataDuration-second timer.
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
            DoubleAnimation myDoubleAnim = new DoubleAnimation();
            myDoubleAnim.From = 1;
            myDoubleAnim.To = 1;
            myDoubleAnim.Duration = new Duration(TimeSpan.FromSeconds(dataDuration));
            Storyboard myStoryboard = new Storyboard();
            myStoryboard.Children.Add(myDoubleAnim);
            Storyboard.SetTarget(myStoryboard, myImage);
            Storyboard.SetTargetProperty(myStoryboard, new PropertyPath(System.Windows.Controls.Image.OpacityProperty));
            myStoryboard.Completed += delegate (object s, EventArgs e)
            {
                // Reports on currentDataImage before it is advanced, so the entry is for the
                // picture just shown, and clears the stamp so that showing is counted once.
                if (BrivevexConfig.isEnableAdsReport == 1 &&
                    mSlideshowMetadata != null &&
                    mSlideshowMetadata.Length > currentDataImage &&
                    tsStartShowing > -1
                ) {
                    // Local milliseconds since 1970 minus the local UTC offset give Unix time in
                    // UTC; the duration is rounded to whole seconds, 7,400 ms to 7, and nothing is
                    // written unless it is positive.
                    long tsEnd = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                    long tsDurationMilis = tsEnd - tsStartShowing;
                    if (tsDurationMilis > 0) {
                        var adsDisplayReport = new AdsDisplayReport(
                            mSlideshowMetadata[currentDataImage]["content_uuid"],
                            mSlideshowMetadata[currentDataImage]["content_name"],
                            tsStartShowing,
                            tsEnd,
                            (int)Math.Round(tsDurationMilis / 1000f)
                        );

                        AdsDisplayReport.insert(adsDisplayReport);
                    }
                    tsStartShowing = -1;
                }

                // Both directions use the same squeeze from 1 to 0 on ScaleX only, so the height
                // stays while the width collapses to the centre line.
                DoubleAnimation myDoubleAnimImageScaleEnd = new DoubleAnimation();
                if (dataDirection == "right")
                {
                    myDoubleAnimImageScaleEnd.From = 1;
                    myDoubleAnimImageScaleEnd.To = 0;
                }
                else
                {
                    myDoubleAnimImageScaleEnd.From = 1;
                    myDoubleAnimImageScaleEnd.To = 0;
                }
                myDoubleAnimImageScaleEnd.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                ScaleTransform myScaleTransformScale = new ScaleTransform();
                myScaleTransformScale.BeginAnimation(ScaleTransform.ScaleXProperty, myDoubleAnimImageScaleEnd);
                myImage.RenderTransformOrigin = new Point(0.5, 0.5);
                myImage.RenderTransform = myScaleTransformScale;

                // Half-second 1-to-1 opacity storyboard, used only to signal when the squeeze is
                // over.
                DoubleAnimation myDoubleAnimImage = new DoubleAnimation();
                myDoubleAnimImage.From = 1;
                myDoubleAnimImage.To = 1;
                myDoubleAnimImage.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                Storyboard myStoryboardImage = new Storyboard();
                myStoryboardImage.Children.Add(myDoubleAnimImage);
                Storyboard.SetTarget(myStoryboardImage, myImage);
                Storyboard.SetTargetProperty(myStoryboardImage, new PropertyPath(System.Windows.Controls.Image.OpacityProperty));
                myStoryboardImage.Completed += delegate (object sender, EventArgs ev)
                {
                    myImage.Opacity = 1;

                    // With four images, "right" takes currentDataImage from 3 to 0 and
                    // nextDataImage to 1; the other direction takes it from 0 to 3 and
                    // nextDataImage to 2.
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

                    // The squeezed layer, the next one to come in after the other, is passed with
                    // the index after the new currentDataImage.
                    SetImageControlAnimation(myImage, nextDataImage);
                    // currentImage is still the outgoing layer here, as the swap comes after; it
                    // goes to 999 and the incoming layer to 1000, so the widening is drawn on top.
                    if (currentImage == 1)
                    {
                        Panel.SetZIndex(myImageControl1, 999);
                        Panel.SetZIndex(myImageControl2, 1000);
                    }
                    else if (currentImage == 2)
                    {
                        Panel.SetZIndex(myImageControl2, 999);
                        Panel.SetZIndex(myImageControl1, 1000);
                    }
                    if (currentImage == 1)
                    {
                        currentImage = 2;
                    }
                    else if (currentImage == 2)
                    {
                        currentImage = 1;
                    }
                    // The show starts only now, after the squeeze, so a flip takes one second in
                    // all.
                    RunAnimationShow(currentImage);
                };
                myStoryboardImage.Begin();
            };
            myStoryboard.Begin();
        }

        /// <summary>
        /// Widens the given layer's ScaleX from 0 to 1 in half a second about its centre, then
        /// stamps the start of display and calls RunAnimationHide for it. Visibility is not touched
        /// here. currentImage must be 1 or 2, or myImage stays null.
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

            DoubleAnimation myDoubleAnim = new DoubleAnimation();
            // Both directions use the same 0-to-1 widening.
            if (dataDirection == "right")
            {
                myDoubleAnim.From = 0;
                myDoubleAnim.To = 1;
            }
            else
            {
                myDoubleAnim.From = 0;
                myDoubleAnim.To = 1;
            }
            myDoubleAnim.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            ScaleTransform myScaleTransform = new ScaleTransform();
            myScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, myDoubleAnim);
            myImage.RenderTransformOrigin = new Point(0.5, 0.5);
            myImage.RenderTransform = myScaleTransform;

            // Half-second timer matching the widening.
            DoubleAnimation myDoubleAnimImage = new DoubleAnimation();
            myDoubleAnimImage.From = 1;
            myDoubleAnimImage.To = 1;
            myDoubleAnimImage.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            Storyboard myStoryboardImage = new Storyboard();
            myStoryboardImage.Children.Add(myDoubleAnimImage);
            Storyboard.SetTarget(myStoryboardImage, myImage);
            Storyboard.SetTargetProperty(myStoryboardImage, new PropertyPath(System.Windows.Controls.Image.OpacityProperty));
            myStoryboardImage.Completed += delegate (object s, EventArgs e)
            {
                // Stamped once the layer is fully open, so the report covers the dwell, about
                // 6,000 ms for dataDuration 6.
                tsStartShowing = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                RunAnimationHide(currentImage);
            };
            myStoryboardImage.Begin();
        }
    }
}
