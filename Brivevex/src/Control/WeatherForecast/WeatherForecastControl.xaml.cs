using System;
using System.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Brivevex.Helpers;
using Brivevex.Models;
using Brivevex.Models.RESTResponse;

namespace Brivevex.Control.WeatherForecast
{
    /// <summary>
    /// Interaction logic for WeatherForecastControl.xaml. The base of the weather layouts: it owns
    /// the texts and icons, fills them from the server, and leaves their placing to renderControl.
    /// </summary>
    public partial class WeatherForecastControl : UserControl
    {
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(WeatherForecastControl));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// Null until a layout's renderControl creates them.
        /// </summary>
        protected Grid currentWeatherGrid;
        protected Grid forecastWeatherGrid;

        // Made here with no parent, so renderControl can place them where the layout wants.
        protected Image imgCurrentWeather = new Image();
        protected Image imgWeather1 = new Image();
        protected Image imgWeather2 = new Image();
        protected Image imgWeather3 = new Image();
        protected Image imgWeather4 = new Image();
        protected Image imgWeather5 = new Image();

        /// <summary>
        /// Field initializers run before the base constructor body, so these exist when
        /// renderControl runs from it.
        /// </summary>
        protected TextBlock txtCityName = newTextBlock();
        protected TextBlock txtCurrentTemp = newTextBlock();
        protected TextBlock txtCurrentDesc = newTextBlock();
        protected TextBlock txtDay1 = newTextBlock();
        protected TextBlock txtDay2 = newTextBlock();
        protected TextBlock txtDay3 = newTextBlock();
        protected TextBlock txtDay4 = newTextBlock();
        protected TextBlock txtDay5 = newTextBlock();
        protected TextBlock txtMaxTemp1 = newTextBlock();
        protected TextBlock txtMaxTemp2 = newTextBlock();
        protected TextBlock txtMaxTemp3 = newTextBlock();
        protected TextBlock txtMaxTemp4 = newTextBlock();
        protected TextBlock txtMaxTemp5 = newTextBlock();
        protected TextBlock txtMinTemp1 = newTextBlock();
        protected TextBlock txtMinTemp2 = newTextBlock();
        protected TextBlock txtMinTemp3 = newTextBlock();
        protected TextBlock txtMinTemp4 = newTextBlock();
        protected TextBlock txtMinTemp5 = newTextBlock();

        /// <summary>
        /// Each access builds a new array. Index 0 is the first forecast day.
        /// </summary>
        private TextBlock[] txtDays => new[] { txtDay1, txtDay2, txtDay3, txtDay4, txtDay5 };
        private TextBlock[] txtMaxTemps => new[] { txtMaxTemp1, txtMaxTemp2, txtMaxTemp3, txtMaxTemp4, txtMaxTemp5 };
        private TextBlock[] txtMinTemps => new[] { txtMinTemp1, txtMinTemp2, txtMinTemp3, txtMinTemp4, txtMinTemp5 };
        private Image[] imgWeathers => new[] { imgWeather1, imgWeather2, imgWeather3, imgWeather4, imgWeather5 };

        public WeatherForecastControl()
        {
            // Must come before renderControl, which adds to myGrid from the XAML.
            InitializeComponent();

            PreviewMouseLeftButtonUp += (sender, args) => OnClick();

            // This is a virtual call from the constructor. Overrides run before their own class's
            // constructor body, so they must not depend on it.
            renderControl();
        }

        /// <summary>
        /// Centred and wrapping, as ScaleFontInsideBorderBehavior measures the text wrapped.
        /// </summary>
        private static TextBlock newTextBlock()
        {
            TextBlock textBlock = new TextBlock();
            textBlock.TextAlignment = TextAlignment.Center;
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.TextWrapping = TextWrapping.Wrap;
            return textBlock;
        }

        /// <summary>
        /// Lays the texts and icons out in myGrid; each layout overrides it.
        /// </summary>
        protected virtual void renderControl()
        {
        }

        /// <summary>
        /// Fetches the weather at the player's location and shows it as the server gives it. On
        /// an error the texts stay empty.
        /// </summary>
        protected async void getCurrent()
        {
            // async void, so callers cannot await it or catch an exception thrown after the await.
            WeatherForecastJSONResp weatherForecastJSONResp = await CoreModel.getWeatherForecast();
            if (weatherForecastJSONResp.error != null)
            {
                Console.WriteLine("WEATHER FORECAST ERROR: " + weatherForecastJSONResp.error.detail);
                return;
            }

            JsonValue data = weatherForecastJSONResp.jsonObject["data"];
            txtCityName.Text = (string)data["city"];
            txtCurrentTemp.Text = (string)data["current"]["temp"];
            txtCurrentDesc.Text = (string)data["current"]["description"];
            // Icon values must be absolute URLs.
            imgCurrentWeather.Source = new BitmapImage(new Uri((string)data["current"]["icon"], UriKind.Absolute));

            // The response must hold at least five forecast entries. With fewer it throws partway,
            // leaving the later days empty.
            for (int i = 0; i < 5; i++)
            {
                JsonValue day = data["forecast"][i];
                txtDays[i].Text = (string)day["day"];
                txtMaxTemps[i].Text = (string)day["max"];
                txtMinTemps[i].Text = (string)day["min"];
                imgWeathers[i].Source = new BitmapImage(new Uri((string)day["icon"], UriKind.Absolute));
            }
        }

        public void SetBackgroundColor(string color, string transparent)
        {
            if (transparent == "transparent")
            {
                this.Background = new SolidColorBrush(Colors.Transparent);
            }
            else
            {
                BrushConverter converter = new BrushConverter();
                this.Background = (Brush)converter.ConvertFrom("#" + color);
            }
        }

        /// <summary>
        /// Colours are hex without '#'. The texts take color from the control, except the highs
        /// and lows.
        /// </summary>
        public void SetFontColor(string color, string maxColor, string minColor)
        {
            BrushConverter converter = new BrushConverter();
            this.Foreground = (Brush)converter.ConvertFrom("#" + color);

            // One brush is shared by all five highs and one by all five lows.
            Brush maxBrush = (Brush)converter.ConvertFrom("#" + maxColor);
            Brush minBrush = (Brush)converter.ConvertFrom("#" + minColor);
            for (int i = 0; i < 5; i++)
            {
                txtMaxTemps[i].Foreground = maxBrush;
                txtMinTemps[i].Foreground = minBrush;
            }
        }

        public void SetFontFamily(string fontFamilyName)
        {
            SetFontFamily(fontFamilyName, null);
        }

        /// <summary>
        /// Set on the control, so every text inherits it. "default" keeps the inherited font.
        /// </summary>
        public void SetFontFamily(string fontFamilyName, JsonObject fontObject)
        {
            // A GUID name without a font object falls through to the bundled-font branch below.
            if (UtilityHelper.IsGuid(fontFamilyName) && fontObject != null)
            {
                // The font file must lie in LOCAL_DIRECTORY. The name after '#' is the family
                // inside it.
                this.FontFamily = new FontFamily(new Uri("file:///" + BrivevexConfig.LOCAL_DIRECTORY + "/"), "./#" + (string)fontObject["name"]);
            }
            else if (fontFamilyName != "default")
            {
                // Bundled fonts live under Fonts/<name>/, and their family name must equal the
                // folder name.
                this.FontFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Fonts/" + fontFamilyName + "/#" + fontFamilyName);
            }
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
    }
}
