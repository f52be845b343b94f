using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Brivevex.Control.WeatherForecast
{
    /// <summary>
    /// Current conditions only, for small blocks: the icon on the left, and the city,
    /// temperature and description stacked on the right.
    /// </summary>
    class WeatherForecastCurrentControl : WeatherForecastControl
    {
        protected override void renderControl()
        {
            currentWeatherGrid = new Grid();
            myGrid.Children.Add(currentWeatherGrid);

            currentWeatherGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            currentWeatherGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            currentWeatherGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            currentWeatherGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            currentWeatherGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            imgCurrentWeather.SetValue(Grid.RowProperty, 0);
            imgCurrentWeather.SetValue(Grid.ColumnProperty, 0);
            imgCurrentWeather.SetValue(Grid.RowSpanProperty, 3);

            // Each text sits in its own Border, the element ScaleFontInsideBorderBehavior fits
            // the font to.
            Border borderCityName = new Border();
            borderCityName.SetValue(Grid.RowProperty, 0);
            borderCityName.SetValue(Grid.ColumnProperty, 1);
            borderCityName.Child = txtCityName;

            Border borderCurrentTemp = new Border();
            borderCurrentTemp.SetValue(Grid.RowProperty, 1);
            borderCurrentTemp.SetValue(Grid.ColumnProperty, 1);
            borderCurrentTemp.Child = txtCurrentTemp;

            Border borderCurrentDesc = new Border();
            borderCurrentDesc.SetValue(Grid.RowProperty, 2);
            borderCurrentDesc.SetValue(Grid.ColumnProperty, 1);
            borderCurrentDesc.Child = txtCurrentDesc;

            currentWeatherGrid.Children.Add(imgCurrentWeather);
            currentWeatherGrid.Children.Add(borderCityName);
            currentWeatherGrid.Children.Add(borderCurrentTemp);
            currentWeatherGrid.Children.Add(borderCurrentDesc);

            // The font caps come from ActualWidth, which is 0 until the first layout pass.
            Loaded += WeatherForecastCurrentControl_Loaded;
        }

        private void WeatherForecastCurrentControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first Loaded adds the behaviors and fetches; a later one would stack them.
            Loaded -= WeatherForecastCurrentControl_Loaded;
            resizeTextSize(txtCityName, 4, (int)(ActualWidth / 10));
            resizeTextSize(txtCurrentTemp, 4, (int)(ActualWidth / 8));
            resizeTextSize(txtCurrentDesc, 4, (int)(ActualWidth / 12));
            getCurrent();
        }

        private void resizeTextSize(TextBlock txt, int minSize, int maxSize)
        {
            Interaction.GetBehaviors(txt).Add(new ScaleFontInsideBorderBehavior
            {
                MaxFontSize = maxSize,
                MinFontSize = minSize
            });
        }
    }
}
