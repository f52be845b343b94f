/*
 * Arranges a weather view in a tall, single-column layout and then sizes its text once the control
 * has loaded. renderControl splits myGrid into a top part and a bottom part with an empty spacer
 * row between them. It creates currentWeatherGrid and forecastWeatherGrid, places them in the two
 * parts, and fills each through its own render method. None of these methods create the text
 * blocks or images: they only position elements that already exist on the base class. On the first
 * Loaded event, resizeAllText attaches a font-scaling behavior to each text block, with maximum
 * sizes taken from ActualWidth, and then calls getCurrent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media.Effects;

namespace Brivevex.Control.WeatherForecast
{
    /// <summary>
    /// Builds no elements of its own: it adds the grids and borders that arrange the inherited text
    /// and image fields into one vertical column.
    /// </summary>
    class WeatherForecastTallControl : WeatherForecastControl
    {
        /// <summary>
        /// Runs the layout in a fixed order: the outer rows and column, then the two subgrids, then
        /// their contents. Sizing is left for the Loaded event.
        /// </summary>
        protected override void renderControl()
        {
            // The star heights 30, 2 and 70 divide the available height in those proportions. For
            // example, a 510-pixel-high grid gives rows of 150, 10 and 350 pixels.
            ColumnDefinition column1 = new ColumnDefinition();
            column1.Width = new GridLength(1, GridUnitType.Star);
            RowDefinition row1 = new RowDefinition();
            row1.Height = new GridLength(30, GridUnitType.Star);
            RowDefinition row2 = new RowDefinition();
            row2.Height = new GridLength(2, GridUnitType.Star);
            RowDefinition row3 = new RowDefinition();
            row3.Height = new GridLength(70, GridUnitType.Star);

            myGrid.ColumnDefinitions.Add(column1);
            myGrid.RowDefinitions.Add(row1);
            myGrid.RowDefinitions.Add(row2);
            myGrid.RowDefinitions.Add(row3);

            currentWeatherGrid = new Grid();
            // The subgrids go in rows 0 and 2, so nothing is placed in row 1, and its 2-star share
            // stays as empty space.
            currentWeatherGrid.SetValue(Grid.RowProperty, 0);
            currentWeatherGrid.SetValue(Grid.ColumnProperty, 0);
            forecastWeatherGrid = new Grid();
            forecastWeatherGrid.SetValue(Grid.RowProperty, 2);
            forecastWeatherGrid.SetValue(Grid.ColumnProperty, 0);

            myGrid.Children.Add(currentWeatherGrid);
            myGrid.Children.Add(forecastWeatherGrid);

            // Both render methods write into currentWeatherGrid and forecastWeatherGrid, so they
            // must run after those fields are assigned above.
            renderCurrentWeatherView();
            renderForecastWeatherView();

            // The handler is hooked up rather than called directly, so that text sizing waits
            // until the control has been through layout and ActualWidth holds a real value.
            this.Loaded += WeatherForecastTallControl_Loaded;
        }
        private void WeatherForecastTallControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first Loaded sizes the text and fetches; a later one would stack behaviors.
            this.Loaded -= WeatherForecastTallControl_Loaded;
            // Reads ActualWidth, which is only meaningful after layout; at render time it would
            // still be 0.
            resizeAllText();
        }

        /// <summary>
        /// Attaches one scaling behavior to each of the seventeen text blocks, with a minimum font
        /// size of 4. It calls getCurrent only after all of them are attached.
        /// </summary>
        private void resizeAllText()
        {
            // The current temperature and description get a larger cap than the forecast text. At
            // an ActualWidth of 320, they get 320 / 16 = 20.
            resizeTextSize(txtCurrentTemp, 4, (int)(ActualWidth / 16));
            resizeTextSize(txtCurrentDesc, 4, (int)(ActualWidth / 16));
            // The integer cast truncates: at an ActualWidth of 320, the value is 17.77, which
            // becomes 17. The forecast text uses this smaller, shared cap.
            int actualSize = (int)(ActualWidth / 18);
            resizeTextSize(txtDay1, 4, actualSize);
            resizeTextSize(txtDay2, 4, actualSize);
            resizeTextSize(txtDay3, 4, actualSize);
            resizeTextSize(txtDay4, 4, actualSize);
            resizeTextSize(txtDay5, 4, actualSize);
            resizeTextSize(txtMaxTemp1, 4, actualSize);
            resizeTextSize(txtMaxTemp2, 4, actualSize);
            resizeTextSize(txtMaxTemp3, 4, actualSize);
            resizeTextSize(txtMaxTemp4, 4, actualSize);
            resizeTextSize(txtMaxTemp5, 4, actualSize);
            resizeTextSize(txtMinTemp1, 4, actualSize);
            resizeTextSize(txtMinTemp2, 4, actualSize);
            resizeTextSize(txtMinTemp3, 4, actualSize);
            resizeTextSize(txtMinTemp4, 4, actualSize);
            resizeTextSize(txtMinTemp5, 4, actualSize);
            getCurrent();
        }

        /// <summary>
        /// Stacks the current-conditions image above the temperature and description within one
        /// column, with a 5-pixel margin all round.
        /// </summary>
        private void renderCurrentWeatherView()
        {
            currentWeatherGrid.Margin = new Thickness(5, 5, 5, 5);

            RowDefinition row1 = new RowDefinition();
            // With shares of 36, 18 and 18, the image row gets half of the subgrid's height, and
            // each text row gets a quarter.
            row1.Height = new GridLength(36, GridUnitType.Star);
            RowDefinition row2 = new RowDefinition();
            row2.Height = new GridLength(18, GridUnitType.Star);
            RowDefinition row3 = new RowDefinition();
            row3.Height = new GridLength(18, GridUnitType.Star);
            currentWeatherGrid.RowDefinitions.Add(row1);
            currentWeatherGrid.RowDefinitions.Add(row2);
            currentWeatherGrid.RowDefinitions.Add(row3);

            ColumnDefinition column1 = new ColumnDefinition();
            column1.Width = new GridLength(1, GridUnitType.Star);
            currentWeatherGrid.ColumnDefinitions.Add(column1);

            imgCurrentWeather.SetValue(Grid.RowProperty, 0);
            imgCurrentWeather.SetValue(Grid.ColumnProperty, 0);
            // Each text block is wrapped in its own Border, because the font-scaling behavior
            // attached later works on text inside a border. WPF throws if an element that already
            // has a parent is added a second time, so this placement can only happen once per
            // instance.
            Border borderTemp = new Border();
            borderTemp.SetValue(Grid.RowProperty, 1);
            borderTemp.SetValue(Grid.ColumnProperty, 0);
            borderTemp.Child = txtCurrentTemp;
            Border borderDesc = new Border();
            borderDesc.SetValue(Grid.RowProperty, 2);
            borderDesc.SetValue(Grid.ColumnProperty, 0);
            borderDesc.Child = txtCurrentDesc;
            currentWeatherGrid.Children.Add(imgCurrentWeather);
            currentWeatherGrid.Children.Add(borderTemp);
            currentWeatherGrid.Children.Add(borderDesc);
        }

        /// <summary>
        /// Lays out five forecast days as a table of ten equal rows and three columns, with two
        /// rows per day. Day N starts at row 2 × (N − 1), so day 3 occupies rows 4 and 5.
        /// </summary>
        private void renderForecastWeatherView()
        {
            RowDefinition row1 = new RowDefinition();
            // All ten rows share the same star value, so each one gets a tenth of the forecast
            // grid's height.
            row1.Height = new GridLength(10, GridUnitType.Star);
            RowDefinition row2 = new RowDefinition();
            row2.Height = new GridLength(10, GridUnitType.Star);
            RowDefinition row3 = new RowDefinition();
            row3.Height = new GridLength(10, GridUnitType.Star);
            RowDefinition row4 = new RowDefinition();
            row4.Height = new GridLength(10, GridUnitType.Star);
            RowDefinition row5 = new RowDefinition();
            row5.Height = new GridLength(10, GridUnitType.Star);
            RowDefinition row6 = new RowDefinition();
            row6.Height = new GridLength(10, GridUnitType.Star);
            RowDefinition row7 = new RowDefinition();
            row7.Height = new GridLength(10, GridUnitType.Star);
            RowDefinition row8 = new RowDefinition();
            row8.Height = new GridLength(10, GridUnitType.Star);
            RowDefinition row9 = new RowDefinition();
            row9.Height = new GridLength(10, GridUnitType.Star);
            RowDefinition row10 = new RowDefinition();
            row10.Height = new GridLength(10, GridUnitType.Star);
            forecastWeatherGrid.RowDefinitions.Add(row1);
            forecastWeatherGrid.RowDefinitions.Add(row2);
            forecastWeatherGrid.RowDefinitions.Add(row3);
            forecastWeatherGrid.RowDefinitions.Add(row4);
            forecastWeatherGrid.RowDefinitions.Add(row5);
            forecastWeatherGrid.RowDefinitions.Add(row6);
            forecastWeatherGrid.RowDefinitions.Add(row7);
            forecastWeatherGrid.RowDefinitions.Add(row8);
            forecastWeatherGrid.RowDefinitions.Add(row9);
            forecastWeatherGrid.RowDefinitions.Add(row10);

            ColumnDefinition column1 = new ColumnDefinition();
            // The three columns have equal star widths, so each one gets a third of the width,
            // whatever the number 30 is.
            column1.Width = new GridLength(30, GridUnitType.Star);
            ColumnDefinition column2 = new ColumnDefinition();
            column2.Width = new GridLength(30, GridUnitType.Star);
            ColumnDefinition column3 = new ColumnDefinition();
            column3.Width = new GridLength(30, GridUnitType.Star);
            forecastWeatherGrid.ColumnDefinitions.Add(column1);
            forecastWeatherGrid.ColumnDefinitions.Add(column2);
            forecastWeatherGrid.ColumnDefinitions.Add(column3);

            // Each day label sits in column 0 and spans both of its day's rows, so it is centred
            // across the maximum and minimum temperatures beside it.
            Border borderDay1 = new Border();
            borderDay1.SetValue(Grid.RowProperty, 0);
            borderDay1.SetValue(Grid.ColumnProperty, 0);
            borderDay1.SetValue(Grid.RowSpanProperty, 2);
            borderDay1.Child = txtDay1;
            Border borderDay2 = new Border();
            borderDay2.SetValue(Grid.RowProperty, 2);
            borderDay2.SetValue(Grid.ColumnProperty, 0);
            borderDay2.SetValue(Grid.RowSpanProperty, 2);
            borderDay2.Child = txtDay2;
            Border borderDay3 = new Border();
            borderDay3.SetValue(Grid.RowProperty, 4);
            borderDay3.SetValue(Grid.ColumnProperty, 0);
            borderDay3.SetValue(Grid.RowSpanProperty, 2);
            borderDay3.Child = txtDay3;
            Border borderDay4 = new Border();
            borderDay4.SetValue(Grid.RowProperty, 6);
            borderDay4.SetValue(Grid.ColumnProperty, 0);
            borderDay4.SetValue(Grid.RowSpanProperty, 2);
            borderDay4.Child = txtDay4;
            Border borderDay5 = new Border();
            borderDay5.SetValue(Grid.RowProperty, 8);
            borderDay5.SetValue(Grid.ColumnProperty, 0);
            borderDay5.SetValue(Grid.RowSpanProperty, 2);
            borderDay5.Child = txtDay5;

            // The images fill column 1 and also span two rows. The 15-pixel margin on every side
            // keeps each icon apart from its neighbours.
            imgWeather1.SetValue(Grid.RowProperty, 0);
            imgWeather1.SetValue(Grid.ColumnProperty, 1);
            imgWeather1.SetValue(Grid.RowSpanProperty, 2);
            imgWeather1.Margin = new Thickness(15, 15, 15, 15);
            imgWeather2.SetValue(Grid.RowProperty, 2);
            imgWeather2.SetValue(Grid.ColumnProperty, 1);
            imgWeather2.SetValue(Grid.RowSpanProperty, 2);
            imgWeather2.Margin = new Thickness(15, 15, 15, 15);
            imgWeather3.SetValue(Grid.RowProperty, 4);
            imgWeather3.SetValue(Grid.ColumnProperty, 1);
            imgWeather3.SetValue(Grid.RowSpanProperty, 2);
            imgWeather3.Margin = new Thickness(15, 15, 15, 15);
            imgWeather4.SetValue(Grid.RowProperty, 6);
            imgWeather4.SetValue(Grid.ColumnProperty, 1);
            imgWeather4.SetValue(Grid.RowSpanProperty, 2);
            imgWeather4.Margin = new Thickness(15, 15, 15, 15);
            imgWeather5.SetValue(Grid.RowProperty, 8);
            imgWeather5.SetValue(Grid.ColumnProperty, 1);
            imgWeather5.SetValue(Grid.RowSpanProperty, 2);
            imgWeather5.Margin = new Thickness(15, 15, 15, 15);

            // Each maximum temperature takes only the first, even-numbered row of its day pair in
            // column 2, with no row span.
            Border borderMaxTemp1 = new Border();
            borderMaxTemp1.SetValue(Grid.RowProperty, 0);
            borderMaxTemp1.SetValue(Grid.ColumnProperty, 2);
            borderMaxTemp1.Child = txtMaxTemp1;
            Border borderMaxTemp2 = new Border();
            borderMaxTemp2.SetValue(Grid.RowProperty, 2);
            borderMaxTemp2.SetValue(Grid.ColumnProperty, 2);
            borderMaxTemp2.Child = txtMaxTemp2;
            Border borderMaxTemp3 = new Border();
            borderMaxTemp3.SetValue(Grid.RowProperty, 4);
            borderMaxTemp3.SetValue(Grid.ColumnProperty, 2);
            borderMaxTemp3.Child = txtMaxTemp3;
            Border borderMaxTemp4 = new Border();
            borderMaxTemp4.SetValue(Grid.RowProperty, 6);
            borderMaxTemp4.SetValue(Grid.ColumnProperty, 2);
            borderMaxTemp4.Child = txtMaxTemp4;
            Border borderMaxTemp5 = new Border();
            borderMaxTemp5.SetValue(Grid.RowProperty, 8);
            borderMaxTemp5.SetValue(Grid.ColumnProperty, 2);
            borderMaxTemp5.Child = txtMaxTemp5;

            // Each minimum temperature takes the odd-numbered row just below its day's maximum.
            // Day 5's minimum therefore lands in row 9, the last row.
            Border borderMinTemp1 = new Border();
            borderMinTemp1.SetValue(Grid.RowProperty, 1);
            borderMinTemp1.SetValue(Grid.ColumnProperty, 2);
            borderMinTemp1.Child = txtMinTemp1;
            Border borderMinTemp2 = new Border();
            borderMinTemp2.SetValue(Grid.RowProperty, 3);
            borderMinTemp2.SetValue(Grid.ColumnProperty, 2);
            borderMinTemp2.Child = txtMinTemp2;
            Border borderMinTemp3 = new Border();
            borderMinTemp3.SetValue(Grid.RowProperty, 5);
            borderMinTemp3.SetValue(Grid.ColumnProperty, 2);
            borderMinTemp3.Child = txtMinTemp3;
            Border borderMinTemp4 = new Border();
            borderMinTemp4.SetValue(Grid.RowProperty, 7);
            borderMinTemp4.SetValue(Grid.ColumnProperty, 2);
            borderMinTemp4.Child = txtMinTemp4;
            Border borderMinTemp5 = new Border();
            borderMinTemp5.SetValue(Grid.RowProperty, 9);
            borderMinTemp5.SetValue(Grid.ColumnProperty, 2);
            borderMinTemp5.Child = txtMinTemp5;
            // The children are added day by day. Their position comes only from the attached Grid
            // properties set above, so this order affects drawing order but not placement.
            forecastWeatherGrid.Children.Add(borderDay1);
            forecastWeatherGrid.Children.Add(imgWeather1);
            forecastWeatherGrid.Children.Add(borderMaxTemp1);
            forecastWeatherGrid.Children.Add(borderMinTemp1);

            forecastWeatherGrid.Children.Add(borderDay2);
            forecastWeatherGrid.Children.Add(imgWeather2);
            forecastWeatherGrid.Children.Add(borderMaxTemp2);
            forecastWeatherGrid.Children.Add(borderMinTemp2);

            forecastWeatherGrid.Children.Add(borderDay3);
            forecastWeatherGrid.Children.Add(imgWeather3);
            forecastWeatherGrid.Children.Add(borderMaxTemp3);
            forecastWeatherGrid.Children.Add(borderMinTemp3);

            forecastWeatherGrid.Children.Add(borderDay4);
            forecastWeatherGrid.Children.Add(imgWeather4);
            forecastWeatherGrid.Children.Add(borderMaxTemp4);
            forecastWeatherGrid.Children.Add(borderMinTemp4);

            forecastWeatherGrid.Children.Add(borderDay5);
            forecastWeatherGrid.Children.Add(imgWeather5);
            forecastWeatherGrid.Children.Add(borderMaxTemp5);
            forecastWeatherGrid.Children.Add(borderMinTemp5);
        }

        /// <summary>
        /// Creates a new ScaleFontInsideBorderBehavior for every call, sets its bounds, and
        /// attaches it. Calling this twice on the same text block leaves two behaviors attached.
        /// </summary>
        private void resizeTextSize(TextBlock txt, int minSize, int maxSize)
        {
            // Interaction.GetBehaviors returns the behavior collection attached to the text block.
            BehaviorCollection behaviorCollection = Interaction.GetBehaviors(txt);
            ScaleFontInsideBorderBehavior scaleFontBehavior = new ScaleFontInsideBorderBehavior();
            scaleFontBehavior.MaxFontSize = maxSize;
            scaleFontBehavior.MinFontSize = minSize;
            // Adding the behavior to the collection is what attaches it to the text block. The
            // size bounds are therefore set beforehand, so they are already in place when it
            // attaches.
            behaviorCollection.Add(scaleFontBehavior);
        }
    }
}
