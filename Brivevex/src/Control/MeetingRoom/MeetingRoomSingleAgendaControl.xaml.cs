/*
 * Shows one meeting-room agenda in four text blocks: the earliest-starting agenda that is still
 * running or upcoming. The configuration calls only store values. On Loaded, font sizes are
 * derived from ActualWidth and filterAgendaAndShow picks the agenda from all rooms' agendas. It
 * then writes that agenda's text, font, sizes, colours and visibility straight onto the text
 * blocks. A one-second timer repeats this once per new minute through the UI dispatcher, so an
 * ended meeting gives way to the next, and every block collapses when none remain. Unloaded
 * disposes the timer, and a left-button release on the control raises a bubbling Click event.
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
    /// Interaction logic for MeetingRoomSingleAgendaControl.xaml
    /// </summary>
    public partial class MeetingRoomSingleAgendaControl : UserControl
    {
        /// <summary>
        /// Bubbling routed event, so a parent can handle clicks on this control without a direct
        /// reference to it.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
        "Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
        typeof(MeetingRoomSingleAgendaControl));

        public string layout { get; set; }

        /// <summary>
        /// Set by setRooms; more than one room here turns on the room label.
        /// </summary>
        private List<Models.MeetingRoom> masterRoomInfoes;


        /// <summary>
        /// All rooms' agendas in room order; each refresh reads these objects and writes styling
        /// onto them.
        /// </summary>
        private List<MeetingRoomAgenda> allAgendas;
        /// <summary>
        /// Rebuilt on every refresh; only its first item is displayed.
        /// </summary>
        private List<MeetingRoomAgenda> showingAgendas;

        JsonArray meetingRoom;

        /// <summary>
        /// Scale value from setFontSize, turned into pixel sizes at Loaded.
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
        /// Set by setRooms, as is oneAgendaPerRoom; any value other than 1 leaves that filter off.
        /// </summary>
        int showOnlyCurrentDate;
        int oneAgendaPerRoom;

        int baseFontSize;
        int agendaFontSize;
        int subtitleFontSize;
        int roomFontSize;
        int refreshedMinute;

        public MeetingRoomSingleAgendaControl()
        {
            InitializeComponent();
            // Work waits for Loaded, because the sizes need ActualWidth and the text blocks need
            // to exist.
            this.Loaded += OnLoaded;
            this.Unloaded += MeetingRoomSingleAgendaControl_Unloaded;
            // The preview event fires on the control before its children, so a click on any text
            // block also raises Click.
            PreviewMouseLeftButtonUp += (sender, args) => OnClick();
        }

        private void MeetingRoomSingleAgendaControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // A second Unloaded finds the field null and does nothing; the next Loaded starts a
            // fresh timer.
            if(zeroSecondTimer != null)
            {
                zeroSecondTimer.Dispose();
                zeroSecondTimer = null;
            }
        }

        /// <summary>
        /// Fires on a thread-pool thread, so its handler marshals work to the dispatcher.
        /// </summary>
        private Timer zeroSecondTimer = null;

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // fontSize 14 at ActualWidth 800 gives a base of 16, subtitle 15, date 13 and room 11.
            // Like the list control, this depends on ActualWidth after layout and on setFontSize
            // having been called before Loaded. No size goes below 1, as a FontSize of 0 or less
            // throws when it is set.
            baseFontSize = Math.Max(1, (int)((fontSize / 7.0) * (ActualWidth / 100.0)));
            subtitleFontSize = Math.Max(1, baseFontSize - 1);
            agendaFontSize = Math.Max(1, baseFontSize - 3);

            // A base size under 11 fixes the room label at 6; otherwise the label is
            // five points below the base size.
            if ((baseFontSize - 5) < 6)
            {
                roomFontSize = 6;
            }
            else
            {
                roomFontSize = baseFontSize - 5;
            }

            // Recording the minute first means the first timer tick does not repeat the fill done
            // just below.
            refreshedMinute = DateTime.Now.Minute;
            // setRooms must have been called before Loaded, because allAgendas is read without a
            // null check.
            filterAgendaAndShow();

            zeroSecondTimer = new Timer();
            zeroSecondTimer.Elapsed += CheckAndRefreshData;
            // Polled each second, acting only on the first tick of a new minute so the display
            // updates on the minute.
            zeroSecondTimer.Interval = 1000;
            zeroSecondTimer.Enabled = true;
        }

        void CheckAndRefreshData(Object source, ElapsedEventArgs e)
        {
            if (DateTime.Now.Minute != refreshedMinute)
            {
                refreshedMinute = DateTime.Now.Minute;
                // This method sets TextBlock properties directly, so it must run on the UI thread.
                // Invoke waits until the work is done before the tick returns.
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    filterAgendaAndShow();
                }));

            }
        }


        public void SetBackgroundColor(String color, String transparent)
        {
            // Any value other than the exact string "transparent", null included, makes color the
            // background.
            if (transparent == "transparent")
            {
                this.Background = new SolidColorBrush(Colors.Transparent);
            }
            else
            {
                System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
                // color is hex without the '#', for example FF0000; ConvertFrom throws on text it
                // cannot parse.
                this.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#"+color);
            }
        }

        public void setFontSize(int fontSize)
        {
            this.fontSize = fontSize;
        }

        public void SetColor(String titleColor, String subtitleColor, String dateColor, String roomColor, String roomBGColor, String dividerColor)
        {
            // The '#' is prefixed so the display step can hand these strings straight to
            // BrushConverter; nothing changes on screen until the next refresh.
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
            // A GUID name with a font object uses a cached local font file named by the object's
            // name field. "default" gives null, which keeps the inherited font. Other names use
            // the packaged font in Fonts/<name>/.
            if (Helpers.UtilityHelper.IsGuid(fontFamilyName) && fontObject != null)
            {
                storeFamily = new FontFamily(new Uri("file:///" + BrivevexConfig.LOCAL_DIRECTORY + "/"), "./#" + (String)fontObject["name"]);

                Console.WriteLine("CUSTOM FONT: " + "file:///" + BrivevexConfig.LOCAL_DIRECTORY + "/#" + (String)fontObject["name"]);
            }
            else if (fontFamilyName != "default")
            {
                storeFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Fonts/" + fontFamilyName + "/#" + fontFamilyName);
            }

            // Only stored; applied to the text blocks at the next refresh.
            fontFamily = storeFamily;
        }

        public void setRooms(JsonArray jsonRooms, int showOnlyCurrentDate, int oneAgendaPerRoom)
        {
            this.showOnlyCurrentDate = showOnlyCurrentDate;
            this.oneAgendaPerRoom = oneAgendaPerRoom;

            // Replaces the rooms and rebuilds allAgendas, so earlier agendas are dropped; the
            // display changes only at the next refresh.
            masterRoomInfoes = Models.MeetingRoom.convertJsonToList(jsonRooms);

            allAgendas = new List<MeetingRoomAgenda>();

            for (int r = 0; r < masterRoomInfoes.Count; r++)
            {
                Console.WriteLine("ADDING AGENDA OF ROOM: " + masterRoomInfoes[r].name + " HAS TOTAL AGENDA: " + masterRoomInfoes[r].agendas.Count);
                allAgendas.AddRange(masterRoomInfoes[r].agendas);
            }
        }

        /// <summary>
        /// Filters the agendas and then shows the first one. Per-room limiting, the today check and
        /// removal of ended meetings pick the candidates, and sorting by start decides which one is
        /// displayed.
        /// </summary>
        private void filterAgendaAndShow()
        {
            // Room uuids that already have a kept agenda, consulted only when oneAgendaPerRoom is
            // 1.
            Dictionary<String, bool> roomConsideration = new Dictionary<string, bool>();

            showingAgendas = new List<MeetingRoomAgenda>();
            // Fixed patterns keep these strings in the same "yyyy-MM-dd" form as the agenda dates
            // they are compared with.
            string currentDate = DateTime.Now.Date.ToString("yyyy-MM-dd", new System.Globalization.CultureInfo("en-GB"));
            string currentDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm", new System.Globalization.CultureInfo("en-GB"));
            // The minute-format round trip drops seconds. At 14:05:50 the value is 14:05:00, so an
            // agenda ending at 14:05:00 is still shown during that minute.
            DateTime currentDT = DateTime.ParseExact(currentDateTime, "yyyy-MM-dd HH:mm",
                                        new System.Globalization.CultureInfo("en-GB"));

            for (int a = 0; a < allAgendas.Count; a++)
            {
                Console.WriteLine("ALL AGENDA AT: " + a);
                // The room is only marked after a kept agenda, so its first qualifying agenda in
                // allAgendas order wins, whatever its start time.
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
                    // Meetings that neither start, end nor run through today are skipped;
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

                // Needs exactly "yyyy-MM-dd HH:mm:ss"; a different form throws FormatException and
                // aborts this refresh.
                DateTime endDT = DateTime.ParseExact(allAgendas[a].enddatetime, "yyyy-MM-dd HH:mm:ss",
                                        new System.Globalization.CultureInfo("en-GB"));

                // The agenda stays while now, to the minute, is at or before its end.
                if (DateTime.Compare(currentDT, endDT) <= 0)
                {
                    Console.WriteLine("     - It is upcoming event");

                    // Styling is copied onto the agenda objects each refresh; the display below
                    // reads these copies back from the chosen agenda.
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
                    // Depends on how many rooms setRooms received, not on how many rooms still
                    // have agendas.
                    allAgendas[a].isMultipleRoom = masterRoomInfoes.Count > 1;

                    // Time text by case. On a single day that is today it is just "09:00 - 10:00".
                    // Starting today and ending on a later day adds the end day; a single other
                    // day is prefixed with that day; otherwise both days appear. Each day is the
                    // day number, abbreviated month name from the current culture and a comma.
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
                        // This marks the room so the check at the loop's start skips its later
                        // agendas.
                        roomConsideration[allAgendas[a].meetingRoom.uuid] = true;
                    }

                }
                else
                {
                    Console.WriteLine("     - It is past event");
                }
            }

            // Ordering by start makes index 0 the earliest candidate. List.Sort is not stable, so
            // which of two equal starts comes first is not fixed. startdatetime needs the same
            // exact format as enddatetime.
            showingAgendas.Sort((x, y) => {
                DateTime xDT = DateTime.ParseExact(x.startdatetime, "yyyy-MM-dd HH:mm:ss",
                                        new System.Globalization.CultureInfo("en-GB"));
                DateTime yDT = DateTime.ParseExact(y.startdatetime, "yyyy-MM-dd HH:mm:ss",
                                        new System.Globalization.CultureInfo("en-GB"));

                return DateTime.Compare(xDT, yDT);
            });

            // An empty list leads to the else branch, which hides every block instead of leaving
            // stale text visible.
            if (showingAgendas.Count > 0)
            {
                // This can be a meeting already in progress, since only ended meetings were
                // dropped.
                MeetingRoomAgenda cAgenda = showingAgendas[0];

                // Text is assigned directly, not bound, which is why refreshes from the timer go
                // through the dispatcher.
                txtRoom.Text = cAgenda.meetingRoom.name;
                txtTitle.Text = cAgenda.title;

                txtSubtitle.Text = cAgenda.subtitle;
                txtDate.Text = cAgenda.agendaDateTime;

                // A null font cannot be set on a TextBlock, so the inherited font stays.
                if (fontFamily != null)
                {
                    txtRoom.FontFamily = fontFamily;
                    txtTitle.FontFamily = fontFamily;
                    txtSubtitle.FontFamily = fontFamily;
                    txtDate.FontFamily = fontFamily;
                }

                // The title uses the base size, and the date block uses the smaller
                // agendaFontSize.
                txtRoom.FontSize = roomFontSize;
                txtTitle.FontSize = baseFontSize;
                txtSubtitle.FontSize = subtitleFontSize;
                txtDate.FontSize = agendaFontSize;

                // An empty subtitle collapses its block so it takes no space; Visible must be set
                // back explicitly, because an earlier refresh may have collapsed it.
                if (cAgenda.subtitle == null || cAgenda.subtitle == "")
                {
                    txtSubtitle.Visibility = Visibility.Collapsed;
                }
                else
                {
                    txtSubtitle.Visibility = Visibility.Visible;
                }

                // The colours were stored with '#' by SetColor, so SetColor must have run before
                // the first refresh for these conversions to get strings.
                System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();

                txtRoom.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom(cAgenda.roomColor);
                txtRoom.Background = (System.Windows.Media.Brush)bc.ConvertFrom(cAgenda.roomBGColor);
                txtTitle.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom(cAgenda.titleColor);
                txtSubtitle.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom(cAgenda.subtitleColor);
                txtDate.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom(cAgenda.dateColor);


                // The room label is shown only when the agendas come from more than one room.
                txtRoom.Visibility = cAgenda.isMultipleRoom ? Visibility.Visible : Visibility.Collapsed;
                // Title and date are made visible again because the empty-list branch may have
                // collapsed them on an earlier refresh.
                txtTitle.Visibility = Visibility.Visible;
                txtDate.Visibility = Visibility.Visible;
            }
            else
            {
                // The old text stays in the blocks but hidden until an agenda is found again.
                txtRoom.Visibility = Visibility.Collapsed;
                txtTitle.Visibility = Visibility.Collapsed;
                txtSubtitle.Visibility = Visibility.Collapsed;
                txtDate.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns the sorted candidates of the last refresh; only the first of them reaches the
        /// text blocks.
        /// </summary>
        public List<MeetingRoomAgenda> MeetingRoomAgenda { get { return showingAgendas; } }


        /// <summary>
        /// CLR wrapper so handlers can be attached to ClickEvent from XAML or code.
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

        /// <summary>
        /// Called for every left-button release on the control, with no check on where the press
        /// began.
        /// </summary>
        private void OnClick()
        {
            RaiseClickEvent();
        }
    }
}
