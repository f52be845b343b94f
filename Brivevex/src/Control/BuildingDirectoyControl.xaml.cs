/*
 * Builds the rows of a directory table from a JSON array and exposes them through
 * BuildingDirectories for the XAML bindings. The caller first hands over the array, base font
 * size, colours and font through the set methods, which only store values. Nothing is built until
 * Loaded, when each array entry becomes one InfoTableData that carries those shared styling values
 * and a font size scaled by the control's rendered width. Setting DataContext to the control at
 * the end lets the bindings read the finished list. A left-button release anywhere on the control
 * raises a bubbling Click routed event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Json;
using System.Windows.Media.Animation;
using Brivevex.Models;

namespace Brivevex.Control
{
    /// <summary>
    /// Interaction logic for BuildingDirectoyControl.xaml
    /// </summary>
    public partial class BuildingDirectoyControl : System.Windows.Controls.UserControl
    {

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent
            ("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BuildingDirectoyControl));

        /// <summary>
        /// Replaced by a new list on every Loaded, so a second load does not duplicate rows.
        /// </summary>
        private List<InfoTableData> buildingDirectories;
        /// <summary>
        /// Null until setDirectories is called; Loaded reads its Count, so that call must come
        /// before the control loads.
        /// </summary>
        JsonArray directories;
        /// <summary>
        /// Base size for a control 700 units wide, since Loaded scales it by ActualWidth / 700.
        /// </summary>
        int fontSize;
        string titleColor, subtitleColor, valueColor, dividerColor;
        System.Windows.Media.FontFamily fontFamily;

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public BuildingDirectoyControl()
        {
            InitializeComponent();
            this.buildingDirectories = new List<InfoTableData>();
            // Rows are built on Loaded rather than here because the set methods run after
            // construction and the width is only known once layout has run.
            Loaded += BuildingDirectoyControl_Loaded;
            PreviewMouseLeftButtonUp += (sender, args) => OnClick();
        }

        private void BuildingDirectoyControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Equals fontSize * ActualWidth / 700, truncated by the cast: fontSize 14 at width 700
            // gives 14, and at width 1000 gives 2 * 10 = 20.
            int defaultSize = (int)(this.fontSize / 7.0 * (this.ActualWidth / 100.0));
            // Subtitles are 3 smaller than titles and values, e.g. 17 for a base of 20.
            int smallFontSize = defaultSize - 3;
            Console.WriteLine("ACTUAL WIDTH: " + this.ActualWidth.ToString() + ", BASE FONT SIZE: " + defaultSize.ToString());
            this.buildingDirectories = new List<InfoTableData>();

            for (int i = 0; i < this.directories.Count; i++)
            {
                string title = (string)this.directories[i]["title"];
                string subtitle = (string)this.directories[i]["subtitle"];
                string subtitle2 = (string)this.directories[i]["subtitle2"];
                string subtitle3 = (string)this.directories[i]["subtitle3"];
                string value = ((string)this.directories[i]["value"]);

                // Colours, sizes and font family are the same on every row; only the five text
                // fields come from the entry.
                this.buildingDirectories.Add(new InfoTableData()
                {
                    title = title,
                    subtitle = subtitle,
                    subtitle2 = subtitle2,
                    subtitle3 = subtitle3,
                    value = value,
                    titleColor = titleColor,
                    subtitleColor = subtitleColor,
                    valueColor = valueColor,
                    dividerColor = dividerColor,
                    titleFontSize = defaultSize,
                    subtitleFontSize = smallFontSize,
                    valueFontSize = defaultSize,
                    fontFamily = fontFamily
                });
            }
            // Assigned only once the list is complete, so the bindings, which cannot see items
            // added to a plain List, read it with every row present.
            this.DataContext = this;
        }

        public void setDirectories(JsonArray directories)
        {
            this.directories = directories;
        }

        public void SetBackgroundColor(string color, string transparent)
        {
            if (transparent == "transparent")
            {
                this.Background = new SolidColorBrush(Colors.Transparent);
                return;
            }

            BrushConverter converter = new BrushConverter();
            this.Background = (System.Windows.Media.Brush)converter.ConvertFrom("#" + color);
        }

        public void setFontSize(int fontSize)
        {
            this.fontSize = fontSize;
        }

        public void SetColor(string titleColor, string subtitleColor, string valueColor, string dividerColor)
        {
            // Stored as '#'-prefixed strings, e.g. "333333" becomes "#333333", and handed to each
            // row as text without being parsed here.
            this.titleColor = "#" + titleColor;
            this.subtitleColor = "#" + subtitleColor;
            this.valueColor = "#" + valueColor;
            this.dividerColor = "#" + dividerColor;

            Console.WriteLine("TITLE COLOR: " + this.titleColor);
        }

        public void SetFontFamily(string fontFamilyName)
        {
            // With no font object, a GUID name cannot be looked up in the local folder and is
            // treated like a bundled font name.
            SetFontFamily(fontFamilyName, null);
        }

        public void SetFontFamily(string fontFamilyName, JsonObject fontObject)
        {
            var resourceFiles = BrivevexConfig.GetAllCachedResourceFiles();
            System.Windows.Media.FontFamily font = null;
            // A GUID name with its font object means a font file stored in LOCAL_DIRECTORY; the
            // "./#" form has WPF search that folder for the family named by the object's name
            // field.
            if (Helpers.UtilityHelper.IsGuid(fontFamilyName) && fontObject != null)
            {
                font = new System.Windows.Media.FontFamily(new Uri("file:///" + BrivevexConfig.LOCAL_DIRECTORY + "/"), "./#" + (string)fontObject["name"]);
            }
            else if (fontFamilyName != "default")
            {
                Console.WriteLine("DO HERE2");
                // Any other name picks a font bundled in the application's resources under
                // Fonts/<name>/ with a family of the same name; "default" leaves font null, and
                // every row then gets null.
                font = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/"), "./Fonts/" + fontFamilyName + "/#" + fontFamilyName);
            }

            this.fontFamily = font;
        }

        /// <summary>
        /// Bound from XAML; it holds rows only after Loaded has run.
        /// </summary>
        public List<InfoTableData> BuildingDirectories
        {
            get { return buildingDirectories; }
        }

        private void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(BuildingDirectoyControl.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        private void OnClick()
        {
            RaiseClickEvent();
        }
    }
}
