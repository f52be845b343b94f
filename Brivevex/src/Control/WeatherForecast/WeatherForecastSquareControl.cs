/*
 * Lays out a square weather widget entirely in code. renderControl splits the inherited grid into
 * a current-weather band on top and a five-column forecast band below, then places the inherited
 * text blocks and images into those cells. It also subscribes to Loaded. The Loaded handler
 * unsubscribes, attaches a font-scaling behavior to each text block with a maximum size taken from
 * the control's actual width, and then calls getCurrent. The text blocks and images are shared
 * fields of the base class, and each can sit in the visual tree under only one parent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;

namespace Brivevex.Control.WeatherForecast
{
    /// <summary>
    /// Overrides only renderControl. Every other member here is a private step that renderControl
    /// reaches, either directly or through the Loaded handler.
    /// </summary>
    class WeatherForecastSquareControl : WeatherForecastControl
    {
        /// <summary>
        /// Must run once per instance. A second call would add more rows and columns to myGrid and
        /// would try to give the same text blocks and images a second parent, which WPF rejects
        /// with an InvalidOperationException.
        /// </summary>
        protected override void renderControl()
        {
            ColumnDefinition colDef1 = new ColumnDefinition();
            colDef1.Width = new GridLength(1, GridUnitType.Star);

            RowDefinition rowDef1 = new RowDefinition();
            RowDefinition rowDef2 = new RowDefinition();

            // Star sizes 45 and 55 split the height in that ratio. A 400 px tall grid gives 180 px
            // to the current-weather row and 220 px to the forecast row.
            rowDef1.Height = new GridLength(45, GridUnitType.Star);
            rowDef2.Height = new GridLength(55, GridUnitType.Star);

            this.myGrid.ColumnDefinitions.Add(colDef1);
            this.myGrid.RowDefinitions.Add(rowDef1);
            this.myGrid.RowDefinitions.Add(rowDef2);

            // Both bands are stored in fields because the two render methods below fill them. They
            // must therefore be created and placed before those methods run.
            currentWeatherGrid = new Grid();
            currentWeatherGrid.SetValue(Grid.RowProperty, 0);
            currentWeatherGrid.SetValue(Grid.ColumnProperty, 0);
            forecastWeatherGrid = new Grid();
            forecastWeatherGrid.SetValue(Grid.RowProperty, 1);
            forecastWeatherGrid.SetValue(Grid.ColumnProperty, 0);
            this.myGrid.Children.Add(currentWeatherGrid);
            this.myGrid.Children.Add(forecastWeatherGrid);

            renderCurrentWeatherView();
            renderForecastWeatherView();
            // Loaded can be raised again each time the control re-enters the visual tree, so the
            // handler removes itself and resizeAllText adds the behaviors only once.
            Loaded += WeatherForecastSquareControl_Loaded;
        }

        /// <summary>
        /// Runs after the first layout pass, so ActualWidth is a real size here. During
        /// renderControl it is still 0, which would make every maximum font size 0.
        /// </summary>
        private void WeatherForecastSquareControl_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= WeatherForecastSquareControl_Loaded;
            resizeAllText();
        }

        /// <summary>
        /// The maximum sizes are fixed from the width at the moment of loading and are not
        /// recomputed if the control is resized later. The int casts truncate. At ActualWidth 460
        /// the city name gets 460/16 = 28.75 → 28, the current temperature and description get
        /// 460/23 = 20, and the forecast labels get 460/28 = 16.43 → 16.
        /// </summary>
        private void resizeAllText()
        {
            resizeTextSize(this.txtCityName, 4, (int)(this.ActualWidth / 16));
            resizeTextSize(this.txtCurrentTemp, 4, (int)(this.ActualWidth / 23));
            resizeTextSize(this.txtCurrentDesc, 4, (int)(this.ActualWidth / 23));
            // One shared size keeps all fifteen forecast labels (day, max, min) at the same cap.
            // Below a width of 112 this value drops under the minimum of 4 passed alongside it.
            int smallSizeText = (int)(this.ActualWidth / 28);

            resizeTextSize(this.txtDay1, 4, smallSizeText);
            resizeTextSize(this.txtDay2, 4, smallSizeText);
            resizeTextSize(this.txtDay3, 4, smallSizeText);
            resizeTextSize(this.txtDay4, 4, smallSizeText);
            resizeTextSize(this.txtDay5, 4, smallSizeText);

            resizeTextSize(this.txtMaxTemp1, 4, smallSizeText);
            resizeTextSize(this.txtMaxTemp2, 4, smallSizeText);
            resizeTextSize(this.txtMaxTemp3, 4, smallSizeText);
            resizeTextSize(this.txtMaxTemp4, 4, smallSizeText);
            resizeTextSize(this.txtMaxTemp5, 4, smallSizeText);

            resizeTextSize(this.txtMinTemp1, 4, smallSizeText);
            resizeTextSize(this.txtMinTemp2, 4, smallSizeText);
            resizeTextSize(this.txtMinTemp3, 4, smallSizeText);
            resizeTextSize(this.txtMinTemp4, 4, smallSizeText);
            resizeTextSize(this.txtMinTemp5, 4, smallSizeText);

            // Called only after every text block has its behavior attached. Because the handler
            // removes itself, this runs once per control.
            getCurrent();
        }

        private void renderForecastWeatherView()
        {
            // The six rows have weights 12:2:20:2:10:10, which total 56. Rows 1 and 3 receive no
            // children, so they act as spacers. In a 280 px tall band the day row gets 60 px, each
            // spacer 10 px, the icon row 100 px, and the max and min rows 50 px each.
            RowDefinition rowDef1 = new RowDefinition();
            rowDef1.Height = new GridLength(12, GridUnitType.Star);
            RowDefinition rowDef2 = new RowDefinition();
            rowDef2.Height = new GridLength(2, GridUnitType.Star);
            RowDefinition rowDef3 = new RowDefinition();
            rowDef3.Height = new GridLength(20, GridUnitType.Star);
            RowDefinition rowDef4 = new RowDefinition();
            rowDef4.Height = new GridLength(2, GridUnitType.Star);
            RowDefinition rowDef5 = new RowDefinition();
            rowDef5.Height = new GridLength(10, GridUnitType.Star);
            RowDefinition rowDef6 = new RowDefinition();
            rowDef6.Height = new GridLength(10, GridUnitType.Star);

            forecastWeatherGrid.RowDefinitions.Add(rowDef1);
            forecastWeatherGrid.RowDefinitions.Add(rowDef2);
            forecastWeatherGrid.RowDefinitions.Add(rowDef3);
            forecastWeatherGrid.RowDefinitions.Add(rowDef4);
            forecastWeatherGrid.RowDefinitions.Add(rowDef5);
            forecastWeatherGrid.RowDefinitions.Add(rowDef6);

            // Five equal star columns give one column per forecast entry. Index n in txtDayN,
            // imgWeatherN, txtMaxTempN and txtMinTempN maps to column n-1.
            ColumnDefinition colDef1 = new ColumnDefinition();
            colDef1.Width = new GridLength(20, GridUnitType.Star);
            ColumnDefinition colDef2 = new ColumnDefinition();
            colDef2.Width = new GridLength(20, GridUnitType.Star);
            ColumnDefinition colDef3 = new ColumnDefinition();
            colDef3.Width = new GridLength(20, GridUnitType.Star);
            ColumnDefinition colDef4 = new ColumnDefinition();
            colDef4.Width = new GridLength(20, GridUnitType.Star);
            ColumnDefinition colDef5 = new ColumnDefinition();
            colDef5.Width = new GridLength(20, GridUnitType.Star);

            forecastWeatherGrid.ColumnDefinitions.Add(colDef1);
            forecastWeatherGrid.ColumnDefinitions.Add(colDef2);
            forecastWeatherGrid.ColumnDefinitions.Add(colDef3);
            forecastWeatherGrid.ColumnDefinitions.Add(colDef4);
            forecastWeatherGrid.ColumnDefinitions.Add(colDef5);

            // day of week label
            Border border1 = new Border();
            // The text blocks are wrapped in Borders that carry the grid position. The images are
            // positioned directly instead.
            border1.SetValue(Grid.RowProperty, 0);
            border1.SetValue(Grid.ColumnProperty, 0);
            border1.Child = txtDay1;
            Border border2 = new Border();
            border2.SetValue(Grid.RowProperty, 0);
            border2.SetValue(Grid.ColumnProperty, 1);
            border2.Child = txtDay2;
            Border border3 = new Border();
            border3.SetValue(Grid.RowProperty, 0);
            border3.SetValue(Grid.ColumnProperty, 2);
            border3.Child = txtDay3;
            Border border4 = new Border();
            border4.SetValue(Grid.RowProperty, 0);
            border4.SetValue(Grid.ColumnProperty, 3);
            border4.Child = txtDay4;
            Border border5 = new Border();
            border5.SetValue(Grid.RowProperty, 0);
            border5.SetValue(Grid.ColumnProperty, 4);
            border5.Child = txtDay5;

            // weather icon
            imgWeather1.SetValue(Grid.RowProperty, 2);
            // The icons go in row 2, the tallest row, skipping spacer row 1 above it.
            imgWeather1.SetValue(Grid.ColumnProperty, 0);
            imgWeather2.SetValue(Grid.RowProperty, 2);
            imgWeather2.SetValue(Grid.ColumnProperty, 1);
            imgWeather3.SetValue(Grid.RowProperty, 2);
            imgWeather3.SetValue(Grid.ColumnProperty, 2);
            imgWeather4.SetValue(Grid.RowProperty, 2);
            imgWeather4.SetValue(Grid.ColumnProperty, 3);
            imgWeather5.SetValue(Grid.RowProperty, 2);
            imgWeather5.SetValue(Grid.ColumnProperty, 4);

            // max temp
            Border border11 = new Border();
            // The maximum temperatures sit in row 4, below spacer row 3.
            border11.SetValue(Grid.RowProperty, 4);
            border11.SetValue(Grid.ColumnProperty, 0);
            border11.Child = txtMaxTemp1;
            Border border21 = new Border();
            border21.SetValue(Grid.RowProperty, 4);
            border21.SetValue(Grid.ColumnProperty, 1);
            border21.Child = txtMaxTemp2;
            Border border31 = new Border();
            border31.SetValue(Grid.RowProperty, 4);
            border31.SetValue(Grid.ColumnProperty, 2);
            border31.Child = txtMaxTemp3;
            Border border41 = new Border();
            border41.SetValue(Grid.RowProperty, 4);
            border41.SetValue(Grid.ColumnProperty, 3);
            border41.Child = txtMaxTemp4;
            Border border51 = new Border();
            border51.SetValue(Grid.RowProperty, 4);
            border51.SetValue(Grid.ColumnProperty, 4);
            border51.Child = txtMaxTemp5;

            // min temp
            Border border12 = new Border();
            // The minimum temperatures take the last row, directly under the maximums, with no
            // spacer between them.
            border12.SetValue(Grid.RowProperty, 5);
            border12.SetValue(Grid.ColumnProperty, 0);
            border12.Child = txtMinTemp1;
            Border border22 = new Border();
            border22.SetValue(Grid.RowProperty, 5);
            border22.SetValue(Grid.ColumnProperty, 1);
            border22.Child = txtMinTemp2;
            Border border32 = new Border();
            border32.SetValue(Grid.RowProperty, 5);
            border32.SetValue(Grid.ColumnProperty, 2);
            border32.Child = txtMinTemp3;
            Border border42 = new Border();
            border42.SetValue(Grid.RowProperty, 5);
            border42.SetValue(Grid.ColumnProperty, 3);
            border42.Child = txtMinTemp4;
            Border border52 = new Border();
            border52.SetValue(Grid.RowProperty, 5);
            border52.SetValue(Grid.ColumnProperty, 4);
            border52.Child = txtMinTemp5;

            // Children are added column by column. Add order only sets z-order, and no two
            // children share a cell, so reordering these calls changes nothing visible.
            forecastWeatherGrid.Children.Add(border1);
            forecastWeatherGrid.Children.Add(imgWeather1);
            forecastWeatherGrid.Children.Add(border11);
            forecastWeatherGrid.Children.Add(border12);

            forecastWeatherGrid.Children.Add(border2);
            forecastWeatherGrid.Children.Add(imgWeather2);
            forecastWeatherGrid.Children.Add(border21);
            forecastWeatherGrid.Children.Add(border22);

            forecastWeatherGrid.Children.Add(border3);
            forecastWeatherGrid.Children.Add(imgWeather3);
            forecastWeatherGrid.Children.Add(border31);
            forecastWeatherGrid.Children.Add(border32);

            forecastWeatherGrid.Children.Add(border4);
            forecastWeatherGrid.Children.Add(imgWeather4);
            forecastWeatherGrid.Children.Add(border41);
            forecastWeatherGrid.Children.Add(border42);

            forecastWeatherGrid.Children.Add(border5);
            forecastWeatherGrid.Children.Add(imgWeather5);
            forecastWeatherGrid.Children.Add(border51);
            forecastWeatherGrid.Children.Add(border52);

        }

        /// <summary>
        /// Builds a 2×3 grid. The three 30-star columns are equal, so each gets a third of the
        /// width regardless of the number 30.
        /// </summary>
        private void renderCurrentWeatherView()
        {
            RowDefinition rowDef1 = new RowDefinition();
            rowDef1.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition rowDef2 = new RowDefinition();
            rowDef2.Height = new GridLength(1, GridUnitType.Star);

            this.currentWeatherGrid.RowDefinitions.Add(rowDef1);
            this.currentWeatherGrid.RowDefinitions.Add(rowDef2);

            ColumnDefinition colDef1 = new ColumnDefinition();
            colDef1.Width = new GridLength(30, GridUnitType.Star);
            ColumnDefinition colDef2 = new ColumnDefinition();
            colDef2.Width = new GridLength(30, GridUnitType.Star);
            ColumnDefinition colDef3 = new ColumnDefinition();
            colDef3.Width = new GridLength(30, GridUnitType.Star);

            this.currentWeatherGrid.ColumnDefinitions.Add(colDef1);
            this.currentWeatherGrid.ColumnDefinitions.Add(colDef2);
            this.currentWeatherGrid.ColumnDefinitions.Add(colDef3);

            Border border1 = new Border();
            border1.SetValue(Grid.RowProperty, 0);
            border1.SetValue(Grid.ColumnProperty, 0);
            // Spanning both rows vertically centers the city name's cell across the whole band
            // instead of its top half.
            border1.SetValue(Grid.RowSpanProperty, 2);

            border1.Child = txtCityName;

            this.imgCurrentWeather.SetValue(Grid.RowProperty, 0);
            this.imgCurrentWeather.SetValue(Grid.ColumnProperty, 1);
            // The current-weather image also spans both rows. That leaves only column 2 split into
            // a top half and a bottom half.
            this.imgCurrentWeather.SetValue(Grid.RowSpanProperty, 2);

            Border border2 = new Border();
            border2.SetValue(Grid.RowProperty, 0);
            border2.SetValue(Grid.ColumnProperty, 2);
            // The current temperature takes the top half of column 2 and the description takes the
            // bottom half. Both are capped at the same font size in resizeAllText.
            border2.Child = txtCurrentTemp;

            Border border3 = new Border();
            border3.SetValue(Grid.RowProperty, 1);
            border3.SetValue(Grid.ColumnProperty, 2);
            border3.Child = txtCurrentDesc;

            this.currentWeatherGrid.Children.Add(border1);
            this.currentWeatherGrid.Children.Add(imgCurrentWeather);
            this.currentWeatherGrid.Children.Add(border2);
            this.currentWeatherGrid.Children.Add(border3);
        }

        /// <summary>
        /// Each call creates a new behavior and appends it to the text block's attached behavior
        /// collection, which Interaction.GetBehaviors returns. Nothing removes earlier ones, so
        /// calling this twice for one text block would attach two behaviors with possibly different
        /// limits.
        /// </summary>
        private void resizeTextSize(TextBlock txt, int minSize, int maxSize)
        {
            var behaviors = Interaction.GetBehaviors(txt);

            ScaleFontInsideBorderBehavior scaleFontBehavior = new ScaleFontInsideBorderBehavior();

            // Both limits are set before the behavior is added. That way it already holds its
            // final values when it attaches to the text block.
            scaleFontBehavior.MaxFontSize = maxSize;
            scaleFontBehavior.MinFontSize = minSize;


            behaviors.Add(scaleFontBehavior);
        }
    }
}
