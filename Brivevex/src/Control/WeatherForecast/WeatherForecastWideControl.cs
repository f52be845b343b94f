/*
 * Lays out a weather widget as two equal halves: the current conditions on the left and a five-day
 * forecast on the right. renderControl builds the outer grid, fills both halves with the inherited
 * text blocks and images, and then waits for Loaded. On Loaded, each text block gets a
 * font-scaling behavior sized from the control's width, and then getCurrent is called. Building
 * and sizing are split this way because sizing reads ActualWidth, which has no real value until
 * layout has run.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Brivevex.Control.WeatherForecast
{
    class WeatherForecastWideControl : WeatherForecastControl
    {
        /// <summary>
        /// Builds the whole visual tree once, then defers font sizing to the Loaded handler.
        /// </summary>
        protected override void renderControl()
        {
            //set up grid for weather widget
            ColumnDefinition gridColCurrent = new ColumnDefinition();
            // Two 1* columns split myGrid's width in half, and the single 1* row gives both halves
            // the full height.
            gridColCurrent.Width = new GridLength(1, GridUnitType.Star);
            ColumnDefinition gridColForecast = new ColumnDefinition();
            gridColForecast.Width = new GridLength(1, GridUnitType.Star);

            RowDefinition gridRow = new RowDefinition();
            gridRow.Height = new GridLength(1, GridUnitType.Star);

            myGrid.ColumnDefinitions.Add(gridColCurrent);
            myGrid.ColumnDefinitions.Add(gridColForecast);
            myGrid.RowDefinitions.Add(gridRow);

            // Setting row and column on the child grids places current weather in the left column
            // and the forecast in the right column.
            currentWeatherGrid = new Grid();
            currentWeatherGrid.SetValue(Grid.RowProperty, 0);
            currentWeatherGrid.SetValue(Grid.ColumnProperty, 0);

            forecastWeatherGrid = new Grid();
            forecastWeatherGrid.SetValue(Grid.RowProperty, 0);
            forecastWeatherGrid.SetValue(Grid.ColumnProperty, 1);

            myGrid.Children.Add(currentWeatherGrid);
            myGrid.Children.Add(forecastWeatherGrid);

            // Both views must run after currentWeatherGrid and forecastWeatherGrid exist, because
            // they add row, column and child definitions to those grids.
            renderCurrentWeatherView();
            renderForecastWeatherView();

            // ActualWidth is still zero at this point, so resizeAllText cannot run here and is
            // deferred to Loaded.
            this.Loaded += WeatherForecastWideControl_Loaded;
        }

        /// <summary>
        /// Detaches itself before resizing, so the behaviors are added once per control even if
        /// Loaded is raised again.
        /// </summary>
        private void WeatherForecastWideControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is re-attached to the visual tree; only the
            // first attaches the behaviors and fetches the weather.
            this.Loaded -= WeatherForecastWideControl_Loaded;
            resizeAllText();
        }

        /// <summary>
        /// Resizes all internal text boxes within this control
        /// </summary>
        private void resizeAllText()
        {
            // Maximum font sizes scale with the control's width and the minimum is always 4. For
            // example, at a width of 960 the city name is capped at 27 (960/35 = 27.4, truncated),
            // current temperature and description at 24, and each forecast label at 20.
            resizeTextSize(txtCityName, 4, (int)(this.ActualWidth / 35));
            resizeTextSize(txtCurrentTemp, 4, (int)(this.ActualWidth / 40));
            resizeTextSize(txtCurrentDesc, 4, (int)(this.ActualWidth / 40));

            // All fifteen forecast labels share one maximum, so the five day columns stay
            // consistent.
            int forecastFontSize = (int)(this.ActualWidth / 48);
            resizeTextSize(txtDay1, 4, forecastFontSize);
            resizeTextSize(txtDay2, 4, forecastFontSize);
            resizeTextSize(txtDay3, 4, forecastFontSize);
            resizeTextSize(txtDay4, 4, forecastFontSize);
            resizeTextSize(txtDay5, 4, forecastFontSize);
            resizeTextSize(txtMaxTemp1, 4, forecastFontSize);
            resizeTextSize(txtMaxTemp2, 4, forecastFontSize);
            resizeTextSize(txtMaxTemp3, 4, forecastFontSize);
            resizeTextSize(txtMaxTemp4, 4, forecastFontSize);
            resizeTextSize(txtMaxTemp5, 4, forecastFontSize);
            resizeTextSize(txtMinTemp1, 4, forecastFontSize);
            resizeTextSize(txtMinTemp2, 4, forecastFontSize);
            resizeTextSize(txtMinTemp3, 4, forecastFontSize);
            resizeTextSize(txtMinTemp4, 4, forecastFontSize);
            resizeTextSize(txtMinTemp5, 4, forecastFontSize);

            // getCurrent runs only after every text block has its scaling behavior.
            getCurrent();
        }

        /// <summary>
        /// Splits the left half into three equal columns (30* each) and two equal rows. The city
        /// name and the weather icon each take a full column height, and the third column stacks
        /// temperature over description.
        /// </summary>
        private void renderCurrentWeatherView()
        {
            RowDefinition row1 = new RowDefinition();
            row1.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition row2 = new RowDefinition();
            row2.Height = new GridLength(1, GridUnitType.Star);

            currentWeatherGrid.RowDefinitions.Add(row1);
            currentWeatherGrid.RowDefinitions.Add(row2);

            ColumnDefinition gridCol1 = new ColumnDefinition();
            gridCol1.Width = new GridLength(30, GridUnitType.Star);
            ColumnDefinition gridCol2 = new ColumnDefinition();
            gridCol2.Width = new GridLength(30, GridUnitType.Star);
            ColumnDefinition gridCol3 = new ColumnDefinition();
            gridCol3.Width = new GridLength(30, GridUnitType.Star);

            currentWeatherGrid.ColumnDefinitions.Add(gridCol1);
            currentWeatherGrid.ColumnDefinitions.Add(gridCol2);
            currentWeatherGrid.ColumnDefinitions.Add(gridCol3);

            //Element 1
            Border borderCityName = new Border();
            borderCityName.SetValue(Grid.RowProperty, 0);
            borderCityName.SetValue(Grid.ColumnProperty, 0);
            // RowSpan 2 makes the city name fill both rows of the first column.
            borderCityName.SetValue(Grid.RowSpanProperty, 2);
            borderCityName.Child = txtCityName;

            //Element 2
            imgCurrentWeather.SetValue(Grid.RowProperty, 0);
            imgCurrentWeather.SetValue(Grid.ColumnProperty, 1);
            imgCurrentWeather.SetValue(Grid.RowSpanProperty, 2);
           

            //Element 3
            Border borderCurrentTemp = new Border();
            borderCurrentTemp.SetValue(Grid.RowProperty, 0);
            borderCurrentTemp.SetValue(Grid.ColumnProperty, 2);
            // Temperature goes in the top cell of the third column and the description in the
            // bottom cell.
            borderCurrentTemp.Child = txtCurrentTemp;

            //Element 4
            Border borderCurrentDesc = new Border();
            borderCurrentDesc.SetValue(Grid.RowProperty, 1);
            borderCurrentDesc.SetValue(Grid.ColumnProperty, 2);
            borderCurrentDesc.Child = txtCurrentDesc;

            //Add Children
            currentWeatherGrid.Children.Add(borderCityName);
            currentWeatherGrid.Children.Add(imgCurrentWeather);
            currentWeatherGrid.Children.Add(borderCurrentTemp);
            currentWeatherGrid.Children.Add(borderCurrentDesc);
        }

        /// <summary>
        /// Builds the right half as five equal columns, one per forecast day. Each column holds the
        /// day label, icon, maximum and minimum temperature.
        /// </summary>
        private void renderForecastWeatherView()
        {
            //Set up Rows
            RowDefinition row1 = new RowDefinition();
            // Star weights 12, 2, 20, 2, 10 and 10 share the height out of 56. At 280 pixels the
            // rows are 60, 10, 100, 10, 50 and 50. Rows 1 and 3 get no children, so they act as
            // gaps around the icon row.
            row1.Height = new GridLength(12, GridUnitType.Star);
            RowDefinition row2 = new RowDefinition();
            row2.Height = new GridLength(2, GridUnitType.Star);
            RowDefinition row3 = new RowDefinition();
            row3.Height = new GridLength(20, GridUnitType.Star);
            RowDefinition row4 = new RowDefinition();
            row4.Height = new GridLength(2, GridUnitType.Star);
            RowDefinition row5 = new RowDefinition();
            row5.Height = new GridLength(10, GridUnitType.Star);
            RowDefinition row6 = new RowDefinition();
            row6.Height = new GridLength(10, GridUnitType.Star);

            forecastWeatherGrid.RowDefinitions.Add(row1);
            forecastWeatherGrid.RowDefinitions.Add(row2);
            forecastWeatherGrid.RowDefinitions.Add(row3);
            forecastWeatherGrid.RowDefinitions.Add(row4);
            forecastWeatherGrid.RowDefinitions.Add(row5);
            forecastWeatherGrid.RowDefinitions.Add(row6);

            //Set up columns
            ColumnDefinition gridCol1 = new ColumnDefinition();
            // Five equal 20* columns give each day one fifth of the forecast width; a sixth day
            // would need another column.
            gridCol1.Width = new GridLength(20, GridUnitType.Star);
            ColumnDefinition gridCol2 = new ColumnDefinition();
            gridCol2.Width = new GridLength(20, GridUnitType.Star);
            ColumnDefinition gridCol3 = new ColumnDefinition();
            gridCol3.Width = new GridLength(20, GridUnitType.Star);
            ColumnDefinition gridCol4 = new ColumnDefinition();
            gridCol4.Width = new GridLength(20, GridUnitType.Star);
            ColumnDefinition gridCol5 = new ColumnDefinition();
            gridCol5.Width = new GridLength(20, GridUnitType.Star);

            forecastWeatherGrid.ColumnDefinitions.Add(gridCol1);
            forecastWeatherGrid.ColumnDefinitions.Add(gridCol2);
            forecastWeatherGrid.ColumnDefinitions.Add(gridCol3);
            forecastWeatherGrid.ColumnDefinitions.Add(gridCol4);
            forecastWeatherGrid.ColumnDefinitions.Add(gridCol5);

            /*Day Header*/
            Border borderDate1 = new Border();
            // Day labels go in row 0 and column i-1 for day i, the same column as that day's icon
            // and temperatures.
            borderDate1.SetValue(Grid.RowProperty, 0);
            borderDate1.SetValue(Grid.ColumnProperty, 0);
            borderDate1.Child = txtDay1;

            Border borderDate2 = new Border();
            borderDate2.SetValue(Grid.RowProperty, 0);
            borderDate2.SetValue(Grid.ColumnProperty, 1);
            borderDate2.Child = txtDay2;

            Border borderDate3 = new Border();
            borderDate3.SetValue(Grid.RowProperty, 0);
            borderDate3.SetValue(Grid.ColumnProperty, 2);
            borderDate3.Child = txtDay3;

            Border borderDate4 = new Border();
            borderDate4.SetValue(Grid.RowProperty, 0);
            borderDate4.SetValue(Grid.ColumnProperty, 3);
            borderDate4.Child = txtDay4;

            Border borderDate5 = new Border();
            borderDate5.SetValue(Grid.RowProperty, 0);
            borderDate5.SetValue(Grid.ColumnProperty, 4);
            borderDate5.Child = txtDay5;

            /* Image */
            imgWeather1.SetValue(Grid.RowProperty, 2);
            imgWeather1.SetValue(Grid.ColumnProperty, 0);

            imgWeather2.SetValue(Grid.RowProperty, 2);
            imgWeather2.SetValue(Grid.ColumnProperty, 1);

            imgWeather3.SetValue(Grid.RowProperty, 2);
            imgWeather3.SetValue(Grid.ColumnProperty, 2);

            imgWeather4.SetValue(Grid.RowProperty, 2);
            imgWeather4.SetValue(Grid.ColumnProperty, 3);

            imgWeather5.SetValue(Grid.RowProperty, 2);
            imgWeather5.SetValue(Grid.ColumnProperty, 4);


            /* Max temp */
            Border borderMaxTemp1 = new Border();
            // Maximum temperatures go in row 4, directly below the lower spacer.
            borderMaxTemp1.SetValue(Grid.RowProperty, 4);
            borderMaxTemp1.SetValue(Grid.ColumnProperty, 0);
            borderMaxTemp1.Child = txtMaxTemp1;

            Border borderMaxTemp2 = new Border();
            borderMaxTemp2.SetValue(Grid.RowProperty, 4);
            borderMaxTemp2.SetValue(Grid.ColumnProperty, 1);
            borderMaxTemp2.Child = txtMaxTemp2;

            Border borderMaxTemp3 = new Border();
            borderMaxTemp3.SetValue(Grid.RowProperty, 4);
            borderMaxTemp3.SetValue(Grid.ColumnProperty, 2);
            borderMaxTemp3.Child = txtMaxTemp3;

            Border borderMaxTemp4 = new Border();
            borderMaxTemp4.SetValue(Grid.RowProperty, 4);
            borderMaxTemp4.SetValue(Grid.ColumnProperty, 3);
            borderMaxTemp4.Child = txtMaxTemp4;

            Border borderMaxTemp5 = new Border();
            borderMaxTemp5.SetValue(Grid.RowProperty, 4);
            borderMaxTemp5.SetValue(Grid.ColumnProperty, 4);
            borderMaxTemp5.Child = txtMaxTemp5;


            /* Min temp */
            Border borderMinTemp1 = new Border();
            // Minimum temperatures go in the last row, under the matching maximum.
            borderMinTemp1.SetValue(Grid.RowProperty, 5);
            borderMinTemp1.SetValue(Grid.ColumnProperty, 0);
            borderMinTemp1.Child = txtMinTemp1;

            Border borderMinTemp2 = new Border();
            borderMinTemp2.SetValue(Grid.RowProperty, 5);
            borderMinTemp2.SetValue(Grid.ColumnProperty, 1);
            borderMinTemp2.Child = txtMinTemp2;

            Border borderMinTemp3 = new Border();
            borderMinTemp3.SetValue(Grid.RowProperty, 5);
            borderMinTemp3.SetValue(Grid.ColumnProperty, 2);
            borderMinTemp3.Child = txtMinTemp3;

            Border borderMinTemp4 = new Border();
            borderMinTemp4.SetValue(Grid.RowProperty, 5);
            borderMinTemp4.SetValue(Grid.ColumnProperty, 3);
            borderMinTemp4.Child = txtMinTemp4;

            Border borderMinTemp5 = new Border();
            borderMinTemp5.SetValue(Grid.RowProperty, 5);
            borderMinTemp5.SetValue(Grid.ColumnProperty, 4);
            borderMinTemp5.Child = txtMinTemp5;


            //Add Children
            forecastWeatherGrid.Children.Add(borderDate1);
            forecastWeatherGrid.Children.Add(imgWeather1);
            forecastWeatherGrid.Children.Add(borderMaxTemp1);
            forecastWeatherGrid.Children.Add(borderMinTemp1);

            forecastWeatherGrid.Children.Add(borderDate2);
            forecastWeatherGrid.Children.Add(imgWeather2);
            forecastWeatherGrid.Children.Add(borderMaxTemp2);
            forecastWeatherGrid.Children.Add(borderMinTemp2);

            forecastWeatherGrid.Children.Add(borderDate3);
            forecastWeatherGrid.Children.Add(imgWeather3);
            forecastWeatherGrid.Children.Add(borderMaxTemp3);
            forecastWeatherGrid.Children.Add(borderMinTemp3);

            forecastWeatherGrid.Children.Add(borderDate4);
            forecastWeatherGrid.Children.Add(imgWeather4);
            forecastWeatherGrid.Children.Add(borderMaxTemp4);
            forecastWeatherGrid.Children.Add(borderMinTemp4);

            forecastWeatherGrid.Children.Add(borderDate5);
            forecastWeatherGrid.Children.Add(imgWeather5);
            forecastWeatherGrid.Children.Add(borderMaxTemp5);
            forecastWeatherGrid.Children.Add(borderMinTemp5);
        }

        /// <summary>
        /// Adds a new ScaleFontInsideBorderBehavior to the text block's behavior collection, so
        /// each call adds one more behavior. Every text block passed in from resizeAllText has a
        /// Border as its parent in this layout.
        /// </summary>
        private void resizeTextSize(TextBlock txt, int minSize, int maxSize)
        {
            //Add prefixed our desired behavior that automatically resize text
            Interaction.GetBehaviors(txt).Add(new ScaleFontInsideBorderBehavior
            {
                MaxFontSize = maxSize,
                MinFontSize = minSize
            });
        }
    }
}
