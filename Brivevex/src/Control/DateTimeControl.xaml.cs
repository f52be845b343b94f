/*
 * Shows the current date or time in a label, redrawn every second in one of eight fixed formats,
 * with font, colours and background set by the caller. BeginDateTime draws once and starts a
 * System.Timers.Timer whose ticks move onto the UI thread through the application dispatcher, and
 * Unloaded disposes that timer. Drawing is gated by isViewLoaded, which Loaded sets after
 * attaching a font-scaling behaviour to the label, so draws asked for before Loaded show nothing
 * and Loaded makes the first one. Each tick also detaches that behaviour.
 */
using Brivevex.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Brivevex.Control
{
    /// <summary>
    /// Interaction logic for DateTimeControl.xaml
    /// </summary>
    public partial class DateTimeControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The label's attached behaviour collection, null until Loaded; DisplayDateTime uses that
        /// null to skip the removal.
        /// </summary>
        private System.Windows.Interactivity.BehaviorCollection behaviors;
        private ScaleFontInsideBorderBehavior scaleFontBehavior;
        /// <summary>
        /// Null until SetFormat; a null or unrecognised format leaves the label text as it is.
        /// </summary>
        private string format = null;
        /// <summary>
        /// Set by the first Loaded and never cleared.
        /// </summary>
        private bool isViewLoaded = false;
        private System.Timers.Timer timer = null;

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent
            ("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DateTimeControl));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public DateTimeControl()
        {
            InitializeComponent();
            PreviewMouseLeftButtonUp += (sender, args) => OnClick();
        }

        public void SetFormat(string format)
        {
            this.format = format;
        }

        /// <summary>
        /// Starts the one-second timer, which Unloaded stops; call this once per control.
        /// </summary>
        public void BeginDateTime()
        {
            DisplayDateTimeOnLabel();
            // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, so
            // its handler cannot touch myLabel directly.
            timer = new System.Timers.Timer();
            timer.Elapsed += DisplayDateTime;
            // One tick per 1000 ms keeps formats with seconds current; formats without seconds
            // just rewrite the same text most of the time.
            timer.Interval = 1000;
            timer.Enabled = true;
        }

        public void DisplayDateTime(object source, System.Timers.ElapsedEventArgs e)
        {
            // Invoke blocks the timer thread until the UI thread has run the update, so the label
            // is only changed on the thread that owns it.
            Application.Current.Dispatcher.Invoke(() => {
                if (behaviors != null)
                {
                    // The first tick after Loaded removes the behaviour added there; later ticks
                    // find it gone, and Remove changes nothing.
                    behaviors.Remove(this.scaleFontBehavior);
                }
                DisplayDateTimeOnLabel();
            });
        }

        public void DisplayDateTimeOnLabel()
        {
            // Calls before the first Loaded, from BeginDateTime or from early ticks, draw nothing.
            if (!this.isViewLoaded)
                return;

            // Formats are exact, case-sensitive strings mapped to .NET patterns: d is the day
            // without a leading zero, M the abbreviated month name, Y the four-digit year, H and i
            // the 24-hour hour and minutes, s the seconds; "M d, Y H:i" becomes "MMM d, yyyy
            // HH:mm". Month names follow the current culture.
            if (this.format == "d M Y")
            {
                myLabel.Text = DateTime.Now.ToString("d MMM yyyy");
            }
            else if (this.format == "M d, Y")
            {
                myLabel.Text = DateTime.Now.ToString("MMM d, yyyy");
            }
            else if (this.format == "d M Y H:i:s")
            {
                myLabel.Text = DateTime.Now.ToString("d MMM yyyy HH:mm:ss");
            }
            else if (this.format == "d M Y H:i")
            {
                myLabel.Text = DateTime.Now.ToString("d MMM yyyy HH:mm");
            }
            else if (this.format == "M d, Y H:i:s")
            {
                myLabel.Text = DateTime.Now.ToString("MMM d, yyyy HH:mm:ss");
            }
            else if (this.format == "M d, Y H:i")
            {
                myLabel.Text = DateTime.Now.ToString("MMM d, yyyy HH:mm");
            }
            else if (this.format == "H:i:s")
            {
                myLabel.Text = DateTime.Now.ToString("HH:mm:ss");
            }
            else if (this.format == "H:i")
            {
                myLabel.Text = DateTime.Now.ToString("HH:mm");
            }
        }

        public void SetFontFamily(string fontFamilyName)
        {
            SetFontFamily(fontFamilyName, null);
        }

        public void SetFontFamily(string fontFamilyName, System.Json.JsonObject fontObject)
        {
            var resourceFiles = BrivevexConfig.GetAllCachedResourceFiles();

            // A GUID name with its font object loads the family named by the object's name field
            // from LOCAL_DIRECTORY; a GUID without one falls to the bundled-font branch.
            if (Helpers.UtilityHelper.IsGuid(fontFamilyName) && fontObject != null)
            {
                myLabel.FontFamily = new FontFamily(new Uri("file:///" + BrivevexConfig.LOCAL_DIRECTORY + "/"), "./#" + (string)fontObject["name"]);
            }
            else if (fontFamilyName != "default")
            {
                // A bundled font under Fonts/<name>/ in the application resources; "default" keeps
                // the label's current font.
                myLabel.FontFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Fonts/" + fontFamilyName + "/#" + fontFamilyName);
            }
        }

        public void SetFontColor(string color)
        {
            BrushConverter converter = new BrushConverter();
            // color is hex digits without the '#', and ConvertFrom throws on text that is not a
            // colour.
            myLabel.Foreground = (System.Windows.Media.Brush)converter.ConvertFrom("#" + color);
        }

        public void SetBackgroundColor(string color, string transparent)
        {
            // The transparent flag wins, and color is then ignored.
            if (transparent == "transparent")
            {
                this.Background = new SolidColorBrush(Colors.Transparent);
                return;
            }

            BrushConverter converter = new BrushConverter();
            this.Background = (System.Windows.Media.Brush)converter.ConvertFrom("#" + color);
        }

        private void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(DateTimeControl.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        private void OnClick()
        {
            RaiseClickEvent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again after the control is re-parented; the behaviour is added and
            // the first draw made only on the first.
            if (this.isViewLoaded)
                return;
            // GetBehaviors returns the label's own attached collection, creating it if none
            // exists, so adding to it attaches the behaviour to myLabel.
            behaviors = Interaction.GetBehaviors(myLabel);
            scaleFontBehavior = new ScaleFontInsideBorderBehavior();
            // Both limits are set before Add attaches the behaviour.
            scaleFontBehavior.MaxFontSize = 320;
            scaleFontBehavior.MinFontSize = 4;
            behaviors.Add(this.scaleFontBehavior);

            if (!this.isViewLoaded)
            {
                this.isViewLoaded = true;
                // The first draw happens here, so a BeginDateTime call made before Loaded still
                // shows the time at once rather than at the first tick.
                DisplayDateTimeOnLabel();
            }
        }

        /// <summary>
        /// The clock stops with its block, so blocks taken off the screen leave no timer running.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (timer != null)
            {
                // Dispose stops further Elapsed events, and the null lets later checks see that no
                // clock is running.
                timer.Dispose();
                timer = null;
            }
        }
    }
}
