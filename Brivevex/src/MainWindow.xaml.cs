/*
 * Startup window of a signage player. It registers the app to run at login, ends a duplicate
 * process and records the location, then either verifies the device with the server or loads the
 * campaign schedule. From the stored campaign JSON it works out which campaigns are current or
 * upcoming, gathers their resource files through ResourceFileHelper, and downloads the missing
 * ones one at a time, notifying the server before, between and after. The download steps share the
 * position index, the byte counters and a one-second timer that cancels a stalled transfer.
 * startSignage deletes cached files that are no longer active, opens SignageWindow and closes this
 * window, and many network failures retry by calling the same async void method again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Deployment.Application;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Brivevex.Models;
using Brivevex.Models.RESTResponse;
using Brivevex.Models.Binding;
using Brivevex.Helpers;
using System.Json;
using Newtonsoft.Json;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Win32;
using System.Security.Policy;
using System.Reflection;
using System.Net;
using System.Threading;
using System.Device.Location;
using System.Timers;

namespace Brivevex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Remote URLs still to fetch, in order; currentPositionFileDownloading indexes into it.
        /// Rebuilt in getCampaign, then replaced by the list that checkCampaignFiles gets back from
        /// the helper.
        /// </summary>
        private List<string> filesToDownload;
        /// <summary>
        /// Keys are the remote files of the collected campaigns, and only the keys are read here.
        /// startSignage deletes any cached file whose key is missing. The field stays null until
        /// getCampaign fills it, so an offline start skips that cleanup.
        /// </summary>
        private Dictionary<string, bool> dictActiveFiles;
        /// <summary>
        /// Maps a remote URL to the type label shown in the progress text. The progress handler
        /// indexes it directly with the URL taken from the WebClient query string.
        /// </summary>
        private Dictionary<string, string> dictTypeOfRemoteFiles;
        /// <summary>
        /// Campaign uuid to its file list, sent to the server with each download notification. Only
        /// the first list seen for a uuid is kept.
        /// </summary>
        private Dictionary<string, List<string>> dictCampaignFiles;
        /// <summary>
        /// Remote URL to the local file name inside LOCAL_DIRECTORY. Loaded at construction and
        /// reloaded at the start of each campaign pass.
        /// </summary>
        private Dictionary<string, string> dictCachedFile;
        /// <summary>
        /// Recreated for every file in downloadNextFile, and stopped either there or in
        /// startSignage.
        /// </summary>
        System.Timers.Timer downloadTimeoutCheckTimer;

        /// <summary>
        /// Kept in a field so the status handler can read its current position.
        /// </summary>
        private GeoCoordinateWatcher Watcher = null;

        /// <summary>
        /// Index into filesToDownload of the file being fetched, or -1 before the first one. Failed
        /// steps decrement it so that the increment in downloadNextFile retries the same index.
        /// </summary>
        private int currentPositionFileDownloading = -1;
        /// <summary>
        /// Bytes received so far for the current file, written by the progress handler on the UI
        /// thread.
        /// </summary>
        private double currentBytesReceivedProgress = 0;
        /// <summary>
        /// Byte count at the last change the timer saw. It is reset to -1, so the first tick counts
        /// as a change even at 0 bytes: -1 differs from 0, so it becomes 0 and the stall count
        /// stays 0.
        /// </summary>
        private double previousBytesReceivedProgress = 0;
        /// <summary>
        /// Consecutive one-second ticks without new bytes; when it reaches 60 the download is
        /// cancelled.
        /// </summary>
        private int numOfSecondDownloadStuckInSameProgress = 0;
        /// <summary>
        /// Number of startSignage calls on this window, used only in the log line.
        /// </summary>
        private int totalStart = 0;

        /// <summary>
        /// Startup steps run in order: config and cache list, geolocation, registry and path file,
        /// then the duplicate-process check. Failures in the registry block are only logged, and
        /// construction carries on.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            BrivevexConfig.initialApplication();
            dictCachedFile = BrivevexConfig.GetAllCachedResourceFiles();
            StartGeoWatcher();

            try
            {
                // Registers the app to run at startup and sets the browser emulation mode
                RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                Assembly CurAssembly = Assembly.GetExecutingAssembly();
                // FileMode.Create truncates, so the file in the user's Documents folder holds only
                // the latest executable path.
                FileStream fs = new FileStream(Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\BrivevexPath.txt", FileMode.Create, FileAccess.Write);
                StreamWriter m_streamWriter = new StreamWriter(fs);
                m_streamWriter.Write(CurAssembly.Location);
                m_streamWriter.Close();
                // The value name is the assembly name, so each start overwrites the same Run entry
                // instead of adding another one.
                rk.SetValue(CurAssembly.GetName().Name, CurAssembly.Location);
                rk.Close();

                // CreateSubKey opens this key for writing, and creates it on a profile that lacks
                // it.
                RegistryKey re = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION");
                object myObject = re.GetValue("Brivevex.exe");
                // An existing value is left as it is; the DWord is written only when the name is
                // absent.
                if (myObject == null)
                {
                    re.SetValue("Brivevex.exe", 11000, RegistryValueKind.DWord);
                }
                re.Close();
            }
            catch (Exception ex)
            {
                // Any exception here, for example a denied registry write, skips the rest of this
                // block. The duplicate-process check below still runs.
                Console.WriteLine("EXCEPTION ASSEMBLY: " + ex.Message.ToString());
            }

            // When more than one process is named "brivevex", the one with the earliest StartTime
            // is killed. Index 0 is the starting candidate, and only a strictly earlier start
            // replaces it.
            Process[] brivevexProcesses = Process.GetProcessesByName("brivevex");
            if (brivevexProcesses.Length > 1)
            {
                int kill_index = 0;
                DateTime procStartTime = brivevexProcesses[0].StartTime;
                // Example: with start times 10:00, 10:05 and 09:58 at indexes 0, 1 and 2, index 2
                // replaces index 0 and is killed. The process running this constructor is among
                // the candidates.
                for (int i = 1; i < brivevexProcesses.Length; i++)
                {
                    if (procStartTime > brivevexProcesses[i].StartTime)
                    {
                        kill_index = i;
                        procStartTime = brivevexProcesses[i].StartTime;
                    }
                }
                brivevexProcesses[kill_index].Kill();
            }
        }

        /// <summary>
        /// Only StatusChanged is subscribed, so the location is read when the status changes to
        /// Ready, not on every position update.
        /// </summary>
        private void StartGeoWatcher()
        {
            Watcher = new GeoCoordinateWatcher();
            Watcher.StatusChanged += Watcher_StatusChanged;
            Watcher.Start();
        }

        /// <summary>
        /// Raised when watcher state changes. Stores the current location when the watcher is ready.
        /// </summary>
        private void Watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            if (e.Status == GeoPositionStatus.Ready)
            {
                // Ready can still carry an unknown location. In that case the values stored
                // earlier in BrivevexConfig are kept.
                if (!Watcher.Position.Location.IsUnknown)
                {
                    GeoCoordinate coord = Watcher.Position.Location;
                    // Coordinates are formatted with ToString, which uses the current culture.
                    BrivevexConfig.geoLatitude = coord.Latitude.ToString();
                    BrivevexConfig.geoLongitude = coord.Longitude.ToString();
                    // Local time on a 24-hour clock, in the same pattern the schedule parsing uses
                    // for dates.
                    BrivevexConfig.geoLastUpdated = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
        }

        /// <summary>
        /// Registration path for hosts other than the cloud host. A usable reply with success
        /// status saves the business, player, package and token, then moves on to getCampaign. A
        /// rejected MAC shows the server's detail plus this machine's address and offers retry or
        /// shutdown. A failed request offers retry, and otherwise falls back to the verify panel.
        /// </summary>
        private async void verifyMACAddress()
        {
            loadingIndicator.Visibility = Visibility.Visible;
            var restTask = CoreModel.verifyMACAddress();
            var response = await restTask;
            // A response is usable only if the task did not fault, Data parsed and the status is
            // HTTP 200. Anything else is treated as a wrong server address or a network problem.
            if (!restTask.IsFaulted && restTask.Exception == null && response.Data != null && response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                DeviceVerificationResp deviceVerificationResp = response.Data;
                loadingIndicator.Visibility = Visibility.Hidden;
                if (deviceVerificationResp.status == BrivevexConfig.SUCCESS_STATUS_CODE)
                {
                    Console.WriteLine("BUSINESS STRING: " + JsonConvert.SerializeObject(deviceVerificationResp.data.business));
                    Console.WriteLine("BUSINESS UUID: " + deviceVerificationResp.data.business.uuid);

                    BrivevexConfig.saveDeviceVerificationInfo(deviceVerificationResp.data.business, deviceVerificationResp.data.player, deviceVerificationResp.data.package, deviceVerificationResp.data.access_token);

                    Console.WriteLine("AFTER SAVED");

                    getCampaign();
                }
                else
                {
                    // The Ethernet address is used unless it is the empty string, in which case
                    // the wireless address is shown instead.
                    string currentMacAddress = DeviceInfoHelper.GetEthernetPhysicalAddress().Equals("") ? DeviceInfoHelper.GetWirelessPhysicalAddress() : DeviceInfoHelper.GetEthernetPhysicalAddress();
                    MessageBoxResult msgResult = System.Windows.MessageBox.Show(deviceVerificationResp.error.detail + "\n\nAnd please recheck your MAC Address with following: " + currentMacAddress + "\n\nDo you want to retry?", "Warning!", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                    if (msgResult == MessageBoxResult.OK)
                    {
                        // A retry is a fresh call of this async void method, and the return ends
                        // the current one.
                        verifyMACAddress();
                        return;
                    }
                    else
                    {
                        Application.Current.Shutdown();
                    }
                }
            }
            else
            {
                MessageBoxResult rsltMessageBox = System.Windows.MessageBox.Show("You may set the wrong server IP / URL! Or it may because your network connection!\n\nDo you want to retry?", "Warning!", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                if (rsltMessageBox == MessageBoxResult.OK)
                {
                    verifyMACAddress();
                    return;
                }
                else
                {
                    // Shows the panel with only the verify button and the ID box hidden.
                    // verifyDeviceID_Click calls getDeviceID when that box is empty.
                    gridDeviceIDVerification.Visibility = Visibility.Visible;
                    txtDeviceID.Visibility = Visibility.Collapsed;
                    btnGetDeviceID.Visibility = Visibility.Collapsed;
                    btnVerifyDeviceID.Visibility = Visibility.Visible;

                    loadingIndicator.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Sends the typed device ID and handles success the same way as MAC verification. A
        /// rejected ID only shows the server's detail, so the user can edit the box and try again.
        /// After a failed request, Cancel leaves the screen as it is and the loading indicator
        /// stays visible.
        /// </summary>
        private async void verifyDeviceID()
        {
            loadingIndicator.Visibility = Visibility.Visible;
            var restTask = CoreModel.verifyDeviceID(txtDeviceID.Text);
            var response = await restTask;
            if (!restTask.IsFaulted && restTask.Exception == null && response.Data != null && response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                DeviceVerificationResp deviceVerificationResp = response.Data;
                // The indicator is hidden only after a usable response arrives.
                loadingIndicator.Visibility = Visibility.Hidden;
                if (deviceVerificationResp.status == BrivevexConfig.SUCCESS_STATUS_CODE)
                {
                    Console.WriteLine("BUSINESS STRING: " + JsonConvert.SerializeObject(deviceVerificationResp.data.business));
                    Console.WriteLine("BUSINESS UUID: " + deviceVerificationResp.data.business.uuid);

                    BrivevexConfig.saveDeviceVerificationInfo(deviceVerificationResp.data.business, deviceVerificationResp.data.player, deviceVerificationResp.data.package, deviceVerificationResp.data.access_token);

                    Console.WriteLine("AFTER SAVED");

                    getCampaign();
                }
                else
                {
                    System.Windows.MessageBox.Show(deviceVerificationResp.error.detail, "Warning!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else
            {
                MessageBoxResult rsltMessageBox = System.Windows.MessageBox.Show("Please check your internet connection!\nDo you want to retry?", "Warning!", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                if (rsltMessageBox == MessageBoxResult.OK)
                {
                    verifyDeviceID();
                    return;
                }
            }
        }

        /// <summary>
        /// Starts registration. Any host other than the cloud host is sent to MAC verification
        /// instead. Otherwise the server's device ID is placed in the box and the verify button is
        /// shown. When the license is marked embedded, verification starts at once without waiting
        /// for a click.
        /// </summary>
        private async void getDeviceID()
        {
            if (BrivevexConfig.API_HOSTNAME != BrivevexConfig.API_HOSTNAME_CLOUD)
            {
                Console.WriteLine("VERIFY MAC");
                verifyMACAddress();
                return;
            }


            var restTask = CoreModel.getDeviceID();
            var response = await restTask;
            if (!restTask.IsFaulted && restTask.Exception == null && response.Data != null && response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                DeviceRegistrationResp deviceRegistrationResp = response.Data;
                loadingIndicator.Visibility = Visibility.Hidden;
                if (deviceRegistrationResp.status == BrivevexConfig.SUCCESS_STATUS_CODE)
                {
                    gridDeviceIDVerification.Visibility = Visibility.Visible;
                    txtDeviceID.Visibility = Visibility.Visible;
                    btnGetDeviceID.Visibility = Visibility.Collapsed;
                    btnVerifyDeviceID.Visibility = Visibility.Visible;
                    txtDeviceID.Text = deviceRegistrationResp.data.device_id;
                    Console.WriteLine("RESPONSE: " + deviceRegistrationResp.data.device_id);

                    if (deviceRegistrationResp.data.is_embedded_license == 1)
                    {
                        // The click handler reads neither argument. With the box just filled, the
                        // call goes on to verifyDeviceID, unless the server sent an empty ID.
                        verifyDeviceID_Click(null, null);
                    }
                }
                else
                {
                    // The box offers only OK, so closing it returns OK and the request is
                    // repeated.
                    MessageBoxResult rsltMessageBox = System.Windows.MessageBox.Show(deviceRegistrationResp.error.detail + "\nDo you want to retry?", "Warning!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    if (rsltMessageBox == MessageBoxResult.OK)
                    {
                        getDeviceID();
                    }
                }
            }
            else
            {
                MessageBoxResult rsltMessageBox = System.Windows.MessageBox.Show("Please check your internet connection!\nDo you want to retry?", "Warning!", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                if (rsltMessageBox == MessageBoxResult.OK)
                {
                    getDeviceID();
                    return;
                }
                else
                {
                    // On Cancel, only the get-ID button is shown so that the user can start again
                    // by hand.
                    gridDeviceIDVerification.Visibility = Visibility.Visible;
                    txtDeviceID.Visibility = Visibility.Collapsed;
                    btnGetDeviceID.Visibility = Visibility.Visible;
                    btnVerifyDeviceID.Visibility = Visibility.Collapsed;

                    loadingIndicator.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Fetches campaign data, then reads the campaign JSON from
        /// BrivevexConfig.CURRENT_CAMPAIGN_DATA rather than from the response. Checks run in a
        /// fixed order: an error with no stored data, then specific error codes, then the offline
        /// or "0001" fallback, then the hostname-editing check, and finally download planning. An
        /// error with any other code falls through to the planning.
        /// </summary>
        private async void getCampaign()
        {
            var restTask = Player.checkCampaign(null);
            var response = await restTask;

            // With an error and no stored campaign there is nothing to play, so the only path is
            // to ask again. The OK-only box makes the retry unconditional.
            if (response.error != null && (BrivevexConfig.CURRENT_CAMPAIGN_DATA == "" || BrivevexConfig.CURRENT_CAMPAIGN_DATA == null))
            {
                MessageBoxResult rsltMessageBox = System.Windows.MessageBox.Show(response.error.detail + "\nDo you want to retry?", "Warning!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                if (rsltMessageBox == MessageBoxResult.OK)
                {
                    getCampaign();
                }
                return;
            }

            if (response.error != null)
            {
                // An expiration error ends the application once the message is acknowledged.
                if (response.error.code == BrivevexConfig.SERVER_ERROR.ERROR_EXPIRATION_CODE)
                {
                    MessageBoxResult rsltMessageBox = System.Windows.MessageBox.Show(response.error.detail, "Warning!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    if (rsltMessageBox == MessageBoxResult.OK)
                    {
                        Application.Current.Shutdown();
                    }
                    return;
                }

                if (response.error.code == BrivevexConfig.SERVER_ERROR.ERROR_INVALID_SESSION || response.error.code == BrivevexConfig.SERVER_ERROR.ERROR_DEVICE_NOT_YET_REGISTER)
                {
                    MessageBoxResult rsltMessageBox = System.Windows.MessageBox.Show(response.error.detail, "Warning!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    if (rsltMessageBox == MessageBoxResult.OK)
                    {
                        // Clears every cached value, shows the loading view and restarts
                        // registration from getDeviceID.
                        BrivevexConfig.clearAllCached();
                        gridDownloadInfo.Visibility = Visibility.Collapsed;
                        loadingIndicator.Visibility = Visibility.Visible;
                        gridDeviceIDVerification.Visibility = Visibility.Collapsed;
                        getDeviceID();
                    }
                    return;
                }

                if (response.error.code == BrivevexConfig.SERVER_ERROR.ERROR_CAMPAIGN_NOT_SETTED)
                {
                    MessageBoxResult rsltMessageBox = System.Windows.MessageBox.Show(response.error.detail, "Warning!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    if (rsltMessageBox == MessageBoxResult.OK)
                    {
                        getCampaign();
                    }
                    return;
                }
            }

            // Entered when offline or when the error code is "0001". Signage then starts from the
            // stored data without downloading anything, unless the hostname is being edited.
            if (!BrivevexConfig.IsConnectingToInternet() || (response.error != null && response.error.code == "0001"))
            {
                // response.error is null when the branch was entered only because there is no
                // internet connection.
                Console.WriteLine("ERROR MESSAGE: " + response.error?.detail);
                Console.WriteLine("2 CAMPAIGN DATA: " + BrivevexConfig.CURRENT_CAMPAIGN_DATA);

                if (BrivevexConfig.editingHostname)
                {
                    showHostnameSetting();
                    return;
                }
                startSignage();
                return;
            }

            if (BrivevexConfig.editingHostname)
            {
                showHostnameSetting();
                return;
            }

            // Runs before parsing, so a permanent campaign that has already started has already
            // replaced data.campaign in the stored JSON parsed next.
            checkAdvancedPermanentCampaign();

            JsonObject campaignDataJsonObject = JsonValue.Parse(BrivevexConfig.CURRENT_CAMPAIGN_DATA) as JsonObject;
            // Without a default campaign nothing is collected, and after the message the window
            // stays on its current view.
            if (!campaignDataJsonObject["data"].ContainsKey("campaign"))
            {
                System.Windows.MessageBox.Show("It seems you don't yet assign any default campaign for this player! Please go back to the back office and assign it", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Fresh collections for each pass. The cache list is reloaded, so entries added by
            // earlier downloads in this run count as cached.
            filesToDownload = new List<string>();
            dictActiveFiles = new Dictionary<string, bool>();
            dictCampaignFiles = new Dictionary<string, List<string>>();
            dictTypeOfRemoteFiles = new Dictionary<string, string>();
            dictCachedFile = BrivevexConfig.GetAllCachedResourceFiles();

            // The default campaign gets true, like campaigns running right now. Future or off-day
            // campaigns get false, and the helper decides what that flag changes.
            collectCampaignResourceFiles(campaignDataJsonObject["data"]["campaign"] as JsonObject, true);

            string strCurrentDate = DateTime.Now.Date.ToString("yyyy-MM-dd", new System.Globalization.CultureInfo("en-GB"));
            // Formatting and reparsing yields today's date at midnight, so it can be compared with
            // the parsed start and end dates.
            DateTime objCurrentDate = DateTime.ParseExact(strCurrentDate, "yyyy-MM-dd", new System.Globalization.CultureInfo("en-GB"));

            string strCurrentTime = DateTime.Now.ToString("HH:mm");
            // ParseExact with only a time fills in today's date, and so do the start and end times
            // below, so their comparison is by time of day. Seconds are dropped, so 14:30:59
            // compares equal to 14:30.
            DateTime objCurrentTime = DateTime.ParseExact(strCurrentTime, "HH:mm", new System.Globalization.CultureInfo("en-GB"));

            int totalRepeatingCampaign = campaignDataJsonObject["data"]["repeating_campaigns"].Count;

            for (int currentRepeatingCampaign = 0; currentRepeatingCampaign < totalRepeatingCampaign; currentRepeatingCampaign++)
            {
                string strStartDate = campaignDataJsonObject["data"]["repeating_campaigns"][currentRepeatingCampaign]["startdate"];
                DateTime objStartDate = DateTime.ParseExact(strStartDate, "yyyy-MM-dd", new System.Globalization.CultureInfo("en-GB"));

                string strEndDate = campaignDataJsonObject["data"]["repeating_campaigns"][currentRepeatingCampaign]["enddate"];
                DateTime objEndDate = DateTime.ParseExact(strEndDate, "yyyy-MM-dd", new System.Globalization.CultureInfo("en-GB"));

                string strStartTime = campaignDataJsonObject["data"]["repeating_campaigns"][currentRepeatingCampaign]["starttime"];
                DateTime objStartTime = DateTime.ParseExact(strStartTime, "HH:mm", new System.Globalization.CultureInfo("en-GB"));

                string strEndTime = campaignDataJsonObject["data"]["repeating_campaigns"][currentRepeatingCampaign]["endtime"];
                DateTime objEndTime = DateTime.ParseExact(strEndTime, "HH:mm", new System.Globalization.CultureInfo("en-GB"));

                // DayOfWeek cast to int runs from Sunday as 0 to Saturday as 6.
                int currentDOW = (int)DateTime.Now.DayOfWeek;

                JsonObject targetCampaign = campaignDataJsonObject["data"]["repeating_campaigns"][currentRepeatingCampaign]["campaign"] as JsonObject;

                // The date range includes both ends: a campaign ending today is still checked
                // against its time window.
                if (DateTime.Compare(objCurrentDate, objStartDate) >= 0 && DateTime.Compare(objCurrentDate, objEndDate) <= 0)
                {
                    if ((string)campaignDataJsonObject["data"]["repeating_campaigns"][currentRepeatingCampaign]["type"] == "weekly")
                    {
                        // The day digit is searched for as a substring. On a Wednesday (3),
                        // "1,3,5" matches; "1,5" does not, so the campaign is collected with false
                        // and the time check is skipped.
                        if (campaignDataJsonObject["data"]["repeating_campaigns"][currentRepeatingCampaign]["dow_string"].ToString().IndexOf(currentDOW.ToString()) <= -1)
                        {
                            collectCampaignResourceFiles(targetCampaign, false);
                            continue;
                        }
                    }

                    // Both ends are included: for 09:00 to 17:00, 17:00 counts as active and 17:01
                    // does not.
                    if (DateTime.Compare(objCurrentTime, objStartTime) >= 0 && DateTime.Compare(objCurrentTime, objEndTime) <= 0)
                    {
                        collectCampaignResourceFiles(targetCampaign, true);
                    }
                    else
                    {
                        collectCampaignResourceFiles(targetCampaign, false);
                    }
                }
                else if (DateTime.Compare(objCurrentDate, objStartDate) < 0)
                {
                    collectCampaignResourceFiles(targetCampaign, false);
                }
            }

            int totalScheduleCampaign = campaignDataJsonObject["data"]["advance_and_schedule_campaigns"].Count;

            for (int currentScheduleCampaign = 0; currentScheduleCampaign < totalScheduleCampaign; currentScheduleCampaign++)
            {
                // Permanent entries are handled by checkAdvancedPermanentCampaign instead.
                if ((int)campaignDataJsonObject["data"]["advance_and_schedule_campaigns"][currentScheduleCampaign]["is_permanent"] != 1)
                {
                    DateTime objCurrentDateTime = DateTime.Now;

                    // Date and time are joined with a space to match the "yyyy-MM-dd HH:mm"
                    // pattern.
                    string strStartDatetime = campaignDataJsonObject["data"]["advance_and_schedule_campaigns"][currentScheduleCampaign]["startdate"] + " " + campaignDataJsonObject["data"]["advance_and_schedule_campaigns"][currentScheduleCampaign]["starttime"];
                    DateTime objStartDatetime = DateTime.ParseExact(strStartDatetime, "yyyy-MM-dd HH:mm", new System.Globalization.CultureInfo("en-GB"));

                    string strEndDatetime = campaignDataJsonObject["data"]["advance_and_schedule_campaigns"][currentScheduleCampaign]["enddate"] + " " + campaignDataJsonObject["data"]["advance_and_schedule_campaigns"][currentScheduleCampaign]["endtime"];
                    DateTime objEndDatetime = DateTime.ParseExact(strEndDatetime, "yyyy-MM-dd HH:mm", new System.Globalization.CultureInfo("en-GB"));

                    JsonObject targetCampaign = campaignDataJsonObject["data"]["advance_and_schedule_campaigns"][currentScheduleCampaign]["campaign"] as JsonObject;

                    // Full date-time comparison, so a schedule from 22:00 one day to 02:00 the
                    // next is active across midnight.
                    if (DateTime.Compare(objCurrentDateTime, objStartDatetime) >= 0 && DateTime.Compare(objCurrentDateTime, objEndDatetime) <= 0)
                    {
                        collectCampaignResourceFiles(targetCampaign, true);
                    }
                    else if (DateTime.Compare(objCurrentDateTime, objStartDatetime) < 0)
                    {
                        collectCampaignResourceFiles(targetCampaign, false);
                    }
                }
            }

            // An empty list means nothing is missing, and signage starts at once.
            if (filesToDownload.Count <= 0)
            {
                Console.WriteLine("3 CAMPAIGN DATA: " + BrivevexConfig.CURRENT_CAMPAIGN_DATA);
                startSignage();
            }
            else
            {
                gridDownloadInfo.Visibility = Visibility.Visible;
                // Swaps the device panel for the progress panel before the download loop begins.
                gridDeviceID.Visibility = Visibility.Hidden;
                startDownloadFile();
            }
        }

        /// <summary>
        /// Resets the position to -1 so that the first downloadNextFile works on index 0, and only
        /// after the server accepts the start notice. On error it calls itself again at once.
        /// </summary>
        private async void startDownloadFile()
        {
            Console.WriteLine("START DOWNLOADING FILE...");
            currentPositionFileDownloading = -1;
            lblDownload.Content = "Notifying server to start download";
            var error = await Player.notifyStartDownloadCampaign(dictCampaignFiles);
            if (error != null)
            {
                lblDownload.Content = "Failed to connect server, retrying";
                startDownloadFile();
                return;
            }
            downloadNextFile();
        }

        /// <summary>
        /// One step of the sequential download loop. It resets the stall counters, stops the
        /// previous timer, and finishes once the index passes the end. Otherwise it advances,
        /// notifies the server and starts an async download into LOCAL_DIRECTORY under the remote
        /// file name. The completion handler calls this method again, which closes the loop.
        /// </summary>
        private async void downloadNextFile()
        {
            currentBytesReceivedProgress = 0;
            previousBytesReceivedProgress = -1;
            numOfSecondDownloadStuckInSameProgress = 0;

            // Stopping the previous file's timer before a new one is created leaves one watchdog
            // ticking at a time.
            if (downloadTimeoutCheckTimer != null)
            {
                downloadTimeoutCheckTimer.Stop();
                downloadTimeoutCheckTimer.Dispose();
                downloadTimeoutCheckTimer.Enabled = false;
            }

            // Example: with 3 files, once index 2 completes, 2 + 1 >= 3 and finishDownload runs.
            if (currentPositionFileDownloading + 1 >= filesToDownload.Count)
            {
                finishDownload();
                return;
            }
            currentPositionFileDownloading++;

            lblDownload.Content = "Notifying server to downloading next file";
            var error = await Player.notifyDownloadingFileInCampaign(dictCampaignFiles);
            if (error != null)
            {
                // Code "0001" drops the remaining downloads and starts signage with whatever is
                // cached.
                if(error.code == "0001")
                {
                    startSignage();
                    return;
                }

                lblDownload.Content = "Failed to connect server, retrying";
                // The decrement undoes the increment above, so the retry targets the same file.
                currentPositionFileDownloading--;
                downloadNextFile();
                return;
            }

            using (WebClient myWebClient = new WebClient())
            {
                // Sets TLS 1.2 process-wide for connections made after this point.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                string localFilename = BrivevexConfig.LOCAL_DIRECTORY + Path.GetFileName(filesToDownload[currentPositionFileDownloading]);

                // The handlers read the position and URL back from the sending WebClient.
                // WebClient also appends these pairs to the request URL as a query string.
                myWebClient.QueryString.Add("position", currentPositionFileDownloading.ToString());
                myWebClient.QueryString.Add("remote_url", filesToDownload[currentPositionFileDownloading]);
                myWebClient.QueryString.Add("filename", Path.GetFileName(filesToDownload[currentPositionFileDownloading]));

                Console.WriteLine("REFRESH DOWNLOAD FIRED");
                myWebClient.DownloadFileCompleted += DownloadFileCompleted_Handler;
                myWebClient.DownloadProgressChanged += DownloadFileProgressChanged_Handler;

                downloadTimeoutCheckTimer = new System.Timers.Timer();
                // Runs on a thread-pool thread every second. The byte counts are written on the UI
                // thread, so the check runs there too.
                ElapsedEventHandler handler = (source, e) => this.Dispatcher.Invoke((Action)(() =>
                {
                    if (previousBytesReceivedProgress == currentBytesReceivedProgress)
                    {
                        numOfSecondDownloadStuckInSameProgress++;
                    }
                    else
                    {
                        previousBytesReceivedProgress = currentBytesReceivedProgress;
                        numOfSecondDownloadStuckInSameProgress = 0;
                    }

                    // Fires only at exactly 60, which is once per file. The cancelled download
                    // then reaches the completion handler, which retries the same file.
                    if (numOfSecondDownloadStuckInSameProgress == 60)
                    {
                        myWebClient.CancelAsync();
                    }

                    Console.WriteLine("PREVIOUS PROGRESS: " + previousBytesReceivedProgress + ", CURRENT: " + currentBytesReceivedProgress + ", NUM OF STUCK: " + numOfSecondDownloadStuckInSameProgress);
                }));
                downloadTimeoutCheckTimer.Elapsed += handler;
                downloadTimeoutCheckTimer.Interval = 1000; // in miliseconds
                downloadTimeoutCheckTimer.Enabled = true;
                downloadTimeoutCheckTimer.Start();

                myWebClient.DownloadFileAsync(new Uri(filesToDownload[currentPositionFileDownloading]), localFilename);
            }
        }

        /// <summary>
        /// The label shows a 1-based position, so index 0 appears as "file 1 / N". Work is
        /// marshalled to the UI thread, where the stall timer also reads the byte count.
        /// </summary>
        private void DownloadFileProgressChanged_Handler(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            WebClient myWebClient = (WebClient)sender;
            int position = int.Parse(myWebClient.QueryString["position"]);
            position++;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                lblDownload.Content = "Downloading " + this.dictTypeOfRemoteFiles[myWebClient.QueryString["remote_url"]] + " file " + position.ToString() + " / " + filesToDownload.Count.ToString() + " files";
                // Feeds the stall check: any change resets its tick count.
                currentBytesReceivedProgress = e.BytesReceived;
                lblDownloadByteStatus.Content = UtilityHelper.FormatBytes(e.BytesReceived) + " of " + UtilityHelper.FormatBytes(e.TotalBytesToReceive);

                progressBarDownloading.Value = e.ProgressPercentage;
            }));
        }

        /// <summary>
        /// The position comes from the sender's query string, not from the shared index.
        /// </summary>
        private void DownloadFileCompleted_Handler(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            WebClient myWebClient = (WebClient)sender;
            int position = int.Parse(myWebClient.QueryString["position"]);

            Console.WriteLine("COMPLETED DOWNLOAD HANDLER");
            string filePath = BrivevexConfig.LOCAL_DIRECTORY + Path.GetFileName(filesToDownload[position]);

            // A cancellation by the stall watchdog or any error deletes the partial file. The
            // index is then decremented so that downloadNextFile fetches the same file again.
            if (e.Cancelled == true || e.Error != null)
            {
                Console.WriteLine("DOWNLOAD FAILED");
                myWebClient.CancelAsync();
                try
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
                catch (IOException ioError)
                {
                    // If the delete fails, only the message is logged; the retry still goes ahead.
                    Console.WriteLine(ioError.ToString());
                }

                currentPositionFileDownloading--;
                downloadNextFile();

                return; // Exit method
            }

            // The file is renamed to 15 random characters plus the original extension, for example
            // "clip.mp4" becomes a random name ending in ".mp4". The cache maps the remote URL to
            // that name, so two URLs ending in the same file name end up as separate files.
            string renameTo = UtilityHelper.RandomString(15) + Path.GetExtension(filesToDownload[position]);
            File.Move(filePath, BrivevexConfig.LOCAL_DIRECTORY + renameTo);
            BrivevexConfig.addNewDownloadCache(filesToDownload[position], renameTo);

            downloadNextFile();
        }

        /// <summary>
        /// Sends the finish notice and repeats it until it succeeds, then starts signage.
        /// </summary>
        private async void finishDownload()
        {
            lblDownload.Content = "Notifying server to finishing download task";

            var error = await Player.notifyFinishDownloadCampaign(dictCampaignFiles);
            if (error != null)
            {
                lblDownload.Content = "Failed to connect server, retrying";
                finishDownload();
                return;
            }

            lblDownload.Content = "Download completed! Starting signage";
            Console.WriteLine("4 CAMPAIGN DATA: " + BrivevexConfig.CURRENT_CAMPAIGN_DATA);
            startSignage();
        }

        /// <summary>
        /// Clears the hostname-editing flag and stops the download timer. It then deletes cached
        /// files that no collected campaign uses, opens SignageWindow and closes this window. An
        /// InvalidOperationException from that step makes it call itself again.
        /// </summary>
        private void startSignage()
        {
            BrivevexConfig.editingHostname = false;

            if (downloadTimeoutCheckTimer != null)
            {
                downloadTimeoutCheckTimer.Stop();
                downloadTimeoutCheckTimer.Dispose();
                downloadTimeoutCheckTimer.Enabled = false;
            }

            totalStart++;
            Console.WriteLine("START SIGNAGE: " + totalStart.ToString());
            GC.Collect();
            GC.WaitForPendingFinalizers();

            // dictActiveFiles is still null when signage starts without a campaign pass, such as
            // an offline start, so no file is deleted then.
            if (dictCachedFile != null && dictActiveFiles != null)
            {
                foreach (KeyValuePair<string, string> entry in dictCachedFile)
                {
                    string filePath = BrivevexConfig.LOCAL_DIRECTORY + entry.Value;
                    // Example: the cache holds URLs A and B but only A is active, so B's local
                    // file and its cache entry are removed.
                    if (!dictActiveFiles.ContainsKey(entry.Key))
                    {
                        try
                        {
                            if (File.Exists(filePath))
                            {
                                File.Delete(filePath);
                            }
                            BrivevexConfig.DeleteDownloadCache(entry.Key);
                        }
                        catch (IOException ioError)
                        {
                            Console.WriteLine(ioError.ToString());
                        }
                    }
                }
            }
            
            try
            {
                SignageWindow signage = new SignageWindow();
                // A signage window that found files missing has already closed itself and opened
                // a new MainWindow.
                if (!signage.isOpeningMainWindow) signage.Show();
                Close();
            }
            catch (InvalidOperationException ioError)
            {
                Console.WriteLine("ERROR: " + ioError.Message);
                startSignage();
            }
        }

        /// <summary>
        /// True when the remote URL has an entry in the cache list loaded last.
        /// </summary>
        private Boolean isExistsInCache(string remoteFile)
        {
            if (dictCachedFile.ContainsKey(remoteFile))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The campaign and each entry of its link_campaigns array are checked in order with the
        /// same flag, each through checkCampaignFiles.
        /// </summary>
        private void collectCampaignResourceFiles(JsonObject mainCampaign, Boolean isForceDownload = false)
        {
            List<JsonObject> campaignList = new List<JsonObject>();
            campaignList.Add(mainCampaign);

            if (mainCampaign.ContainsKey("link_campaigns"))
            {
                for (int campaignCount = 0; campaignCount < mainCampaign["link_campaigns"].Count; campaignCount++)
                {
                    campaignList.Add(mainCampaign["link_campaigns"][campaignCount] as JsonObject);
                }
            }

            var campaignArray = campaignList.ToArray();
            for (int campaignArrayCount = 0; campaignArrayCount < campaignArray.Length; campaignArrayCount++)
            {
                checkCampaignFiles(campaignArray[campaignArrayCount], isForceDownload);
            }
        }

        /// <summary>
        /// Looks at the first advance entry with is_permanent equal to 1. If its start has passed
        /// and its campaign text differs from data.campaign, it replaces data.campaign and saves
        /// the JSON back to BrivevexConfig. It returns after that first permanent entry whether or
        /// not it has started, so later permanent entries are not examined.
        /// </summary>
        private void checkAdvancedPermanentCampaign()
        {
            JsonObject mainCampaign = null;
            JsonObject permanentCampaign = null;

            JsonObject campaignDataJsonObject = JsonValue.Parse(BrivevexConfig.CURRENT_CAMPAIGN_DATA) as JsonObject;

            int totalScheduleCampaign = campaignDataJsonObject["data"]["advance_and_schedule_campaigns"].Count;

            for (int currentScheduleCampaign = 0; currentScheduleCampaign < totalScheduleCampaign; currentScheduleCampaign++)
            {
                if ((int)campaignDataJsonObject["data"]["advance_and_schedule_campaigns"][currentScheduleCampaign]["is_permanent"] == 1)
                {
                    DateTime objCurrentDateTime = DateTime.Now;

                    string strStartDatetime = campaignDataJsonObject["data"]["advance_and_schedule_campaigns"][currentScheduleCampaign]["startdate"] + " " + campaignDataJsonObject["data"]["advance_and_schedule_campaigns"][currentScheduleCampaign]["starttime"];
                    DateTime objStartDatetime = DateTime.ParseExact(strStartDatetime, "yyyy-MM-dd HH:mm", new System.Globalization.CultureInfo("en-GB"));

                    if (DateTime.Compare(objCurrentDateTime, objStartDatetime) >= 0)
                    {
                        mainCampaign = campaignDataJsonObject["data"]["campaign"] as JsonObject;
                        permanentCampaign = campaignDataJsonObject["data"]["advance_and_schedule_campaigns"][currentScheduleCampaign]["campaign"] as JsonObject;

                        // Compares serialized JSON text, so the stored data is rewritten only when
                        // the text differs.
                        if (mainCampaign.ToString() != permanentCampaign.ToString())
                        {
                            campaignDataJsonObject["data"]["campaign"] = permanentCampaign;
                            BrivevexConfig.updateCampaignData(campaignDataJsonObject.ToString());
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Decides the first step after load. A saved business, player and non-empty token lead to
        /// campaigns when online, or straight to signage from stored data when offline. Anything
        /// else starts registration.
        /// </summary>
        private void rootWindow_Loaded(object sender, RoutedEventArgs e)
        {
            gridDownloadInfo.Visibility = Visibility.Collapsed;
            loadingIndicator.Visibility = Visibility.Visible;
            gridDeviceIDVerification.Visibility = Visibility.Collapsed;

            if (BrivevexConfig.business != null && BrivevexConfig.player != null && BrivevexConfig.ACCESS_TOKEN != "")
            {
                if (BrivevexConfig.IsConnectingToInternet())
                {
                    Console.WriteLine("CONNECTED TO INTERNET");
                    getCampaign();
                }
                else
                {
                    Console.WriteLine("NOT CONNECTED TO INTERNET");
                    Console.WriteLine("1 CAMPAIGN DATA: " + BrivevexConfig.CURRENT_CAMPAIGN_DATA);
                    startSignage();
                }
            }
            else
            {
                getDeviceID();
            }
        }

        /// <summary>
        /// An empty box means there is no ID yet, so one is requested; otherwise the typed ID is
        /// verified.
        /// </summary>
        private void verifyDeviceID_Click(object sender, RoutedEventArgs e)
        {
            if (txtDeviceID.Text == "")
            {
                getDeviceID();
            }
            else
                verifyDeviceID();
        }

        private void DoSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Asks before shutting down the whole application.
        /// </summary>
        private void mouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            MessageBoxResult msgResult = System.Windows.MessageBox.Show("Do you want to close this application?", "Exit an application", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (msgResult == MessageBoxResult.Yes)
            {
                Application.Current.Shutdown();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// A null name, the default, tells WPF bindings that all properties changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Hands the current collections to ResourceFileHelper and keeps the three it returns, so
        /// each call builds on the results of the calls before it. A campaign's file list is stored
        /// under its uuid only the first time that uuid appears; a campaign both linked and
        /// scheduled keeps its first list.
        /// </summary>
        private void checkCampaignFiles(JsonObject targetCampaign, Boolean isCheckLocalFile)
        {
            CampaignFileResource campaignFileResourceObj = ResourceFileHelper.checkCampaignFiles(targetCampaign, dictCachedFile, isCheckLocalFile, dictTypeOfRemoteFiles, dictActiveFiles, filesToDownload);

            dictActiveFiles = campaignFileResourceObj.dictActiveFiles;
            dictTypeOfRemoteFiles = campaignFileResourceObj.dictTypeOfRemoteFiles;
            filesToDownload = campaignFileResourceObj.filesToDownload;

            if (this.dictCampaignFiles.ContainsKey(campaignFileResourceObj.campaign_uuid))
            {

            }
            else
                this.dictCampaignFiles.Add(campaignFileResourceObj.campaign_uuid, campaignFileResourceObj.fileList);
        }

        /// <summary>
        /// Fills the URL box from the stored setting and shows the settings panel. The settings
        /// image is hidden while the panel is open.
        /// </summary>
        private void showHostnameSetting()
        {
            loadingIndicator.Visibility = Visibility.Collapsed;
            txtServerURL.Text = BrivevexConfig.GetServerSettingURL();

            gridDeviceIDVerification.Visibility = Visibility.Collapsed;
            gridServerSetting.Visibility = Visibility.Visible;
            imgSetting.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// A Yes answer opens the settings panel; the default button is No.
        /// </summary>
        private void imgSetting_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MessageBoxResult rsltMessageBox = System.Windows.MessageBox.Show("คุณต้องการตั้งค่า Server ใช่หรือไม่", "ตั้งค่า Server URL", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (rsltMessageBox == MessageBoxResult.Yes)
            {
                showHostnameSetting();
            }
        }

        /// <summary>
        /// Returns to the verification panel without saving anything.
        /// </summary>
        private void btnCancelSetting_Click(object sender, RoutedEventArgs e)
        {
            gridDeviceIDVerification.Visibility = Visibility.Visible;
            gridServerSetting.Visibility = Visibility.Collapsed;
            imgSetting.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Saves the trimmed URL and clears editingHostname before getDeviceID runs. A getCampaign
        /// reached later in that flow therefore continues instead of returning to this panel.
        /// </summary>
        private void btnSaveSetting_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult rsltMessageBox = System.Windows.MessageBox.Show("คุณต้องการบันทึกการตั้งค่าใช่หรือไม่?", "บันทึกการตั้งค่า", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (rsltMessageBox == MessageBoxResult.Yes)
            {
                BrivevexConfig.editingHostname = false;
                BrivevexConfig.updateServerSetting(txtServerURL.Text.Trim());
                getDeviceID();
                // Only the cloud host switches the view back to verification here. For any other
                // host the settings panel stays visible while the MAC flow runs.
                if (BrivevexConfig.API_HOSTNAME == BrivevexConfig.API_HOSTNAME_CLOUD)
                {
                    gridDeviceIDVerification.Visibility = Visibility.Visible;
                    gridServerSetting.Visibility = Visibility.Collapsed;
                    imgSetting.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Shows the loading indicator, since the cloud path of getDeviceID hides it only after a
        /// usable response.
        /// </summary>
        private void btnGetDeviceID_Click(object sender, RoutedEventArgs e)
        {
            loadingIndicator.Visibility = Visibility.Visible;
            getDeviceID();
        }
    }
}
