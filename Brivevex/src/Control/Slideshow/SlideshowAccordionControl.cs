/*
 * Runs an endless two-control slideshow in which the visible image collapses horizontally while
 * the other control expands over it. RunAnimationShow and RunAnimationHide call each other from
 * storyboard Completed handlers, so the loop keeps going until the storyboards stop. They share
 * the inherited fields dataDuration, dataDirection, dataImage, currentDataImage, nextDataImage and
 * tsStartShowing. The integer 1 or 2 passed between them picks myImageControl1 or myImageControl2,
 * and it flips on each hand-over.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace Brivevex.Control.Slideshow
{
    internal class SlideshowAccordionControl : SlideshowBaseControl
    {
        /// <summary>
        /// Keeps the control chosen by currentImage on screen for dataDuration seconds, then
        /// collapses it while starting RunAnimationShow on the other control. When the collapse
        /// ends, it moves the data index and loads the next image into the hidden control.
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

            // Opacity goes from 1 to 1, so nothing visible changes; the storyboard only works as a
            // timer whose Completed fires after dataDuration seconds.
            DoubleAnimation animationPreHide = new DoubleAnimation();
            animationPreHide.From = 1;
            animationPreHide.To = 1;
            animationPreHide.Duration = new Duration(TimeSpan.FromSeconds(dataDuration));

            Storyboard storyBrdHide = new Storyboard();
            storyBrdHide.Children.Add(animationPreHide);
            Storyboard.SetTarget(storyBrdHide, myImage);
            Storyboard.SetTargetProperty(storyBrdHide,
                                         new PropertyPath(Image.OpacityProperty));
            // Runs once the display time is over and starts the hand-over to the other control.
            storyBrdHide.Completed += delegate (object sender, EventArgs e)
            {
                reportShowing();

                // The X translation runs from 0 to 0 and adds no movement; the visible effect
                // comes from the ScaleX animation below.
                DoubleAnimation dblAnimX = new DoubleAnimation();
                dblAnimX.From = 0;
                dblAnimX.To = 0;
                dblAnimX.Duration = new Duration(TimeSpan.FromSeconds(1));

                TranslateTransform trans = new TranslateTransform();
                trans.BeginAnimation(TranslateTransform.XProperty, dblAnimX);

                // ScaleX falls from 1 to 0 over one second, so the image collapses to zero width.
                DoubleAnimation dblAnimXX = new DoubleAnimation();
                dblAnimXX.From = 1;
                dblAnimXX.To = 0;
                dblAnimXX.Duration = new Duration(TimeSpan.FromSeconds(1));

                ScaleTransform scaleT = new ScaleTransform();
                scaleT.BeginAnimation(ScaleTransform.ScaleXProperty, dblAnimXX);

                TransformGroup tGroup = new TransformGroup();
                tGroup.Children.Add(trans);
                tGroup.Children.Add(scaleT);

                // With direction "right" the origin is the left edge, so the image shrinks toward
                // its left side. RunAnimationShow uses the opposite origin, so the incoming image
                // grows from the right edge.
                if (dataDirection == "right")
                {
                    myImage.RenderTransformOrigin = new Point(0, 0);
                } else {
                    myImage.RenderTransformOrigin = new Point(1, 1);
                }

                myImage.RenderTransform = tGroup;

                // A one-second timer on the same control that matches the collapse; its Completed
                // runs once the control has reached zero width.
                DoubleAnimation animationPreShow = new DoubleAnimation();
                animationPreShow.From = 1;
                animationPreShow.To = 1;
                animationPreShow.Duration = new Duration(TimeSpan.FromSeconds(1));

                Storyboard storyBrdShow = new Storyboard();
                storyBrdShow.Children.Add(animationPreShow);
                Storyboard.SetTarget(storyBrdShow, myImage);
                Storyboard.SetTargetProperty(storyBrdShow,
                                             new PropertyPath(Image.OpacityProperty));
                // This lambda captures the parameter currentImage, which is flipped just after
                // storyBrdShow.Begin. By the time it runs, currentImage already names the incoming
                // control.
                storyBrdShow.Completed += (object s, EventArgs ev) =>
                {
                    myImage.Opacity = 1;

                    // The index wraps in both directions. For example, with three images and
                    // currentDataImage 2, "right" gives current 0 and next 1; with
                    // currentDataImage 0, any other direction gives current 2 and next 1.
                    if (dataDirection == "right")
                    {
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
                    } else {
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


                    // The collapsed control is now hidden, so the next image index is handed to it
                    // ahead of its next turn.
                    SetImageControlAnimation(myImage, nextDataImage);

                    // Because currentImage was flipped, the control that has just expanded gets
                    // z-index 1000 and stays above the collapsed one at 999.
                    if (currentImage == 1)
                    {
                        Panel.SetZIndex(myImageControl1, 1000);
                        Panel.SetZIndex(myImageControl2, 999);
                    }
                    else if (currentImage == 2)
                    {
                        Panel.SetZIndex(myImageControl2, 1000);
                        Panel.SetZIndex(myImageControl1, 999);
                    }
                };

                storyBrdShow.Begin();
               
                // The flip happens after Begin and before RunAnimationShow, so the collapse and
                // the expansion of the other control run at the same time.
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

            storyBrdHide.Begin();
        }

        /// <summary>
        /// Expands the control chosen by currentImage from zero width to full width over one
        /// second. When it finishes, it records the start time and calls RunAnimationHide on the
        /// same control, which closes the loop.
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

            DoubleAnimation dblAnimX = new DoubleAnimation();
            dblAnimX.From = 0;
            dblAnimX.To = 0;
            dblAnimX.Duration = new Duration(TimeSpan.FromSeconds(1));

            TranslateTransform trans = new TranslateTransform();
            trans.BeginAnimation(TranslateTransform.XProperty, dblAnimX);

            DoubleAnimation dblAnimXX = new DoubleAnimation();
            dblAnimXX.From = 0;
            dblAnimXX.To = 1;
            dblAnimXX.Duration = new Duration(TimeSpan.FromSeconds(1));

            ScaleTransform scaleT = new ScaleTransform();
            scaleT.BeginAnimation(ScaleTransform.ScaleXProperty, dblAnimXX);

            TransformGroup tGroup = new TransformGroup();
            tGroup.Children.Add(trans);
            tGroup.Children.Add(scaleT);

            // Uses the opposite origin to the one the collapse uses in RunAnimationHide for the
            // same direction.
            if (dataDirection == "right")
            {
                myImage.RenderTransformOrigin = new Point(1, 1);
            } else { 
                myImage.RenderTransformOrigin = new Point(0, 0);
            }

            myImage.RenderTransform = tGroup;

            // A one-second timer that lines up with the ScaleX animation; the opacity stays at 1.
            DoubleAnimation animationIn = new DoubleAnimation();
            animationIn.From = 1;
            animationIn.To = 1;
            animationIn.Duration = new Duration(TimeSpan.FromSeconds(1));
            Storyboard storyBrd = new Storyboard();
            storyBrd.Children.Add(animationIn);
            Storyboard.SetTarget(storyBrd, myImage);
            Storyboard.SetTargetProperty(storyBrd,
                                         new PropertyPath(Image.OpacityProperty));
            storyBrd.Completed += (object s, EventArgs e) =>
            {
                // Local time counted from 1970, minus the local UTC offset, gives milliseconds
                // since the Unix epoch in UTC. For example, at UTC+2 the code subtracts 7,200,000
                // ms.
                tsStartShowing = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds -
            TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds);
                // The same index is passed on, so this control now stays on screen for the display
                // period.
                RunAnimationHide(currentImage);
            };

            storyBrd.Begin();
        }
    }
}
