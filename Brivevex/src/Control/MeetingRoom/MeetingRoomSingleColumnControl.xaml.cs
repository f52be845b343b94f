/*
 * Shows upcoming meeting-room agendas in one column, styled by values the host passes in before
 * the control loads. The setters store colours, font and size, and setRooms flattens every room's
 * agendas into one list; setRooms must run before Loaded, because filtering reads that list. On
 * Loaded the font sizes are scaled to the control's width, the list is filtered, and the control
 * becomes its own DataContext. A one-second timer then rebuilds the list once per minute on the UI
 * thread. Any left-button release raises the bubbling Click event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Json;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brivevex.Models;


namespace Brivevex.Control.MeetingRoom
{
    /// <summary>
    /// MeetingRoomSingleColumnControl Control
    /// </summary>
    public partial class MeetingRoomSingleColumnControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Raised from OnClick through the tunnelling PreviewMouseLeftButtonUp, so this control
        /// sees each release before child elements such as the ListView can handle it.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(nameof(Click), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MeetingRoomSingleColumnControl));

        public string layout { get; set; }

        /// <summary>
        /// Rooms parsed by setRooms; their count alone decides each agenda's isMultipleRoom flag.
        /// </summary>
        private List<Brivevex.Models.MeetingRoom> masterRoomInfoes;
        /// <summary>
        /// Agendas of all rooms concatenated room by room; the same objects are restyled and reused
        /// on every rebuild.
        /// </summary>
        private List<MeetingRoomAgenda> allAgendas;
        /// <summary>
        /// Replaced with a new list on every rebuild and read through the MeetingRoomAgenda
        /// property.
        /// </summary>
        private List<MeetingRoomAgenda> showingAgendas;
        /// <summary>
        /// Created in OnLoaded and disposed in Unloaded, so each load starts a fresh timer.
        /// </summary>
        private Timer zeroSecondTimer = null;


        JsonArray meetingRoom;
        /// <summary>
        /// Raw size from setFontSize; OnLoaded scales it by width into the four sizes below.
        /// </summary>
        private int fontSize;
        /// <summary>
        /// Colour strings already carrying the leading "#" added by SetColor.
        /// </summary>
        private string titleColor;
        private string subtitleColor;
        private string dateColor;
        private string roomColor;
        private string roomBGColor;
        private string dividerColor;
        private FontFamily fontFamily;
        /// <summary>
        /// Filter switches where only the value 1 turns the option on.
        /// </summary>
        private int showOnlyCurrentDate;
        private int oneAgendaPerRoom;

        private int baseFontSize;
        private int agendaFontSize;
        private int subtitleFontSize;
        private int roomFontSize;
        /// <summary>
        /// Minute of the last rebuild, compared against on each timer tick.
        /// </summary>
        private int refreshedMinute;


        public MeetingRoomSingleColumnControl()
        {
            this.InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += MeetingRoomSingleColumnControl_Unloaded;
            PreviewMouseLeftButtonUp += (sender, args) => OnClick();

        }

        private void MeetingRoomSingleColumnControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (zeroSecondTimer != null)
            {
                zeroSecondTimer.Dispose();
                zeroSecondTimer = null;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Scales with the width at load time only; later resizes do not recompute. Example:
            // fontSize 14 and ActualWidth 500 give (14/7)*(500/100) = 10, so subtitle 9 and agenda
            // 7; the int cast truncates.
            baseFontSize = (int) ((fontSize / 7.0) * (ActualWidth / 100.0));
            subtitleFontSize = baseFontSize - 1;
            agendaFontSize = baseFontSize - 3;

            // Only the room size has a floor: with base 10, 10-5 = 5 is below 6, so the room size
            // becomes 6.
            if (baseFontSize - 5 < 6)
            {
                roomFontSize = 6;
            } else
            {
                roomFontSize = baseFontSize - 5;
            }

            // Recorded before the first filter so the timer waits for the next minute change
            // before rebuilding.
            refreshedMinute = DateTime.Now.Minute;
            filterAgendaAndShow();
            // Set after the list is built, so the bound ItemsSource first reads a populated list.
            this.DataContext = this;

            // Elapsed runs on a thread-pool thread, which is why CheckAndRefreshData marshals its
            // work to the dispatcher.
            zeroSecondTimer = new Timer();
            zeroSecondTimer.Elapsed += CheckAndRefreshData;
            zeroSecondTimer.Interval = 1000;
            zeroSecondTimer.Enabled = true;
        }

        private void CheckAndRefreshData(Object source, ElapsedEventArgs e)
        {
            // The timer ticks each second but the list is rebuilt only on the first tick of each
            // new minute, giving one refresh per minute even when a tick skips second 0.
            if (DateTime.Now.Minute != refreshedMinute)
            {
                refreshedMinute = DateTime.Now.Minute;
                // Invoke blocks the timer thread until the rebuild finishes; UpdateTarget makes
                // the ListView re-read the property, because the new list raises no change
                // notification.
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    filterAgendaAndShow();
                    lvMeetingRoom.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
                }));
            }
        }

        /// <summary>
        /// Only the exact string "transparent" clears the background, and then color is ignored;
        /// otherwise color is hex without "#", e.g. "FF0000" becomes "#FF0000", and a value
        /// BrushConverter cannot parse makes ConvertFrom throw.
        /// </summary>
        public void SetBackgroundColor(string color, string transparent)
        {
            if (transparent == "transparent")
            {
                Background = new SolidColorBrush(Colors.Transparent);
            } else
            {
                BrushConverter conv = new BrushConverter();
                Background = (Brush)conv.ConvertFrom("#" + color);
            }
        }

        /// <summary>
        /// Takes effect only at the next Loaded, where the scaling happens.
        /// </summary>
        public void setFontSize(int fontSize)
        {
            this.fontSize = fontSize;
        }

        /// <summary>
        /// Each argument is hex without "#"; values are not checked here and reach the agendas at
        /// the next rebuild.
        /// </summary>
        public void SetColor(string titleColor, string subtitleColor, string dateColor, string roomColor, string roomBGColor, string dividerColor)
        {
            this.titleColor = "#" + titleColor;
            this.subtitleColor = "#" + subtitleColor;
            this.dateColor = "#" + dateColor;
            this.roomColor = "#" + roomColor;
            this.roomBGColor = "#" + roomBGColor;
            this.dividerColor = "#" + dividerColor;

            Console.WriteLine("TITLE COLOR: " + this.titleColor);
        }

        public void SetFontFamily(string fontFamilyName)
        {
            this.SetFontFamily(fontFamilyName, null);
        }

        /// <summary>
        /// A GUID name with a font object loads that object's "name" family from files in the local
        /// directory. The name "default" leaves the font null. Any other name, including a GUID
        /// without a font object, is read from the packaged Fonts/&lt;name&gt;/ folder, using the
        /// same name as the family.
        /// </summary>
        public void SetFontFamily(string fontFamilyName, JsonObject fontObject)
        {

            Dictionary<string, string> cachedResources = BrivevexConfig.GetAllCachedResourceFiles();

            FontFamily fontFamily = null;

            if (Helpers.UtilityHelper.IsGuid(fontFamilyName) && fontObject != null)
            {
                // With a base Uri, the "./#Family" form searches the font files in that folder for
                // the family name.
                fontFamily = new FontFamily(new Uri("file:///" + BrivevexConfig.LOCAL_DIRECTORY + "/"), "./#" + (String) fontObject["name"]);
                Console.WriteLine("CUSTOM FONT: file:///" + BrivevexConfig.LOCAL_DIRECTORY + "/#" + (String)fontObject["name"]);
            } else if (fontFamilyName != "default")
            {
                fontFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Fonts/" + fontFamilyName + "/#" + fontFamilyName);
            }

            // A null value is copied to the agendas as their font family.
            this.fontFamily = fontFamily;
        }

        /// <summary>
        /// Only stores state; the new agendas and flags appear at the next rebuild or load.
        /// </summary>
        public void setRooms(JsonArray jsonRooms, int showOnlyCurrentDate, int oneAgendaPerRoom)
        {
            this.showOnlyCurrentDate = showOnlyCurrentDate;
            this.oneAgendaPerRoom = oneAgendaPerRoom;

            masterRoomInfoes = Brivevex.Models.MeetingRoom.convertJsonToList(jsonRooms);


            // add all agendas to a list
            allAgendas = new List<MeetingRoomAgenda>();
            for (int i = 0; i < masterRoomInfoes.Count; i++)
            {
                Console.WriteLine("ADDING AGENDA OF ROOM: " + masterRoomInfoes[i].name + " HAS TOTAL AGENDA: " + masterRoomInfoes[i].agendas.Count);
                allAgendas.AddRange(masterRoomInfoes[i].agendas);
            }
        }

        /// <summary>
        /// Builds showingAgendas from allAgendas. Each agenda passes the one-per-room check, the
        /// today filter and the not-ended check, then gets this control's styling and a display
        /// time string. The list is sorted by start afterwards.
        /// </summary>
        private void filterAgendaAndShow()
        {
            // A room is marked only after one of its agendas is shown, so with oneAgendaPerRoom
            // the first qualifying agenda in list order wins; this order is each room's own agenda
            // order, because sorting happens later.
            Dictionary<string, Boolean> shownRoomUuids = new Dictionary<string, bool>();
            showingAgendas = new List<MeetingRoomAgenda>();

            // filter all agendas by options
            var todayDate = DateTime.Now.Date.ToString("yyyy-MM-dd", CultureInfo.CreateSpecificCulture("en-GB"));
            // The round trip drops seconds: at 10:30:45 the comparison time is 10:30:00, so an
            // agenda ending 10:30:00 stays until 10:31.
            var todayMinute = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.CreateSpecificCulture("en-GB"));
            DateTime datetimeToday = DateTime.ParseExact(todayMinute, "yyyy-MM-dd HH:mm", CultureInfo.CreateSpecificCulture("en-GB"));

            for (int i = 0; i < allAgendas.Count; i++)
            {
                Console.WriteLine("ALL AGENDA AT: " + i);
                if (this.oneAgendaPerRoom == 1)
                {
                    Console.WriteLine("     - One Agenda Per Room");

                    if (shownRoomUuids.ContainsKey(allAgendas[i].meetingRoom.uuid))
                    {
                        Console.WriteLine("         - Already has this room to show");
                        continue;
                    }
                }

                if (this.showOnlyCurrentDate == 1)
                {
                    Console.WriteLine("     - Show only current date");
                    // A multi-day agenda is kept on its start date, its end date and any day in
                    // between; "yyyy-MM-dd" strings sort in date order.
                    if (string.CompareOrdinal(todayDate, allAgendas[i].startdate) < 0 || string.CompareOrdinal(todayDate, allAgendas[i].enddate) > 0)
                    {
                        Console.WriteLine("         - It is not today");
                        continue;
                    }
                }

                Console.WriteLine("AGENDA DATE TIME: " + allAgendas[i].startdatetime);
                // enddatetime must match "yyyy-MM-dd HH:mm:ss" exactly; otherwise ParseExact
                // throws and the whole rebuild stops.
                DateTime datetimeParsedEnd = DateTime.ParseExact(allAgendas[i].enddatetime, "yyyy-MM-dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-GB"));
                if(DateTime.Compare(datetimeToday, datetimeParsedEnd) <= 0)
                {
                    Console.WriteLine("     - It is upcoming event");

                    // Styling is written onto each shared agenda object so every bound item
                    // carries its own colours and sizes.
                    allAgendas[i].roomColor = this.roomColor;
                    allAgendas[i].roomBGColor = this.roomBGColor;
                    allAgendas[i].titleColor = this.titleColor;
                    allAgendas[i].subtitleColor = this.subtitleColor;
                    allAgendas[i].dateColor = this.dateColor;
                    allAgendas[i].dividerColor = this.dividerColor;
                    allAgendas[i].fontFamily = this.fontFamily;
                    allAgendas[i].titleFontSize = this.baseFontSize;
                    allAgendas[i].subtitleFontSize = this.subtitleFontSize;
                    allAgendas[i].dateFontSize = this.agendaFontSize;
                    allAgendas[i].roomFontSize = this.roomFontSize;
                    allAgendas[i].isMultipleRoom = (masterRoomInfoes.Count > 1);

                    // process agendaTime display
                    if (todayDate == allAgendas[i].startdate && allAgendas[i].startdate == allAgendas[i].enddate)
                    {
                        allAgendas[i].agendaDateTime = allAgendas[i].starttime + " - " + allAgendas[i].endtime;
                        
                    } else if (todayDate == allAgendas[i].startdate && allAgendas[i].startdate != allAgendas[i].enddate)
                    {
                        DateTime dateTimeEnd = DateTime.ParseExact(allAgendas[i].enddate, "yyyy-MM-dd", CultureInfo.CreateSpecificCulture("en-GB"));
                        // Formatting without a provider uses the current culture for the month
                        // name, unlike the en-GB parsing.
                        allAgendas[i].agendaDateTime = allAgendas[i].starttime + " - " + String.Format("{0:dd MMM},",dateTimeEnd) + " " + allAgendas[i].endtime;
                    } else if (todayDate != allAgendas[i].startdate && allAgendas[i].startdate == allAgendas[i].enddate)
                    {
                        DateTime dateTimeStart = DateTime.ParseExact(allAgendas[i].startdate, "yyyy-MM-dd", CultureInfo.CreateSpecificCulture("en-GB"));
                        allAgendas[i].agendaDateTime = String.Format("{0:dd MMM},", dateTimeStart) + " " + allAgendas[i].starttime + " - " + allAgendas[i].endtime;
                    } else if (todayDate != allAgendas[i].startdate && allAgendas[i].startdate != allAgendas[i].enddate)
                    {
                        DateTime dateTimeStart = DateTime.ParseExact(allAgendas[i].startdate, "yyyy-MM-dd", CultureInfo.CreateSpecificCulture("en-GB"));
                        DateTime dateTimeEnd = DateTime.ParseExact(allAgendas[i].enddate, "yyyy-MM-dd", CultureInfo.CreateSpecificCulture("en-GB"));

                        allAgendas[i].agendaDateTime = String.Format("{0:dd MMM},", dateTimeStart) + " " + allAgendas[i].starttime + " - " + String.Format("{0:dd MMM},", dateTimeEnd) + " " + allAgendas[i].endtime;
                    } else
                    {
                        allAgendas[i].agendaDateTime = allAgendas[i].startdatetime + " - " + allAgendas[i].enddatetime;
                    }
                    showingAgendas.Add(allAgendas[i]);

                    if (oneAgendaPerRoom == 1)
                    {
                        shownRoomUuids[allAgendas[i].meetingRoom.uuid] = true;
                    }
                }
                else
                {
                    Console.WriteLine("     - It is past event");
                }
            }
            // Orders by full start date-time; List.Sort is unstable, so agendas with equal starts
            // may swap between rebuilds.
            showingAgendas.Sort((x, y) => {
                DateTime dateX = DateTime.ParseExact(x.startdatetime, "yyyy-MM-dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-GB"));
                DateTime dateY = DateTime.ParseExact(y.startdatetime, "yyyy-MM-dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-GB"));
                return DateTime.Compare(dateX, dateY);
            });

        }


        /// <summary>
        /// A new list is assigned on each rebuild without a change notification, so
        /// CheckAndRefreshData updates the ListView's binding target itself.
        /// </summary>
        public List<MeetingRoomAgenda> MeetingRoomAgenda => this.showingAgendas;

        /// <summary>
        /// Stores handlers in the routed-event system so they also receive Click events bubbling up
        /// from this control.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        private void RaiseClickEvent()
        {
            var newEventArgs = new RoutedEventArgs(ClickEvent);
            RaiseEvent(newEventArgs);
        }

        private void OnClick()
        {
            RaiseClickEvent();
        }
    }

}
