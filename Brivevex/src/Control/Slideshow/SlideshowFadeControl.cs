/*
 * Cross-fades between two stacked image layers: after the shown layer has stayed dataDuration
 * seconds, it fades from opacity 1 to 0 over one second while the other layer fades from 0 to 1 at
 * the same time. RunAnimationShow and RunAnimationHide hand off to each other through storyboard
 * Completed handlers. Show stamps tsStartShowing when the fade-in ends, and hide turns that stamp
 * into an ads display report before the fade-out. Data indexes step forward for "right" and
 * backward otherwise, wrapping at both ends.
 */
#pragma warning disable
using Brivevex.Models;
using System;
using System.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Brivevex.Control.Slideshow
{
    class SlideshowFadeControl : SlideshowBaseControl
    {
        /// <summary>
        /// currentImage must be 1 or 2; any other value leaves myImage null. The first storyboard,
        /// a 1-to-1 opacity animation, is only a dataDuration-second timer.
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
                // Uses currentDataImage before the advance below, so the report names the picture
                // that was just on screen; the stamp is reset to −1 afterwards so one showing is
                // counted once.
                if (BrivevexConfig.isEnableAdsReport == 1 &&
                    mSlideshowMetadata != null &&
                    mSlideshowMetadata.Length > currentDataImage &&
                    tsStartShowing > -1
                ) {
                    // Local milliseconds since 1970 less the local UTC offset give Unix time in
                    // UTC. The duration is rounded to seconds, 9,600 ms giving 10, and no row is
                    // written unless tsEnd is after the start.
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

                
                // The one-second fade-out is started just before RunAnimationShow, so both layers
                // fade at once.
                DoubleAnimation myDoubleAnimImage = new DoubleAnimation();
                myDoubleAnimImage.From = 1;
                myDoubleAnimImage.To = 0;
                myDoubleAnimImage.Duration = new Duration(TimeSpan.FromSeconds(1));
                Storyboard myStoryboardImage = new Storyboard();
                myStoryboardImage.Children.Add(myDoubleAnimImage);
                Storyboard.SetTarget(myStoryboardImage, myImage);
                Storyboard.SetTargetProperty(myStoryboardImage, new PropertyPath(System.Windows.Controls.Image.OpacityProperty));
                myStoryboardImage.Completed += delegate (object sender, EventArgs ev)
                {
                    myImage.Opacity = 0;

                    // With three images, "right" takes currentDataImage from 2 to 0 and
                    // nextDataImage to 1; the other direction takes it from 1 to 0 and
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

                    // The faded layer, the next one to come in, is passed with the index after the
                    // new currentDataImage.
                    SetImageControlAnimation(myImage, nextDataImage);
                    // Puts the transparent layer on top. The next fade-in is then drawn over the
                    // layer that is currently showing. myImage is tested, as currentImage has
                    // already been switched to the other layer below.
                    if (myImage == myImageControl1)
                    {
                        Panel.SetZIndex(myImageControl1, 1000);
                        Panel.SetZIndex(myImageControl2, 999);
                    }
                    else if (myImage == myImageControl2)
                    {
                        Panel.SetZIndex(myImageControl2, 1000);
                        Panel.SetZIndex(myImageControl1, 999);
                    }
                };
                myStoryboardImage.Begin();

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
        /// Fades the given layer in from 0 to 1 over one second, then stamps the start of display
        /// and starts RunAnimationHide for the same layer. currentImage must be 1 or 2, or myImage
        /// stays null.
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
            myDoubleAnim.From = 0;
            myDoubleAnim.To = 1;
            myDoubleAnim.Duration = new Duration(TimeSpan.FromSeconds(1));
            Storyboard myStoryboard = new Storyboard();
            myStoryboard.Children.Add(myDoubleAnim);
            Storyboard.SetTarget(myStoryboard, myImage);
            Storyboard.SetTargetProperty(myStoryboard, new PropertyPath(System.Windows.Controls.Image.OpacityProperty));
            myStoryboard.Completed += delegate (object s, EventArgs e)
            {
                // Stamped after the fade-in, so the reported span is the dwell, about 8,000 ms for
                // dataDuration 8.
                tsStartShowing = (long)((DateTime.Now.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                RunAnimationHide(currentImage);
            };
            myStoryboard.Begin();
        }
    }
}
