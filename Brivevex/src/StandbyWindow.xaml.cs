/*
 * Shows the standby screen and opens a SignageWindow when the current time falls inside today's
 * configured standby span. The constructor parses the player's config JSON once into
 * playerConfigObject and starts a one-second timer. On ticks at second zero, _checkStandbyDuration
 * reads standby_policy and standby_duration and compares the current minute with the start and end
 * times. On a match it opens the signage window on the UI thread and closes this one. A right
 * click offers to exit, asking for the unlock passcode when the screen is locked.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brivevex.DialogBox;
using System;
using Brivevex.Models.Binding;
using System.Json;

namespace Brivevex
{
    /// <summary>
    /// Interaction logic for StandbyWindow.xaml
    /// </summary>
    public partial class StandbyWindow : Window
    {

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, so window
        /// work later goes through the Dispatcher.
        /// </summary>
        private System.Timers.Timer myTimer;

        /// <summary>
        /// Stays null when the config is absent or fails to parse, which turns the standby check
        /// off.
        /// </summary>
        private JsonObject playerConfigObject = null;

        public StandbyWindow()
        {

            this.InitializeComponent();

            // Reads BrivevexConfig.player, so the cached registration must be loaded before this
            // window is built.
            if (BrivevexConfig.player.config != null)
            {
                //Parse Player Configuration, this hold the settings of device.
                string configStr = BrivevexConfig.player.config.ToString().Replace("\\", "");

                try
                {
                    Console.WriteLine("PLAYER CONFIG STR: " + configStr);
                    // Backslashes were stripped above to undo escaped quotes; a result that is not
                    // a JSON object also leaves this null.
                    playerConfigObject = JsonValue.Parse(configStr) as JsonObject;
                    Console.WriteLine("PLAYER CONFIG FOUND");
                }
                catch (Exception exc)
                {
                    //Campaign JSON String is NULL
                    Console.WriteLine("PLAYER CONFIG NOT FOUND");
                }

            }

            myTimer = new System.Timers.Timer();
            myTimer.Elapsed += new ElapsedEventHandler(intervalCheck);
            // With a 1000 ms interval, setting Enabled starts the ticks right away.
            myTimer.Interval = 1000;
            myTimer.Enabled = true;

        }

        private void intervalCheck(object source, ElapsedEventArgs e)
        {

            // Only a tick landing on second 0 runs the check, so it happens about once a minute,
            // at the turn of the minute.
            int dtSecond = DateTime.Now.Second;

            if (dtSecond == 0)
            {
                //Check Standby Duration only if "standby_policy" & "standby_duration" exist.
                if (playerConfigObject != null && playerConfigObject["standby_policy"] != null && playerConfigObject["standby_duration"] != null)
                {
                    _checkStandbyDuration();
                }

            }

        }

        private void _checkStandbyDuration()
        {

            // disable ends the check here, all uses the all entry, and specific picks today's
            // three-letter key. Any other value leaves day_key null and returns below.
            if ((string)playerConfigObject["standby_policy"] == "disable")
            {
                return;
            }

            string day_key = null; //all, mon, tue, wed, thu, fri, sat, sun
            if ((string)playerConfigObject["standby_policy"] == "all")
            {
                day_key = "all";
            }
            else if ((string)playerConfigObject["standby_policy"] == "specific")
            {

                // DayOfWeek numbers Sunday as 0 through Saturday as 6; e.g. a Wednesday gives 3
                // and the key wed.
                int day_of_week = (int)DateTime.Now.DayOfWeek;

                if(day_of_week == 0)
                {
                    day_key = "sun";
                }
                else if (day_of_week == 1)
                {
                    day_key = "mon";
                }
                else if (day_of_week == 2)
                {
                    day_key = "tue";
                }
                else if (day_of_week == 3)
                {
                    day_key = "wed";
                }
                else if (day_of_week == 4)
                {
                    day_key = "thu";
                }
                else if (day_of_week == 5)
                {
                    day_key = "fri";
                }
                else if (day_of_week == 6)
                {
                    day_key = "sat";
                }

            }

            if (day_key == null || playerConfigObject["standby_duration"][day_key] == null)
            {
                return;
            }

            JsonObject standby_object = (JsonObject)playerConfigObject["standby_duration"][day_key];

            if (standby_object["start"] == null || standby_object["end"] == null)
            {
                return;
            }

            string dateTodayOnly = DateTime.Now.ToString("yyyy-MM-dd");
            DateTime dtDateOnly = System.DateTime.ParseExact(dateTodayOnly, "yyyy-MM-dd", null);


            string currTimeNow = DateTime.Now.ToString("HH:mm");
            // ParseExact with only a time fills in today's date, so this and the start and end
            // values compare on time of day alone.
            DateTime timeNowOnly = System.DateTime.ParseExact(currTimeNow, "HH:mm", null);
            
            string standByStartStr = (string)standby_object["start"];
            DateTime standByStartDT;
            try
            {

                // HH:mm needs two hour digits, so a value like 9:00 fails and is retried with
                // H:mm; any other form throws from the catch.
                standByStartDT = System.DateTime.ParseExact(standByStartStr, "HH:mm", null);

            }catch(Exception ex)
            {

                standByStartDT = System.DateTime.ParseExact(standByStartStr, "H:mm", null);

            }

            string standByEndStr = (string)standby_object["end"];
            DateTime standByEndDT;

            try
            {

                standByEndDT = System.DateTime.ParseExact(standByEndStr, "HH:mm", null);

            }catch(Exception ex)
            {

                standByEndDT = System.DateTime.ParseExact(standByEndStr, "H:mm", null);

            }

            // Both ends are inclusive: with start 09:00 and end 17:30, 17:30 matches and 17:31
            // does not.
            if (DateTime.Compare(timeNowOnly, standByStartDT) >= 0 && DateTime.Compare(timeNowOnly, standByEndDT) <= 0)
            {

                // Invoke runs the window work on the UI thread and blocks the timer thread until
                // it finishes.
                Application.Current.Dispatcher.Invoke((System.Action)(() =>
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    SignageWindow signageWindow = new SignageWindow();
                    // One that found files missing has already closed and opened a MainWindow.
                    if (!signageWindow.isOpeningMainWindow) signageWindow.Show();

                    this.Close();
                }));

                Console.WriteLine("ACTIVE ACTIVITY FIRED");

            }
            else
            {
                Console.WriteLine("NOT YET END OF STANDBY");
            }
        }

        private void mouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

            // At 0 the user may exit after a confirmation; otherwise the typed text must equal
            // unlock_screen_passcode exactly.
            if (BrivevexConfig.player.lock_screen_app == 0)
            {

                MessageBoxResult result = System.Windows.MessageBox.Show("Do you want to close this application?", "Exit an application", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Yes)
                {

                    System.Windows.Application.Current.Shutdown();

                }

            }
            else
            {

                MessageBoxInputDialog inputDialog = new MessageBoxInputDialog();
                inputDialog.Owner = this;
                if (inputDialog.ShowDialog() == true)
                {

                    if (inputDialog.ResponseText == BrivevexConfig.player.unlock_screen_passcode)
                    {
                        System.Windows.Application.Current.Shutdown();
                    }
                    else
                    {
                        MessageBox.Show("Mismatch unlock passcode!", "Warning");
                    }
                }

            }

        }

        /// <summary>
        /// Disposing stops further ticks, and setting the field to null makes a repeated call skip
        /// the dispose.
        /// </summary>
        private void RootWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (myTimer != null)
            {
                myTimer.Dispose();
                myTimer = null;
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
