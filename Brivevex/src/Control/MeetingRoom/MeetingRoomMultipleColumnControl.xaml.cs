/*
 * Shows upcoming meeting-room agendas as a list in which each item carries its own colours, font
 * and sizes. Callers configure the control through setFontSize, SetColor, SetFontFamily and
 * setRooms, which only store values. The work starts at Loaded: font sizes are derived from
 * ActualWidth, and filterAgendaAndShow builds the shown list from the agendas of all rooms. A
 * one-second timer then rebuilds that list once per new minute on the UI thread, dropping meetings
 * that have ended, and refreshes the list view's binding. Unloaded disposes the timer, and a
 * left-button release anywhere on the control raises a bubbling Click event.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Net.Http;
using System.Json;
using System.Windows.Documents;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Device.Location;
using System.Windows.Media;
using AudioSwitcher.AudioApi.CoreAudio;
using Newtonsoft.Json;
using RestSharp;
using SimpleRSS;
using Vlc.DotNet.Wpf;
using System.Windows.Media.Animation;
using System.Timers;
using Brivevex.Models;
using JsonObject = System.Json.JsonObject;
using JsonArray = System.Json.JsonArray;

namespace Brivevex.Control.MeetingRoom
{
    /// <summary>
    /// Interaction logic for MeetingRoomMultipleColumnControl.xaml
    /// </summary>
    public partial class MeetingRoomMultipleColumnControl : UserControl
    {
        /// <summary>
        /// Bubbling routed event, so any ancestor can handle a click on this control; the Click
        /// wrapper below attaches handlers to it.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
        "Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
        typeof(MeetingRoomMultipleColumnControl));

        public string layout { get; set; }

        /// <summary>
        /// Rooms parsed by setRooms; their count decides isMultipleRoom for every shown agenda.
        /// </summary>
        private List<Models.MeetingRoom> masterRoomInfoes;


        /// <summary>
        /// Every agenda of every room, grouped by room in setRooms order; each refresh reads this
        /// list and writes styling back onto its objects.
        /// </summary>
        private List<MeetingRoomAgenda> allAgendas;
        /// <summary>
        /// Replaced by a new list on each refresh, which is filled and sorted within that single
        /// call.
        /// </summary>
        private List<MeetingRoomAgenda> showingAgendas;

        /// <summary>
        /// A System.Timers.Timer, so Elapsed runs on a thread-pool thread rather than the UI
        /// thread.
        /// </summary>
        private Timer zeroSecondTimer = null;

        JsonArray meetingRoom;

        /// <summary>
        /// Caller-set scale value that becomes pixel sizes only in OnLoaded.
        /// </summary>
        int fontSize;
        string titleColor;
        string subtitleColor;
        string dateColor;
        string roomColor;
        string roomBGColor;
        string dividerColor;
        FontFamily fontFamily;

        /// <summary>
        /// Together with oneAgendaPerRoom, set by setRooms; only the value 1 turns each filter on.
        /// </summary>
        int showOnlyCurrentDate;
        int oneAgendaPerRoom;

        int baseFontSize;
        int agendaFontSize;
        int subtitleFontSize;
        int roomFontSize;
        int refreshedMinute;

        public MeetingRoomMultipleColumnControl()
        {
            InitializeComponent();

            // Sizing and the first fill wait for Loaded, when ActualWidth has a laid-out value.
            this.Loaded += OnLoaded;
            this.Unloaded += MeetingRoomMultipleColumnControl_Unloaded;
            // The tunnelling preview event reaches the control before its children, so a release
            // over any child still raises Click; the args are not marked handled, so children
            // still get the event.
            PreviewMouseLeftButtonUp += (sender, args) => OnClick();
        }

        private void MeetingRoomMultipleColumnControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The null check makes a repeated Unloaded harmless; a later Loaded creates a new
            // timer.
            if (zeroSecondTimer != null)
            {
                zeroSecondTimer.Dispose();
                zeroSecondTimer = null;
            }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {

            // Example: fontSize 14 at ActualWidth 800 gives 14 / 7 × 8 = 16, so subtitles are 13
            // and agenda text is 16. The result depends on setFontSize having run before Loaded; a
            // zero width gives 0.
            baseFontSize = (int)((fontSize / 7.0) * (ActualWidth / 100.0));
            subtitleFontSize = baseFontSize - 3;
            agendaFontSize = baseFontSize;

            // The threshold is tested on baseFontSize, so a base size below 11 pins the room
            // label at 6.
            if ((baseFontSize - 5) < 6)
            {
                roomFontSize = 6;
            }
            else
            {
                roomFontSize = baseFontSize;
            }

            // Recording the current minute first stops the timer from refreshing again within the
            // minute the control loaded.
            refreshedMinute = DateTime.Now.Minute;
            // setRooms must have run before this point, because allAgendas is read without a null
            // check.
            filterAgendaAndShow();
            // This is set after the list is built, so the first binding read sees the filled list.
            DataContext = this;

            zeroSecondTimer = new Timer();
            zeroSecondTimer.Elapsed += CheckAndRefreshData;
            // Ticks every second but refreshes only on the first tick of each new minute, which
            // lines refreshes up with minute boundaries instead of with the load time.
            zeroSecondTimer.Interval = 1000;
            zeroSecondTimer.Enabled = true;
        }

        void CheckAndRefreshData(Object source, ElapsedEventArgs e)
        {
            // A tick landing late can miss second zero, so the test is on the minute changing.
            if (DateTime.Now.Minute != refreshedMinute)
            {
                refreshedMinute = DateTime.Now.Minute;
                // Invoke moves the rebuild onto the UI thread, because list view bindings may only
                // be touched there. It blocks this timer tick until the rebuild finishes.
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    filterAgendaAndShow();
                    lvMeetingRoom.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
                }));

            }
        }

        public void SetBackgroundColor(String color, String transparent)
        {
            // Only the exact string "transparent" gives a clear background; any other value, null
            // included, parses color instead.
            if(transparent == "transparent")
            {
                this.Background = new SolidColorBrush(Colors.Transparent);
            }
            else
            {
                System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
                // color is hex digits without the '#', for example FF0000, or 80FF0000 with alpha;
                // ConvertFrom throws on a string it cannot parse.
                this.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#"+ color);
            }
            
        }

        public void setFontSize(int fontSize)
        {
            this.fontSize = fontSize;
        }

        public void SetColor(String titleColor, String subtitleColor, String dateColor, String roomColor, String roomBGColor, String dividerColor)
        {
            // The '#' is added once here so the stored strings can go straight to a brush
            // converter. They reach agendas only when the next filterAgendaAndShow copies them.
            this.titleColor = "#"+titleColor;
            this.subtitleColor = "#" + subtitleColor;
            this.dateColor = "#" + dateColor;
            this.roomColor = "#" + roomColor;
            this.roomBGColor = "#" + roomBGColor;
            this.dividerColor = "#" + dividerColor;

            Console.WriteLine("TITLE COLOR: " + this.titleColor);
        }

        public void SetFontFamily(String fontFamilyName)
        {            
            SetFontFamily(fontFamilyName, null);
        }

        public void SetFontFamily(String fontFamilyName, JsonObject fontObject)
        {
            Dictionary<string, string> fileMap = BrivevexConfig.GetAllCachedResourceFiles();

            FontFamily storeFamily = null;
            // A GUID name with its font object loads a font from the local cache directory, using
            // the object's name field. "default" leaves the family null, so the inherited font is
            // used. Any other name loads a font packaged under Fonts/<name>/.
            if (Helpers.UtilityHelper.IsGuid(fontFamilyName) && fontObject != null)
            {
                storeFamily = new FontFamily(new Uri("file:///" + BrivevexConfig.LOCAL_DIRECTORY + "/"), "./#" + (String)fontObject["name"]);

                Console.WriteLine("CUSTOM FONT: " + "file:///" + BrivevexConfig.LOCAL_DIRECTORY + "/#" + (String)fontObject["name"]);
            }
            else if (fontFamilyName != "default")
            {
                storeFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Fonts/" + fontFamilyName + "/#" + fontFamilyName);
            }

            // The font is only stored here; the next refresh copies it onto the agendas.
            fontFamily = storeFamily;            
        }

        public void setRooms(JsonArray jsonRooms, int showOnlyCurrentDate, int oneAgendaPerRoom)
        {
            this.showOnlyCurrentDate = showOnlyCurrentDate;
            this.oneAgendaPerRoom = oneAgendaPerRoom;

            // Rebuilds allAgendas from scratch, so a second call drops the earlier agendas; the
            // shown list changes only at the next refresh.
            masterRoomInfoes = Models.MeetingRoom.convertJsonToList(jsonRooms);

            allAgendas = new List<MeetingRoomAgenda>();

            for (int r = 0; r < masterRoomInfoes.Count; r++)
            {                
                Console.WriteLine("ADDING AGENDA OF ROOM: " + masterRoomInfoes[r].name + " HAS TOTAL AGENDA: " + masterRoomInfoes[r].agendas.Count);
                allAgendas.AddRange(masterRoomInfoes[r].agendas);
            }            
        }

        /// <summary>
        /// Filters allAgendas in three steps: per-room limiting, the today check, and dropping
        /// meetings that have ended. It then stamps styling and a display time onto each kept
        /// agenda and sorts the kept ones by start time.
        /// </summary>
        private void filterAgendaAndShow()
        {
            // Keyed by room uuid; it holds the rooms that already have a kept agenda.
            Dictionary<String, bool> roomConsideration = new Dictionary<string, bool>();

            showingAgendas = new List<MeetingRoomAgenda>();
            // These fixed patterns make the strings directly comparable with the agendas'
            // "yyyy-MM-dd" startdate and enddate.
            string currentDate = DateTime.Now.Date.ToString("yyyy-MM-dd", new System.Globalization.CultureInfo("en-GB"));
            string currentDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm", new System.Globalization.CultureInfo("en-GB"));
            // Formatting to minutes and parsing back drops the seconds. At 10:30:45 currentDT is
            // 10:30:00, so a meeting ending at 10:30:00 stays shown until the minute turns.
            DateTime currentDT = DateTime.ParseExact(currentDateTime, "yyyy-MM-dd HH:mm",
                                        new System.Globalization.CultureInfo("en-GB"));

            for (int a = 0; a < allAgendas.Count; a++)
            {
                Console.WriteLine("ALL AGENDA AT: " + a);
                // A room is marked only after one of its agendas is kept. The kept agenda is
                // therefore the first in allAgendas order that passes every filter, not
                // necessarily the earliest start.
                if (oneAgendaPerRoom == 1)
                {
                    Console.WriteLine("     - One Agenda Per Room");
                    if (roomConsideration.ContainsKey(allAgendas[a].meetingRoom.uuid))
                    {
                        Console.WriteLine("         - Already has this room to show");
                        continue;
                    }
                }
                if (showOnlyCurrentDate == 1)
                {
                    Console.WriteLine("     - Show only current date");
                    // A meeting counts as today if it starts, ends or runs through today;
                    // "yyyy-MM-dd" strings sort in date order.
                    if (string.CompareOrdinal(currentDate, allAgendas[a].startdate) < 0
                        || string.CompareOrdinal(currentDate, allAgendas[a].enddate) > 0
                        )
                    {
                        Console.WriteLine("         - It is not today");
                        continue;
                    }
                    
                }

                Console.WriteLine("AGENDA DATE TIME: " + allAgendas[a].startdatetime);

                // enddatetime must match "yyyy-MM-dd HH:mm:ss" exactly; any other form throws
                // FormatException, which ends the refresh.
                DateTime endDT = DateTime.ParseExact(allAgendas[a].enddatetime, "yyyy-MM-dd HH:mm:ss",
                                        new System.Globalization.CultureInfo("en-GB"));

                // An agenda is kept while the current minute is at or before its end time.
                if (DateTime.Compare(currentDT, endDT) <= 0)
                {
                    Console.WriteLine("     - It is upcoming event");

                    // Styling is written onto the agenda objects themselves so each list item
                    // carries its own look; every refresh overwrites these values.
                    allAgendas[a].roomColor = roomColor;
                    allAgendas[a].roomBGColor = roomBGColor;
                    allAgendas[a].titleColor = titleColor;
                    allAgendas[a].subtitleColor = subtitleColor;
                    allAgendas[a].dateColor = dateColor;
                    allAgendas[a].dividerColor = dividerColor;
                    allAgendas[a].fontFamily = fontFamily;
                    allAgendas[a].titleFontSize = baseFontSize;
                    allAgendas[a].subtitleFontSize = subtitleFontSize;
                    allAgendas[a].dateFontSize = agendaFontSize;
                    allAgendas[a].roomFontSize = roomFontSize;
                    // True whenever setRooms received more than one room, even if only one room
                    // still has agendas shown.
                    allAgendas[a].isMultipleRoom = masterRoomInfoes.Count > 1;

                    // Four time texts, chosen by whether the meeting starts today and whether it
                    // spans days. A same-day meeting today gives "09:00 - 10:00". Starting today
                    // and ending later adds the end day; a single other day gets its day prefixed;
                    // otherwise both days appear. A day is the day number, abbreviated month name
                    // and a comma, with month names from the current culture.
                    if (currentDate == allAgendas[a].startdate && allAgendas[a].startdate == allAgendas[a].enddate)
                    {
                        allAgendas[a].agendaDateTime = allAgendas[a].starttime + " - " + allAgendas[a].endtime;
                    }
                    else if (currentDate == allAgendas[a].startdate && allAgendas[a].startdate != allAgendas[a].enddate)
                    {
                        DateTime eDate = DateTime.ParseExact(allAgendas[a].enddate, "yyyy-MM-dd",
                                        new System.Globalization.CultureInfo("en-GB"));                        
                        allAgendas[a].agendaDateTime = allAgendas[a].starttime + " - " + string.Format("{0:dd MMM},", eDate) + " " + allAgendas[a].endtime;
                    }
                    else if (currentDate != allAgendas[a].startdate && allAgendas[a].startdate == allAgendas[a].enddate)
                    {
                        DateTime sDate = DateTime.ParseExact(allAgendas[a].startdate, "yyyy-MM-dd",
                                        new System.Globalization.CultureInfo("en-GB"));
                        allAgendas[a].agendaDateTime = string.Format("{0:dd MMM},", sDate) + " " + allAgendas[a].starttime + " - " + allAgendas[a].endtime;
                    }
                    else if (currentDate != allAgendas[a].startdate && allAgendas[a].startdate != allAgendas[a].enddate)
                    {
                        DateTime sDate = DateTime.ParseExact(allAgendas[a].startdate, "yyyy-MM-dd",
                                        new System.Globalization.CultureInfo("en-GB"));
                        DateTime eDate = DateTime.ParseExact(allAgendas[a].enddate, "yyyy-MM-dd",
                                        new System.Globalization.CultureInfo("en-GB"));
                        allAgendas[a].agendaDateTime = string.Format("{0:dd MMM},", sDate) + " " + allAgendas[a].starttime + " - " + string.Format("{0:dd MMM},", eDate) + " " + allAgendas[a].endtime;
                    }
                    else
                    {
                        allAgendas[a].agendaDateTime = allAgendas[a].startdatetime + " - " + allAgendas[a].enddatetime;
                    }

                    showingAgendas.Add(allAgendas[a]);

                    if (oneAgendaPerRoom == 1)
                    {
                        // Marking after the add makes the check at the top of the loop skip this
                        // room's later agendas.
                        roomConsideration[allAgendas[a].meetingRoom.uuid] = true;
                    }

                }
                else
                {
                    Console.WriteLine("     - It is past event");
                }
            }

            // Sorting runs after filtering, so oneAgendaPerRoom picked by list order, not by
            // start. List.Sort is not stable, so equal starts may come out in any order, and
            // startdatetime needs the exact format that enddatetime uses.
            showingAgendas.Sort((x,y)=> {
                DateTime xDT = DateTime.ParseExact(x.startdatetime, "yyyy-MM-dd HH:mm:ss",
                                        new System.Globalization.CultureInfo("en-GB"));
                DateTime yDT = DateTime.ParseExact(y.startdatetime, "yyyy-MM-dd HH:mm:ss",
                                        new System.Globalization.CultureInfo("en-GB"));

                return DateTime.Compare(xDT, yDT);
            });            
        }

        /// <summary>
        /// Bound by the ListView. A new list is assigned on each refresh without change
        /// notification, so CheckAndRefreshData updates the binding target itself.
        /// </summary>
        public List<MeetingRoomAgenda> MeetingRoomAgenda { get { return showingAgendas; } }

        /// <summary>
        /// CLR wrapper over ClickEvent so handlers can be attached in XAML or in code.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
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
