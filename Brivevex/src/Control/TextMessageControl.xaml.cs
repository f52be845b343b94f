/*
 * Shows a styled text message that scales its font to fit and can blink. Setters apply font,
 * color, alignment, shadow and background to the inner label. SetTextMessage and SetTextHTML
 * URL-decode the text and hold it until the first Loaded, which attaches the font-fitting behavior
 * and then shows the text. After that first load, text changes go straight to the label, and left
 * clicks are re-raised as a bubbling Click routed event.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;
using System.Windows.Media.Effects;
using System.Json;
using System.Collections.Generic;
using Brivevex.Helpers;

namespace Brivevex.Control
{
    /// <summary>
    /// Interaction logic for TextMessageControl.xaml
    /// </summary>
    public partial class TextMessageControl : UserControl
    {

        /// <summary>
        /// Becomes true at the end of the first OnLoad; until then, text is only stored in
        /// textMessage.
        /// </summary>
        private bool isViewLoaded = false;

        public TextMessageControl()
        {
            InitializeComponent();




            this.PreviewMouseLeftButtonUp += (sender, args) =>
                this.OnClick();

        }

        /// <summary>
        /// Loaded can fire more than once, for example when the control is reattached; only the
        /// first adds the fitting behavior.
        /// </summary>
        void OnLoad(object sender, RoutedEventArgs e)
        {
            if (isViewLoaded)
                return;
            // The behavior subtracts this margin from the Border's size on every side, so the text
            // keeps clear of the edge.
            myLabel.Margin = new Thickness(10);
            BehaviorCollection behaviors = System.Windows.Interactivity.Interaction.GetBehaviors(myLabel);
            ScaleFontInsideBorderBehavior scaleFontBehavior = new ScaleFontInsideBorderBehavior();
            scaleFontBehavior.MaxFontSize = 320;
            scaleFontBehavior.MinFontSize = 4;
            behaviors.Add(scaleFontBehavior);
            if (!isViewLoaded)
            {
                // Setting the text after the behavior is attached fires its text-changed handler
                // when the value differs, so the first fit happens here.
                myLabel.Text = textMessage;
                isViewLoaded = true;
            }
        }




        protected override void OnInitialized(EventArgs e)
        {

            base.OnInitialized(e);
        }


        public void BeginTextMessageAnimation(string animationType)
        {
            if (animationType == "none")
            {
                return;
            }
            else if (animationType == "blink")
            {
                RunAnimationBlink();
            }


        }




        /// <summary>
        /// Fades from full opacity to none over one second. On completion it restores opacity 1 and
        /// starts a fresh storyboard, so the blink repeats with no end condition.
        /// </summary>
        void RunAnimationBlink()
        {
            DoubleAnimation showAnimation = new DoubleAnimation();
           
            showAnimation.From = 1.0;
            showAnimation.To = 0.0;
            showAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));

            Storyboard showStoryboard = new Storyboard();
            showStoryboard.Children.Add(showAnimation);
            Storyboard.SetTarget(showStoryboard, myLabel);
            Storyboard.SetTargetProperty(showStoryboard, new PropertyPath("Opacity"));
            showStoryboard.Completed += (s, e) =>
            {
                myLabel.Opacity = 1;
                RunAnimationBlink();
            };
            showStoryboard.Begin();

        }



        public void ValidateSize()
        {

        }



        /// <summary>
        /// Values other than "left", "center" and "right" leave the alignment unchanged.
        /// </summary>
        public void SetAlignment(string alignment)
        {
            if (alignment == "left")
            {
                myLabel.TextAlignment = TextAlignment.Left;
            }
            else if (alignment == "center")
            {
                myLabel.TextAlignment = TextAlignment.Center;
            }
            else if (alignment == "right")
            {
                myLabel.TextAlignment = TextAlignment.Right;
            }
        }

        /// <summary>
        /// Only adds the underline; no value removes it.
        /// </summary>
        public void SetUnderline(string underline)
        {
            if (underline == "underline")
            {
                myLabel.TextDecorations = TextDecorations.Underline;
            }
        }

        /// <summary>
        /// Changes the opacity of the current Background brush, so SetBackgroundColor must run
        /// first; a later SetBackgroundColor creates a new brush at full opacity.
        /// </summary>
        public void SetAlpha(double alpha)
        {
            this.Background.Opacity = alpha;
        }

        private string textMessage = "";
        public void SetTextMessage(string textMessage)
        {

            System.Console.WriteLine("SET TEXT MESSAGE FIRED");

            // URL decoding turns "Hello+World%21" into "Hello World!".
            this.textMessage = WebUtility.UrlDecode(textMessage);
            if (isViewLoaded)
            {
                System.Console.WriteLine("SET TEXT MESSAGE - CHECK VIEW HAS BEEN LOADED");
                myLabel.Text = this.textMessage;
            }


        }


        /// <summary>
        /// Replaces the label's whole Style with one that only sets a drop shadow 6 units deep with
        /// a blur radius of 8. Locally set font and color values still take precedence over the
        /// style. The color is hex after "#", as in "000000".
        /// </summary>
        public void setShadowColor(string shadowColor)
        {

            Setter setter = new Setter();
            setter.Property = EffectProperty;
            setter.Value = new DropShadowEffect()
            {
                ShadowDepth = 6,
                BlurRadius = 8,
                Color = (Color)ColorConverter.ConvertFromString("#" + shadowColor)
            };


            Style shadowStyle = new Style(typeof(TextBlock));
            shadowStyle.Setters.Add(setter);

            myLabel.Style = shadowStyle;
        }


        /// <summary>
        /// Decodes and stores the text exactly as SetTextMessage does. The label shows it as plain
        /// text, so any markup appears literally.
        /// </summary>
        public void SetTextHTML(string textMessage)
        {
            this.textMessage = WebUtility.UrlDecode(textMessage);
            if (isViewLoaded)
            {

                myLabel.Text = this.textMessage;

            }
        }


        public void SetFontWeight(string fontWeight)
        {


            if (fontWeight == "regular")
            {
                myLabel.FontWeight = FontWeights.Normal;
            }
            else if (fontWeight == "bold")
            {
                myLabel.FontWeight = FontWeights.Bold;
            }
        }



        /// <summary>
        /// Passing no font object sends a GUID name to the packaged-font branch.
        /// </summary>
        public void SetFontFamily(string fontFamilyName)
        {
            this.SetFontFamily(fontFamilyName, null);
        }


        /// <summary>
        /// A GUID name with its font object loads a font file from the local directory, using the
        /// family name in the object's "name" entry. Any other name except "default" loads a
        /// packaged font; for example, "MyFont" loads from "./Fonts/MyFont/#MyFont". "default"
        /// leaves the current family unchanged.
        /// </summary>
        public void SetFontFamily(string fontFamilyName, JsonObject fontObject)
        {

            Dictionary<string, string> cachedFiles = BrivevexConfig.GetAllCachedResourceFiles();

            if (UtilityHelper.IsGuid(fontFamilyName) && fontObject != null)
            {
                myLabel.FontFamily = new System.Windows.Media.FontFamily(new Uri("file:///" + BrivevexConfig.LOCAL_DIRECTORY + "/")
                    , "./#" + (string)fontObject["name"]);

            }
            else if (fontFamilyName != "default")
            {
                myLabel.FontFamily = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/")
                    , "./Fonts/" + fontFamilyName + "/#" + fontFamilyName);
            }

        }

        /// <summary>
        /// Reads hex after "#", as the background setters do; text the converter cannot parse
        /// throws.
        /// </summary>
        public void SetFontColor(string color)
        {

            var bc = new BrushConverter();
            myLabel.Foreground = (Brush)bc.ConvertFrom("#" + color);
        }

        public void SetBackgroundColor(string color)
        {

            var bc = new BrushConverter();
            this.Background = (Brush)bc.ConvertFrom("#" + color);





        }

        public static readonly RoutedEvent ClickEvent =
         EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble,
         typeof(RoutedEventHandler), typeof(TextMessageControl));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ClickEvent);
            RaiseEvent(newEventArgs);
        }

        void OnClick()
        {
            RaiseClickEvent();
        }

    }
}
