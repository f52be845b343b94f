/*
 * Shows one line of text scrolling right to left inside a canvas, and turns a left mouse release
 * on the control into a bubbling Click routed event. Callers set the text, font, colors and shadow
 * first, because SetSpeed and BeginMarquee both measure the label at its natural size. SetSpeed
 * may repeat the text to fill a wide control, then stores the length of one scroll pass in
 * secondTime. BeginMarquee reads secondTime to build an endlessly repeating translate animation.
 * Unloading drops that animated transform from the label.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Json;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

using Brivevex.Helpers;

using Newtonsoft.Json.Linq;


namespace Brivevex.Control
{
    /// <summary>
    /// Interaction logic for MarqueeControl.xaml
    /// </summary>
    public partial class MarqueeControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Registered against this control type, so handlers can be attached from XAML or code and
        /// the event bubbles up to the marquee's parents.
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(MarqueeControl));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// Length of one full scroll pass in seconds. It stays 0 until SetSpeed reaches its timing
        /// branch, so BeginMarquee has to be called after SetSpeed.
        /// </summary>
        private int secondTime = 0;

        public MarqueeControl()
        {
            InitializeComponent();

            // The preview event is raised before the bubbling MouseLeftButtonUp, so a child that
            // handles the bubbling event does not stop Click.
            PreviewMouseLeftButtonUp += (sender, args) => OnClick();
        }

        private void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ClickEvent);
            RaiseEvent(newEventArgs);
        }

        private void OnClick()
        {
            RaiseClickEvent();
        }

        public void SetSpeed(string speed)
        {
            // Measuring with unbounded space gives the text's full single-line width, not a width
            // clipped to the control.
            myLabel.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            System.Windows.Size labelSize = myLabel.DesiredSize;
            Console.WriteLine("WIDTH DIFF: " + (this.Width / labelSize.Width).ToString());

            // When the control is at least four times wider than its text, the text is written
            // four times with wide gaps and the method runs again on the longer text. Example:
            // width 500 over label width 100 gives 5, the label grows past 400 units, and the
            // second pass falls below 4 and reaches the timing branch.
            if (this.Width / labelSize.Width >= 4)
            {
                string textMessage = myLabel.Text;
                for (int x = 0; x < 3; x++)
                {
                    textMessage = textMessage + "              " + myLabel.Text;

                }
                // The label already holds the decoded text, so the joined text is not decoded again.
                myLabel.Text = textMessage;
                SetSpeed(speed);
            }
            else
            {
                if (speed == "default")
                {
                    speed = "5";
                }

                double ratio = this.Height / labelSize.Height;
                Console.WriteLine("LABEL SIZE WIDTH: " + labelSize.Width.ToString() + ", HEIGHT: " + labelSize.Height.ToString() + ", WIDTH: " + this.Width.ToString() + ", SCALE RATIO: " + ratio.ToString());

                // Counts how many control widths, scaled by the height ratio, the text spans,
                // rounding up so a partial width counts as a whole one. Example: height 100 over
                // label height 50 gives ratio 2, width 800 becomes 400, and label width 1000 gives
                // 3 lines.
                int numOfLine = Convert.ToInt32(Math.Ceiling(labelSize.Width / (this.Width / ratio)));
                // Speed counts down from 21, so speed 1 gives 20 seconds per line and speed 20
                // gives 1. A non-numeric speed makes int.Parse throw. With the default 5 and 3
                // lines, secondTime is 48.
                int perLineSecond = 21 - int.Parse(speed);
                Console.WriteLine("NUM OF LINE: " + numOfLine.ToString() + ", SECOND PER LINE: " + perLineSecond.ToString());
                secondTime = perLineSecond * numOfLine;

            }
        }

        public void ValidateSize()
        {
            // Caps the canvas at the control's own size so the canvas does not grow past the
            // control.
            myCanvas.MaxWidth = this.Width;
            myCanvas.MaxHeight = this.Height;
            Console.WriteLine("CANVAS WIDTH: " + myCanvas.Width + ", CANVAS HEIGHT: " + myCanvas.Height + ", COMPONENT WIDTH: " + this.Width + ", COMPONENT HEIGHT: " + this.Height);
        }

        public void BeginMarquee(double blockDetailWidth)
        {
            myLabel.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            System.Windows.Size labelSize = myLabel.DesiredSize;
            // Uses the same height ratio as SetSpeed, so the start and end positions are in the
            // label's own units.
            double ratio = this.Height / labelSize.Height;

            // Start animation
            var animation = new DoubleAnimation();
            // The label starts at the right edge, expressed in label units, and ends when its
            // whole width has passed the left edge, so each pass enters and exits completely.
            animation.From = this.Width / ratio;
            animation.To = 0 - labelSize.Width;
            animation.Duration = new Duration(TimeSpan.FromSeconds(secondTime));
            animation.RepeatBehavior = RepeatBehavior.Forever;

            var trans = new TranslateTransform();
            // A new transform is built on every call, so calling again replaces the label's
            // earlier transform and its animation.
            trans.BeginAnimation(TranslateTransform.XProperty, animation);
            myLabel.RenderTransform = trans;

            Console.WriteLine("LABEL HEIGHT: " + myLabel.ActualHeight.ToString());
        }

        public void SetTextMessage(string textMessage)
        {
            // The text arrives URL-encoded. Decoding turns '+' into spaces and %XX escapes into
            // characters before the label is measured.
            myLabel.Text = WebUtility.UrlDecode(textMessage);
        }

        public void SetFontWeight(string fontWeight)
        {
            // Any value other than these two keeps the current weight.
            if (fontWeight == "regular")
            {
                myLabel.FontWeight = FontWeights.Normal;
            }
            else if (fontWeight == "bold")
            {
                myLabel.FontWeight = FontWeights.Bold;
            }
        }

        public void SetFontFamily(string fontFamilyName)
        {
            this.SetFontFamily(fontFamilyName, null);
        }

        public void SetFontFamily(string fontFamilyName, JsonObject fontObject)
        {
            Dictionary<string, string> cachedFile = BrivevexConfig.GetAllCachedResourceFiles();

            // A GUID name with its JSON descriptor selects a cached font file: the descriptor's
            // file key is looked up in the cached-file map, where a missing key throws, and its
            // name field picks the family inside that file. A GUID passed through the one-argument
            // overload has no descriptor and falls to the packaged-font branch.
            if (UtilityHelper.IsGuid(fontFamilyName) && fontObject != null)
            {
                myLabel.FontFamily = new System.Windows.Media.FontFamily(new Uri(BrivevexConfig.LOCAL_DIRECTORY + "/" + cachedFile[(string)fontObject["file"]]), (string)fontObject["name"]);
            }
            else if (fontFamilyName != "default")
            {
                // Packaged fonts are read from application resources under Fonts/<name>/, with the
                // family name after '#'. The value 'default' leaves the label's current font.
                myLabel.FontFamily = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/"), "./Fonts/" + fontFamilyName + "/#" + fontFamilyName);
            }
        }

        public void setShadowColor(string shadowColor)
        {
            Console.WriteLine("SHADOW COLOR: " + shadowColor);
            // The color arrives as bare hex, so '#' is prepended before parsing. The
            // System.Drawing result is then copied channel by channel into a WPF color.
            System.Drawing.Color color = ColorTranslator.FromHtml("#" + shadowColor);

            var setter = new Setter();
            setter.Property = UIElement.EffectProperty;
            setter.Value = new DropShadowEffect
            {
                ShadowDepth = 1,
                BlurRadius = 2,
                Color = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B)
            };

            // The new style replaces whatever style the label had, so the shadow setter is the
            // only style setter left.
            var newStyle = new System.Windows.Style(typeof(TextBlock));
            newStyle.Setters.Add(setter);

            myLabel.Style = newStyle;
        }

        public void SetFontColor(string color)
        {
            BrushConverter converter = new BrushConverter();
            // The color arrives as bare hex, and '#' is prepended so BrushConverter can parse it
            // into a brush.
            myLabel.Foreground = (System.Windows.Media.Brush)converter.ConvertFrom("#" + color);
        }

        public void SetBackgroundColor(string color, string transparent)
        {
            // Only the exact word 'transparent' overrides the color; any other value uses the hex
            // color.
            if (transparent == "transparent")
            {
                this.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            }
            else
            {
                BrushConverter converter = new BrushConverter();
                this.Background = (System.Windows.Media.Brush)converter.ConvertFrom("#" + color);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("UNLOADED MARQUEE");
            // Dropping the transform detaches the endlessly repeating animation when the control
            // leaves the tree.
            myLabel.RenderTransform = null;
        }
    }
}
