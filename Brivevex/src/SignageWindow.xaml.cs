using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Deployment.Application;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Json;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Brivevex.Control;
using Brivevex.Control.MeetingRoom;
using Brivevex.Control.Slideshow;
using Brivevex.Control.WeatherForecast;
using Brivevex.Helpers;
using Brivevex.Models;
using Brivevex.Models.Binding;
using Brivevex.Models.RESTResponse;
using Path = System.IO.Path;

namespace Brivevex
{
    public partial class SignageWindow : Window
    {

        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool turnon);

        Dictionary<string, string> cachedDownloadFile;

        System.Timers.Timer myTimer = null;
        System.Timers.Timer idleToAnotherSoftwareTimer = null;
        System.Timers.Timer adsReportTimer = null;
        System.Timers.Timer myRefreshCampaignTimer = null;

        /// <summary>
        /// Set once this window hands over to a new MainWindow, which downloads what is missing.
        /// Callers that go on after that (the minute check, the blocks of a layout, the window's
        /// opener) open no second MainWindow and no longer play or show this closed window.
        /// </summary>
        public bool isOpeningMainWindow = false;

        Process objAnotherSoftwareProcess = null;
        string currentProcessName = null;
        MediaPlayer myMediaPlayer = null;

        JsonObject currentCampaign = null;
        JsonObject currentCampaignMain = null;
        int layoutIndex = 0;

        List<HistoryCampaign> campaignStacks = new List<HistoryCampaign>();


        double screenRatioWidth = 0;
        double screenRatioHeight = 0;
        string screenType = "";
        int secondStartStamp = -1;
        Dictionary<string, int> dictCumulativeLayout = new Dictionary<string, int>();

        Dictionary<string, int> dictCurrentCumulativeOfBlock = new Dictionary<string, int>();
        Dictionary<string, int> dictCurrentTimelineOfBlock = new Dictionary<string, int>();
        Dictionary<string, int> dictCumulativeTimeline = new Dictionary<string, int>();

        int cumulativeSecond = 0;

        int currentIdleInteractiveDuration = 0;
        string currentIdleInteractiveAction = "home";

        JsonObject myJsonObject;
        JsonObject configObject;
        long lastInteractiveTimestamp = 0;

        JsonObject playerConfigObject = new JsonObject();

        List<string> filesToDownload;
        Dictionary<string, List<string>> dictCampaignFiles;

        Dictionary<string, string> dictTypeOfRemoteFiles;

        bool isRetryingDownload = false;

        int currentAudioIndexPlaying = -1;
        int currentPositionFileDownloading = -1;

        public SignageWindow()
        {
            InitializeComponent();
            Console.WriteLine("CONSTRUCTION FIRE");

            this.Title = "Digital Signage";

            BrivevexConfig.editingHostname = false;

            myJsonObject = JsonValue.Parse(BrivevexConfig.CURRENT_CAMPAIGN_DATA) as JsonObject;

            if (BrivevexConfig.player.hidden_cursor == 1)
            {
                this.Cursor = Cursors.None;
            }

            if (!myJsonObject["data"].ContainsKey("campaign"))
            {
                Console.WriteLine("OPEN MAIN WINDOWS AT SignageWindow");
                this.openMainWindow();
                return;
            }
            else
            {
                this.currentCampaign = this.GetCurrentCampaign();
                this.currentCampaignMain = this.currentCampaign;
                // Handed over to a MainWindow: this window never shows, so it starts no timer.
                if (isOpeningMainWindow) return;
                string configStr = myJsonObject["data"]["config"].ToString().Replace("\\", "");
                configStr = configStr.Substring(1, configStr.Length - 2);
                try
                {
                    this.configObject = JsonValue.Parse(configStr) as JsonObject;
                }
                catch (Exception e)
                {
                    e.Message.ToString();
                    this.configObject = new JsonObject();

                }

                if (BrivevexConfig.player.config != null)
                {
                    string playerConfig = BrivevexConfig.player.config.ToString().Replace("\\", "");

                    try
                    {

                        Console.WriteLine("PLAYER CONFIG STR: " + playerConfig);
                        this.playerConfigObject = JsonValue.Parse(playerConfig) as JsonObject;
                        Console.WriteLine("PLAYER CONFIG FOUND");
                    }
                    catch (Exception e)
                    {
                        e.Message.ToString();
                        Console.WriteLine("PLAYER CONFIG NOT FOUND");
                    }
                }

                this.checkAndUpdateDefaultCampaign();
                cachedDownloadFile = BrivevexConfig.GetAllCachedResourceFiles();
                if (!BrivevexConfig.API_HOSTNAME.StartsWith(BrivevexConfig.API_HOSTNAME_CLOUD))
                {
                    autoCaptureScreenTimer = new System.Timers.Timer();
                    autoCaptureScreenTimer.Elapsed += AutoCaptureScreenTimer_Elapsed;
                    autoCaptureScreenTimer.Interval = 10000;
                    autoCaptureScreenTimer.Enabled = true;

                }
            }

            
        }

        private System.Timers.Timer autoCaptureScreenTimer = null;
        private void AutoCaptureScreenTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            autoCaptureScreen();
        }

        private void switchToBrivevex()
        {
            if (idleToAnotherSoftwareTimer != null)
            {
                idleToAnotherSoftwareTimer.Dispose();
                idleToAnotherSoftwareTimer = null;
            }

            if (currentProcessName != null)
            {
                Process[] processesAnotherSoftwareCollections = Process.GetProcessesByName(currentProcessName);
                foreach (Process process in processesAnotherSoftwareCollections)
                {
                    process.Kill();
                }
            }

            objAnotherSoftwareProcess = null;
            currentProcessName = null;

            Process[] processesBrivevexCollections = Process.GetProcessesByName("Brivevex");
            foreach (Process process in processesBrivevexCollections)
            {
                Console.WriteLine("PROCESS NAME: " + process.ProcessName);
                SwitchToThisWindow(process.MainWindowHandle, true);
            }

            if (!this.IsVisible) { this.Show(); }
            if (this.WindowState == WindowState.Minimized) { this.WindowState = WindowState.Normal; }
            this.Activate();
            this.Topmost = true;
            this.Topmost = false;
            this.Focus();
        }

        public void openMainWindow()
        {
            if (isOpeningMainWindow || !BrivevexConfig.IsConnectingToInternet())
            {
                return;
            }
            isOpeningMainWindow = true;

            Console.WriteLine("OPEN MAIN WINDOW FUNCTION FIRE");
            Application.Current.Dispatcher.Invoke(new Action(() => {

                this.myGrid.Children.Clear();
                
                Console.WriteLine("NOT FOUND WEB BROWSER3");
                GC.Collect();
                GC.WaitForPendingFinalizers();

                Window mainWindow = new MainWindow();
                mainWindow.Show();
                this.Close();
            }));
        }

        private void startShow()
        {
            _checkStandbyDuration();
            if (!this.IsVisible) return;

            secondStartStamp = DateTime.Now.Second;
            this.initMyGridSize();
            this.renderLayout();
            myTimer = new System.Timers.Timer();
            myTimer.Elapsed += new ElapsedEventHandler(DoBrivevex);
            myTimer.Interval = 1000;
            myTimer.Enabled = true;

            if (BrivevexConfig.isEnableAdsReport == 1)
            {
                adsReportTimer = new System.Timers.Timer();
                adsReportTimer.Elapsed += TrackingAds;
                adsReportTimer.Interval = 60000;
                adsReportTimer.Enabled = true;
            }

            myRefreshCampaignTimer = new System.Timers.Timer(3600000);
            myRefreshCampaignTimer.Elapsed += checkScheduleCampaign;
            myRefreshCampaignTimer.AutoReset = true;
            myRefreshCampaignTimer.Enabled = true;
        }

        private void forceChangeCurrentCampaignMain(JsonObject newCurrentCampaign)
        {
            if (isOpeningMainWindow) return;
            this.currentCampaign = newCurrentCampaign;
            this.currentCampaignMain = this.currentCampaign;
            // As openHomeCampaign does: links followed in the replaced campaign lead nowhere now.
            this.campaignStacks = new List<HistoryCampaign>();
            this.currentIdleInteractiveDuration = 0;
            if (this.myTimer != null)
            {
                this.myTimer.Dispose();
                this.myTimer = null;
            }
            this.KeepDictCumulative();

            this.cumulativeSecond = 0;
            this.layoutIndex = 0;

            this.RefreshCampaign();

            this.myTimer = new System.Timers.Timer();
            this.myTimer.Elapsed += new ElapsedEventHandler(DoBrivevex);
            this.myTimer.Interval = 1000;
            this.myTimer.Enabled = true;
        }

        private void checkUninteractiveFromAnotherSoftwareIdleTime(object source, ElapsedEventArgs e, int idleCompare)
        {
            IdleTimeInfo idleTimeInfo = IdleTimeDetector.GetIdleTimeInfo();
            double idleInteractiveSeconds = idleTimeInfo.IdleTime.TotalSeconds;

            Console.WriteLine("IDLE TIME: " + idleInteractiveSeconds.ToString() + ", COMPARE TO: " + idleCompare.ToString());

            if (idleInteractiveSeconds >= idleCompare)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.switchToBrivevex();
                }));
            }
        }

        private async void TrackingAds(object source, ElapsedEventArgs e)
        {

            var task = Player.trackingAds();
            AdsTrackingResp resp = await task; 
            if (resp.error != null)
            {
                return;
            }

            AdsDisplayReport.removeCurrentAndBefore(resp.lastID);

        }

        private void DoBrivevex(object source, ElapsedEventArgs e)
        {
            cumulativeSecond++;
            if (DateTime.Now.Second == secondStartStamp)
            {
                Task.Run(() => GetCampaignEveryMinute());
            }
            if (DateTime.Now.Second == 0)
            {

                JsonObject newCurrentCampaign = GetCurrentCampaign();

                if ($"{this.currentCampaignMain}" != $"{newCurrentCampaign}")
                {
                    this.forceChangeCurrentCampaignMain(newCurrentCampaign);
                    return;
                }

                if (this.playerConfigObject.ContainsKey("standby_policy") && this.playerConfigObject.ContainsKey("standby_duration") && this.playerConfigObject["standby_duration"] != null)
                {
                    _checkStandbyDuration();
                }

                if(BrivevexConfig.player.daily_restart != null && BrivevexConfig.player.daily_restart != "-1" && BrivevexConfig.player.daily_restart != "")
                {
                    string[] explodedDailyRestart = BrivevexConfig.player.daily_restart.Split(':');
                    if(explodedDailyRestart.Length == 2)
                    {
                        int hour = int.Parse(explodedDailyRestart[0]);
                        int minute = int.Parse(explodedDailyRestart[1]);
                        if(DateTime.Now.Hour == hour && DateTime.Now.Minute == minute)
                        {
                            Process.Start("Shutdown", "-t 0 -r -f");
                        }
                    }
                }
            }

            if (currentIdleInteractiveDuration > 0)
            {
                IdleTimeInfo idleTimeInfo = IdleTimeDetector.GetIdleTimeInfo();
                double idleInteractiveSeconds = idleTimeInfo.IdleTime.TotalSeconds;

                Console.WriteLine("IDLE TIME: " + idleInteractiveSeconds.ToString() + ", COMPARE TO: " + currentIdleInteractiveDuration.ToString());

                if (idleInteractiveSeconds >= currentIdleInteractiveDuration)
                {
                    if(this.currentIdleInteractiveAction == "previous")
                    {
                        this.openPreviousCampaign();
                    }
                    else if(this.currentIdleInteractiveAction == "home")
                    {
                        this.openHomeCampaign();
                    }
                    return;
                }
            }

            checkLayoutTimeline();
            checkBlockTimeline();
        }

        private void _checkStandbyDuration()
        {

            if (!this.playerConfigObject.ContainsKey("standby_policy") || (string)this.playerConfigObject["standby_policy"] == "disable")
            {
                return;
            }

            string dayOfWeek = null;

            if ((string)this.playerConfigObject["standby_policy"] == "all")
            {
                dayOfWeek = "all";
            }
            else if ((string)this.playerConfigObject["standby_policy"] == "specific")
            {
                DateTime now = DateTime.Now;
                int iDayOfWeek = ((int)now.DayOfWeek);
                if (iDayOfWeek == 0)
                {
                    dayOfWeek = "sun";
                }
                else if (iDayOfWeek == 1)
                {
                    dayOfWeek = "mon";
                }
                else if (iDayOfWeek == 2)
                {
                    dayOfWeek = "tue";
                }
                else if (iDayOfWeek == 3)
                {
                    dayOfWeek = "wed";
                }
                else if (iDayOfWeek == 4)
                {
                    dayOfWeek = "thu";
                }
                else if (iDayOfWeek == 5)
                {
                    dayOfWeek = "fri";
                }
                else if (iDayOfWeek == 6)
                {
                    dayOfWeek = "sat";
                }
            }

            if (dayOfWeek == null || this.playerConfigObject["standby_duration"][dayOfWeek] == null)
            {
                return;
            }
            JsonObject standby_duration = (JsonObject)this.playerConfigObject["standby_duration"][dayOfWeek];
            if (standby_duration["start"] == null || standby_duration["end"] == null)
            {
                return;
            }


            var cultureInfo = new CultureInfo("en-GB");

            string dateStr = DateTime.Now.Date.ToString("yyyy-MM-dd", cultureInfo);
            var date = DateTime.ParseExact(dateStr, "yyyy-MM-dd", cultureInfo);
            string timeStr = DateTime.Now.ToString("HH:mm");
            var time = DateTime.ParseExact(timeStr, "HH:mm", cultureInfo);

            var startTime = (string)standby_duration["start"];
            Console.WriteLine("STARTTIME: " + startTime);
            DateTime sTime;
            try
            {
                sTime = DateTime.ParseExact(startTime, "HH:mm", cultureInfo);
            }
            catch (Exception ex)
            {
                sTime = DateTime.ParseExact(startTime, "H:mm", cultureInfo);
            }
            DateTime eTime;

            string endTime = (string)standby_duration["end"];
            try
            {
                eTime = DateTime.ParseExact(endTime, "HH:mm", cultureInfo);
            }
            catch (Exception ex)
            {
                eTime = DateTime.ParseExact(endTime, "H:mm", cultureInfo);
            }


            if (DateTime.Compare(time, sTime) < 0 || DateTime.Compare(time, eTime) > 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    Console.WriteLine("NOT FOUND WEB BROWSER4");
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Window standbyWindow = new StandbyWindow();
                    standbyWindow.Show();
                    this.Close();
                }));
                Console.WriteLine("STANDBY ACTIVITY FIRED");
            }
            else
            {
                Console.WriteLine("NOT YET END OF ACTIVE");
            }

        }

        private void checkAndUpdateDefaultCampaign()
        {
            JsonObject oldCampaign = null;
            JsonObject newCampaign = null;
            var advanceAndScheduleCampaigns = this.myJsonObject["data"]["advance_and_schedule_campaigns"];

            var count = advanceAndScheduleCampaigns.Count;
            for (var i = 0; i < count; i++)
            {
                if ((int)advanceAndScheduleCampaigns[i]["is_permanent"] == 1)
                {
                    DateTime now = DateTime.Now;
                    string _date = (string)advanceAndScheduleCampaigns[i]["startdate"] + " " + (string)advanceAndScheduleCampaigns[i]["starttime"];
                    var startDate = DateTime.ParseExact(_date, "yyyy-MM-dd HH:mm", new CultureInfo("en-GB"));
                    if (DateTime.Compare(now, startDate) >= 0)
                    {
                        oldCampaign = this.myJsonObject["data"]["campaign"] as JsonObject;
                        newCampaign = advanceAndScheduleCampaigns[i]["campaign"] as JsonObject;
                        if ($"{oldCampaign}" != $"{newCampaign}")
                        {
                            this.myJsonObject["data"]["campaign"] = newCampaign;
                            BrivevexConfig.updateCampaignData($"{this.myJsonObject}");
                        }
                    }
                    return;
                }
            }
        }

        private void RefreshCampaign()
        {
            initMyGridSize();

            cumulativeSecond = 0;
            layoutIndex = 0;
            this.renderLayout();
        }

        private async void GetCampaignEveryMinute()
        {
            Console.WriteLine("DEBUG -> GET CAMPAIGN EVERY MINUTE");
            if (BrivevexConfig.IsConnectingToInternet())
            {
                Console.WriteLine("DEBUG -> BEFORE CHECK CAMPAIGN");
                var task = Player.checkCampaign(this.currentCampaign != null ? (string)this.currentCampaign["uuid"] : null);
                Console.WriteLine("DEBUG -> AFTER CHECK CAMPAIGN");
                CheckCampaignResp resp = await task;
                Console.WriteLine("DEBUG -> AFTER GET BACK RESULT");

                if (resp.isUpdated)
                {
                    Console.WriteLine("OPEN MAIN WINDOWS AT GetCampaignEveryMinute");
                    this.openMainWindow();
                    return;
                }
                else
                {
                    Console.WriteLine("DEBUG -> NOT NEED TO UPDATE BECAUSE CAMPAIGN NOT CHANGE");
                    Console.WriteLine("DEBUG -> Check and update default campaign");
                    this.checkAndUpdateDefaultCampaign();
                    Console.WriteLine("DEBUG -> Check and update default campaign");
                    var newCurrentCampaign = GetCurrentCampaign();
                    if ($"{currentCampaignMain}" != $"{newCurrentCampaign}")
                    {
                        this.forceChangeCurrentCampaignMain(newCurrentCampaign);
                        return;
                    }
                }
            }
            else
            {
                myJsonObject = JsonValue.Parse(BrivevexConfig.CURRENT_CAMPAIGN_DATA) as JsonObject;
                if (myJsonObject["status"] + "" == "1")
                {
                    this.checkAndUpdateDefaultCampaign();
                    var newCurrentCampaign = GetCurrentCampaign();
                    if ($"{currentCampaignMain}" != $"{newCurrentCampaign}")
                    {
                        this.forceChangeCurrentCampaignMain(newCurrentCampaign);
                        return;
                    }
                }
            }

        }

        private JsonObject GetCurrentCampaign()
        {
            JsonObject tempCurrentCampaign = null;
            Console.WriteLine("DEBUG -> GET CURRENT CAMPAIGN");
            if (tempCurrentCampaign == null)
            {
                var repeatingCampaigns = myJsonObject["data"]["repeating_campaigns"];

                var count = repeatingCampaigns.Count;
                for (var i = 0; i < count; i++)
                {
                    DateTime now = DateTime.Now;
                    string _today = $"{now.Date.ToString("yyyy-MM-dd", new CultureInfo("en-GB"))}";
                    string _startdate = (string)repeatingCampaigns[i]["startdate"];
                    string _enddate = (string)repeatingCampaigns[i]["enddate"];
                    var today = DateTime.ParseExact(_today, "yyyy-MM-dd", new CultureInfo("en-GB"));
                    var startDate = DateTime.ParseExact(_startdate, "yyyy-MM-dd", new CultureInfo("en-GB"));
                    var endDate = DateTime.ParseExact(_enddate, "yyyy-MM-dd", new CultureInfo("en-GB"));

                    // repeating time
                    now = DateTime.Now;
                    string _repeatingTime = $"{now.ToString("HH:mm")}";
                    string _startTime = (string)repeatingCampaigns[i]["starttime"];
                    string _endTime = (string)repeatingCampaigns[i]["endtime"];
                    var repeatingTime = DateTime.ParseExact(_repeatingTime, "HH:mm", new CultureInfo("en-GB"));
                    var startTime = DateTime.ParseExact(_startTime, "HH:mm", new CultureInfo("en-GB"));
                    var endTime = DateTime.ParseExact(_endTime, "HH:mm", new CultureInfo("en-GB"));

                    now = DateTime.Now;
                    int dayOfWeekNumber = ((int)now.DayOfWeek);

                    if (DateTime.Compare(today, startDate) >= 0 && DateTime.Compare(today, endDate) <= 0)
                    {
                        if ((string)repeatingCampaigns[i]["type"] == "weekly" && !(($"{repeatingCampaigns[i]["dow_string"]}").IndexOf(dayOfWeekNumber.ToString()) > -1))
                        {
                            continue;
                        }

                        if (DateTime.Compare(repeatingTime, startTime) >= 0 && DateTime.Compare(repeatingTime, endTime) <= 0)
                        {
                            tempCurrentCampaign = repeatingCampaigns[i]["campaign"] as JsonObject;
                            break;
                        }
                    }
                }
            }

            if (tempCurrentCampaign == null)
            {
                var advanceAndScheduleCampaigns = myJsonObject["data"]["advance_and_schedule_campaigns"];

                var count = advanceAndScheduleCampaigns.Count;
                for (var i = 0; i < count; i++)
                {
                    if (!((int)advanceAndScheduleCampaigns[i]["is_permanent"] == 1))
                    {
                        DateTime now = DateTime.Now;
                        string _startdate = (string)advanceAndScheduleCampaigns[i]["startdate"] + " " + (string)advanceAndScheduleCampaigns[i]["starttime"];
                        string _enddate = (string)advanceAndScheduleCampaigns[i]["enddate"] + " " + (string)advanceAndScheduleCampaigns[i]["endtime"];
                        var startDate = DateTime.ParseExact(_startdate, "yyyy-MM-dd HH:mm", new CultureInfo("en-GB"));
                        var endDate = DateTime.ParseExact(_enddate, "yyyy-MM-dd HH:mm", new CultureInfo("en-GB"));

                        if (DateTime.Compare(now, startDate) >= 0 && DateTime.Compare(now, endDate) <= 0)
                        {
                            tempCurrentCampaign = advanceAndScheduleCampaigns[i]["campaign"] as JsonObject;
                            break;
                        }
                    }

                }
            }

            if (tempCurrentCampaign == null)
            {
                tempCurrentCampaign = myJsonObject["data"]["campaign"] as JsonObject;
            }

            cachedDownloadFile = BrivevexConfig.GetAllCachedResourceFiles();
            Console.WriteLine("DEBUG -> BEFORE CHECK CAMPAIGN FILES");
            this.checkCampaignFiles(tempCurrentCampaign);

            return tempCurrentCampaign;
        }

        private void KeepDictCumulative()
        {
            this.dictCumulativeLayout = new Dictionary<string, int>();

            this.dictCurrentCumulativeOfBlock = new Dictionary<string, int>();
            this.dictCurrentTimelineOfBlock = new Dictionary<string, int>();
            this.dictCumulativeTimeline = new Dictionary<string, int>();

            if ((int)this.currentCampaign["orientation"] == 1)
            {
                this.screenRatioWidth = 16;
                this.screenRatioHeight = 9;
            }
            else
            {
                this.screenRatioWidth = 9;
                this.screenRatioHeight = 16;
            }

            if (this.screenRatioWidth > this.screenRatioHeight)
            {
                this.screenType = "landscape";
            }
            else
            {
                this.screenType = "portrait";
            }

            int cumulativeLayout = 0;
            int cumulativeBlock = 0;
            int cumulativeTimeline = 0;

            cumulativeLayout = 0;
            int boundaryLayoutOfRound = this.currentCampaign["layouts"].Count;
            for (var layoutIndex = 0; layoutIndex < boundaryLayoutOfRound; layoutIndex++)
            {
                var layoutKey = "layout-id-" + layoutIndex;
                int duration = (int)this.currentCampaign["layouts"][layoutIndex]["duration"];
                cumulativeLayout += duration;
                this.dictCumulativeLayout.Add(layoutKey, cumulativeLayout);

                cumulativeBlock = 0;
                var boundaryBlockOfRound = this.currentCampaign["layouts"][layoutIndex]["blocks"].Count;
                for (var blockIndex = 0; blockIndex < boundaryBlockOfRound; blockIndex++)
                {
                    string blockKey = $"{this.currentCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["id"]}" + "-" + layoutIndex + "-" + blockIndex;
                    duration = (int)this.currentCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["duration"];
                    cumulativeBlock += duration;
                    this.dictCurrentCumulativeOfBlock.Add(blockKey, 0);
                    this.dictCurrentTimelineOfBlock.Add(blockKey, 0);
                    Console.WriteLine("ADD BLOCK ID: " + blockKey + " TO DICT");

                    cumulativeTimeline = 0;
                    var boundaryTimelineOfRound = this.currentCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"].Count;
                    for (var timelineIndex = 0; timelineIndex < boundaryTimelineOfRound; timelineIndex++)
                    {
                        var keyOfTimeline = "timeline-id-" + blockKey + "-" + timelineIndex;
                        var durationOfOneTimeline = 600; //seconds
                        cumulativeTimeline += durationOfOneTimeline;
                        this.dictCumulativeTimeline.Add(keyOfTimeline, cumulativeTimeline);

                    }


                }
            }


        }

        private void initMyGridSize()
        {
            Application.Current.Dispatcher.Invoke(new Action(() => {
                if (this.screenType == "landscape")
                {
                    if (this.rootWindow.Width > this.rootWindow.Height)
                    {
                        this.myGrid.Width = this.rootWindow.Width;
                        this.myGrid.Height = this.rootWindow.Height;
                        DoubleAnimation doubleAnimation = new DoubleAnimation();
                        doubleAnimation.From = 0;
                        doubleAnimation.To = 0;
                        doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0));
                        RotateTransform myRotateTransform = new RotateTransform();
                        myRotateTransform.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);
                        this.myGrid.RenderTransformOrigin = new Point(0, 0);
                        this.myGrid.RenderTransform = myRotateTransform;
                    }
                    else
                    {
                        double myGridPerRatio = this.rootWindow.Width / this.screenRatioWidth;
                        this.myGrid.Width = this.screenRatioWidth * myGridPerRatio;
                        this.myGrid.Height = this.screenRatioHeight * myGridPerRatio;
                    }
                }
                else
                {
                    if (this.rootWindow.Width > this.rootWindow.Height)
                    {
                        this.myGrid.Width = this.rootWindow.Height;
                        this.myGrid.Height = this.rootWindow.Width;
                        DoubleAnimation doubleAnimation = new DoubleAnimation();
                        doubleAnimation.From = 0;
                        doubleAnimation.To = -90;
                        doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0));
                        RotateTransform myRotateTransform = new RotateTransform();
                        myRotateTransform.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);
                        this.myGrid.RenderTransformOrigin = new Point(0.5, 0.5 / (this.screenRatioHeight / this.screenRatioWidth));
                        this.myGrid.RenderTransform = myRotateTransform;
                    }
                    else
                    {
                        this.myGrid.Width = this.rootWindow.Width;
                        this.myGrid.Height = this.rootWindow.Height;
                        DoubleAnimation doubleAnimation = new DoubleAnimation();
                        doubleAnimation.From = 0;
                        doubleAnimation.To = 0;
                        doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0));
                        RotateTransform myRotateTransform = new RotateTransform();
                        myRotateTransform.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);
                        this.myGrid.RenderTransformOrigin = new Point(0, 0);
                        this.myGrid.RenderTransform = myRotateTransform;
                    }

                }
            }));

        }

        private void checkLayoutTimeline()
        {
            var currentLayoutKey = "layout-id-" + layoutIndex;
            var cumulativeLayout = this.dictCumulativeLayout[currentLayoutKey];
            if (this.cumulativeSecond < cumulativeLayout)
            {
                return;
            }

            layoutIndex++;

            int boundaryLayout = this.currentCampaign["layouts"].Count;
            if (!(layoutIndex < boundaryLayout))
            {
                cumulativeSecond = 0;
                layoutIndex = 0;
            }

            if (boundaryLayout > 1)
            {
                this.renderLayout();
            }
        }

        private void renderLayout()
        {
            lastInteractiveTimestamp = (int)DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

            Application.Current.Dispatcher.Invoke(new Action(() => {
                //clear canvas
                bool isExistsWebBrowser = false;
                for (int childrenIndex = 0; childrenIndex < this.myGrid.Children.Count; childrenIndex++)
                {
                    if (!(this.myGrid.Children[childrenIndex] is UserControl myUserControl)) continue;
                    if (myUserControl is Control.WebURLControl || myUserControl is Control.WebBrowserControl)
                    {
                        isExistsWebBrowser = true;
                    }
                    this.myGrid.Children.Remove(myUserControl);
                }

                this.myGrid.Children.Clear();
                if (!isExistsWebBrowser)
                {
                    Console.WriteLine("NOT FOUND WEB BROWSER");
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                else
                {
                    Console.WriteLine("FOUND WEB BROWSER");
                }

                //stop audio background
                if (myMediaPlayer != null)
                {
                    myMediaPlayer.Stop();
                    myMediaPlayer.Close();
                }
            }));


            //render new block

            int boundaryBlockOfRound = this.currentCampaign["layouts"][this.layoutIndex]["blocks"].Count;
            for (var blockIndex = 0; blockIndex < boundaryBlockOfRound; blockIndex++)
            {

                Application.Current.Dispatcher.Invoke(new Action(() => {
                    if (this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["timelines"].Count > 0)
                    {

                        BlockDetail myBlockDetail = new BlockDetail();
                        myBlockDetail.ID = $"{this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["id"]}" + "-" + this.layoutIndex + "-" + blockIndex;
                        if (this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex].ContainsKey("ordering"))
                        {
                            myBlockDetail.Ordering = (int)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["ordering"];
                        }
                        else
                        {
                            myBlockDetail.Ordering = 1;
                        }

                        myBlockDetail.Top = (double)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["top"];
                        myBlockDetail.Left = (double)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["left"];
                        myBlockDetail.Width = (this.screenRatioWidth * (double)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["width"]) / 100;
                        myBlockDetail.Height = (this.screenRatioHeight * (double)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["height"]) / 100;

                        this.dictCurrentTimelineOfBlock[myBlockDetail.ID] = 0;
                        this.dictCurrentCumulativeOfBlock[myBlockDetail.ID] = 0;
                        int timelineIndex = this.dictCurrentTimelineOfBlock[myBlockDetail.ID];
                        string feature = (string)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["feature_name"];
                        string jsonData = (string)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["jsondata"];

                        string link_campaign = "";
                        string link_inside_layout_direction = "";
                        string software_path = "";
                        int idle_interactive_duration = -1;
                        string idle_interactive_action = "";

                        if (this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex].ContainsKey("link_multicontent"))
                        {
                            Console.WriteLine("HAS KEY LINK MULTICONTENT");
                            link_campaign = (string)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["link_multicontent"];

                        }

                        if (this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex].ContainsKey("link_inside_layout_direction"))
                        {

                            link_inside_layout_direction = (string)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["link_inside_layout_direction"];
                        }

                        //check software path
                        if (this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex].ContainsKey("windows_software_path"))
                        {
                            software_path = (string)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["windows_software_path"];

                        }

                        if (this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex].ContainsKey("idle_interaction_duration"))
                        {
                            idle_interactive_duration = (int)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["idle_interaction_duration"];
                        }

                        if (this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex].ContainsKey("idle_interaction_action"))
                        {
                            idle_interactive_action = (string)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["idle_interaction_action"];
                        }

                        this.renderTimeline(myBlockDetail, feature, jsonData, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                    }
                }));
            }

            //render network status

            if (this.configObject.ContainsKey("player"))
            {
                JsonObject myPlayerData = this.configObject["player"] as JsonObject;

                String style = "style1";
                String position = "topright";

                if (myPlayerData.ContainsKey("network_status_style"))
                {
                    style = (string)myPlayerData["network_status_style"];
                }

                if (myPlayerData.ContainsKey("network_status_position"))
                {
                    position = (string)myPlayerData["network_status_position"];
                }

                if (BrivevexConfig.IsConnectingToInternet())
                {
                    if (myPlayerData.ContainsKey("network_connected"))
                    {

                        int isConnected = 0;
                        try
                        {
                            isConnected = int.Parse((string)myPlayerData["network_connected"]);
                        }
                        catch
                        {
                            isConnected = (int)myPlayerData["network_connected"];
                        }

                        if (isConnected == 1)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                var img = new Image();

                                var uri = new Uri("Resources/network_connect_" + style + ".png", UriKind.RelativeOrAbsolute);

                                var bitmapImage = new BitmapImage();
                                bitmapImage.BeginInit();
                                bitmapImage.UriSource = uri;
                                bitmapImage.EndInit();

                                img.Source = bitmapImage;
                                img.Width = 60;
                                img.Height = 60;

                                if (position == "topright")
                                {
                                    img.Margin = new Thickness(myGrid.Width - (img.Width + 10), 10, 0, 0);
                                }
                                else if (position == "topleft")
                                {
                                    img.Margin = new Thickness(10, 10, 0, 0);
                                }
                                else if (position == "bottomright")
                                {
                                    img.Margin = new Thickness(myGrid.Width - (img.Width + 10), myGrid.Height - (img.Height + 10), 0, 0);
                                }
                                else if (position == "bottomleft")
                                {
                                    img.Margin = new Thickness(10, myGrid.Height - (img.Height + 10), 0, 0);
                                }

                                Panel.SetZIndex(img, 11222);
                                this.myGrid.Children.Add(img);
                            }));
                        }
                    }
                }
                else
                {
                    if (myPlayerData.ContainsKey("network_disconnected") && (int)myPlayerData["network_disconnected"] == 1)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            var img = new Image();

                            var uri = new Uri("Resources/network_disconnect_" + style + ".png", UriKind.RelativeOrAbsolute);

                            var bitmapImage = new BitmapImage();
                            bitmapImage.BeginInit();
                            bitmapImage.UriSource = uri;
                            bitmapImage.EndInit();

                            img.Source = bitmapImage;
                            img.Width = 60;
                            img.Height = 60;

                            if (position == "topright")
                            {
                                img.Margin = new Thickness(myGrid.Width - (img.Width + 10), 10, 0, 0);
                            }
                            else if (position == "topleft")
                            {
                                img.Margin = new Thickness(10, 10, 0, 0);
                            }
                            else if (position == "bottomright")
                            {
                                img.Margin = new Thickness(myGrid.Width - (img.Width + 10), myGrid.Height - (img.Height + 10), 0, 0);
                            }
                            else if (position == "bottomleft")
                            {
                                img.Margin = new Thickness(10, myGrid.Height - (img.Height + 10), 0, 0);
                            }

                            Panel.SetZIndex(img, 11222);
                            this.myGrid.Children.Add(img);
                        }));
                    }
                }

            }

            //play audio each layout

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                playAudioLayout();
            }));


        }

        private void autoCaptureScreen()
        {
            string b64 = DeviceInfoHelper.CaptureCurrentScreen();

            Player.uploadScreenshot(b64);
        }
        
        private void playAudioLayout()
        {
            if (this.currentCampaign["layouts"][this.layoutIndex].ContainsKey("audios"))
            {
                int totalAudio = this.currentCampaign["layouts"][this.layoutIndex]["audios"].Count;
                if(totalAudio == 0)
                {
                    return;
                }
                else if (totalAudio == 1)
                {
                    currentAudioIndexPlaying = 0;
                }
                else if(!((currentAudioIndexPlaying + 1) < totalAudio))
                {
                    currentAudioIndexPlaying = 0;
                }
                else
                {
                    currentAudioIndexPlaying++;
                }

                Console.WriteLine("CURRENT AUDIO INDEX PLAYING: " + currentAudioIndexPlaying);

                var audioFile = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFile[(string)this.currentCampaign["layouts"][this.layoutIndex]["audios"][currentAudioIndexPlaying]];
                
                if (myMediaPlayer == null)
                {
                    myMediaPlayer = new MediaPlayer();
                    myMediaPlayer.MediaEnded += new System.EventHandler(LayoutAudio_MediaEnded);
                }
                myMediaPlayer.Open(new Uri(audioFile, UriKind.Absolute));
                myMediaPlayer.Play();
            }
            else if (this.currentCampaign["layouts"][this.layoutIndex].ContainsKey("audio_src"))
            {
                var audioFile = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFile[(string)this.currentCampaign["layouts"][this.layoutIndex]["audio_src"]];
                if (myMediaPlayer == null)
                {
                    myMediaPlayer = new MediaPlayer();
                }

                myMediaPlayer.Open(new Uri(audioFile, UriKind.Absolute));
                myMediaPlayer.Play();
            }
        }

        private void LayoutAudio_MediaEnded(object sender, EventArgs e)
        {
            this.playAudioLayout();
        }

        private void checkBlockTimeline()
        {
            int boundaryBlockOfRound = this.currentCampaign["layouts"][this.layoutIndex]["blocks"].Count;
            for (var blockIndex = 0; blockIndex < boundaryBlockOfRound; blockIndex++)
            {

                Application.Current.Dispatcher.Invoke(new Action(() => {
                    if (this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["timelines"].Count > 0)
                    {
                        string blockKey = $"{this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["id"]}" + "-" + this.layoutIndex + "-" + blockIndex;

                        var timelineIndex = this.dictCurrentTimelineOfBlock[blockKey];
                        var currentCumulativeOfBlock = this.dictCurrentCumulativeOfBlock[blockKey];

                        var keyOfTimeline = "timeline-id-" + blockKey + "-" + timelineIndex;
                        var cumulativeOfTimeline = this.dictCumulativeTimeline[keyOfTimeline];

                        if (currentCumulativeOfBlock >= cumulativeOfTimeline)
                        {
                            timelineIndex++;
                            this.dictCurrentTimelineOfBlock[blockKey] = timelineIndex;
                            var boundaryTimelineOfRound = this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["timelines"].Count;

                            if (!(timelineIndex < boundaryTimelineOfRound))
                            {
                                timelineIndex = 0;
                                this.dictCurrentTimelineOfBlock[blockKey] = timelineIndex;
                                currentCumulativeOfBlock = 0;
                                this.dictCurrentCumulativeOfBlock[blockKey] = currentCumulativeOfBlock;
                            }


                            if (boundaryTimelineOfRound > 1)
                            {
                                string feature = (string)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["feature_name"];
                                string jsonData = (string)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["jsondata"];

                                string link_campaign = "";
                                string link_inside_layout_direction = "";
                                int idle_interactive_duration = -1;
                                string idle_interactive_action = "";
                                string software_path = "";

                                if (this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex].ContainsKey("link_multicontent"))
                                {
                                    Console.WriteLine("HAS KEY LINK MULTICONTENT");
                                    link_campaign = (string)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["link_multicontent"];

                                }
                                else
                                {
                                    Console.WriteLine("HASNO KEY LINK MULTICONTENT");
                                }

                                if (this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex].ContainsKey("link_inside_layout_direction"))
                                {

                                    link_inside_layout_direction = (string)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["link_inside_layout_direction"];
                                }

                                if (this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex].ContainsKey("idle_interaction_duration"))
                                {
                                    idle_interactive_duration = (int)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["idle_interaction_duration"];
                                }

                                if (this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex].ContainsKey("idle_interaction_action"))
                                {
                                    idle_interactive_action = (string)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["idle_interaction_action"];
                                }

                                //check software path
                                if (this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex].ContainsKey("windows_software_path"))
                                {
                                    software_path = (string)this.currentCampaign["layouts"][this.layoutIndex]["blocks"][blockIndex]["windows_software_path"];

                                }

                                this.renderBlock(blockKey, feature, jsonData, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                            }
                        }

                        currentCumulativeOfBlock++;
                        this.dictCurrentCumulativeOfBlock[blockKey] = currentCumulativeOfBlock;
                    }
                }));
            }
        }

        private void renderBlock(string blockID, string feature, string jsondata, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            bool isRendered = false;
            for (int childrenIndex = 0; !isRendered && childrenIndex < this.myGrid.Children.Count; childrenIndex++)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    if (!(this.myGrid.Children[childrenIndex] is UserControl myUserControl)) return;
                    BlockDetail myBlockDetail = (BlockDetail)myUserControl.GetValue(TagProperty);
                    if (myBlockDetail.ID == blockID)
                    {
                        this.myGrid.Children.Remove(myUserControl);
                        isRendered = true;
                        this.renderTimeline(myBlockDetail, feature, jsondata, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                    }
                }));
            }
        }

        private void renderTimeline(BlockDetail myBlockDetail, string feature, string jsondata, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            JsonObject myJsonObject = JsonValue.Parse(jsondata) as JsonObject;
            Console.WriteLine("FEATURE ==> " + feature);
            if (feature == "image")
            {

                UserControl myImageElement = this.createImageElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myImageElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myImageElement);
            }
            else if (feature == "video")
            {
                UserControl myVideoElement = this.createVideoElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myVideoElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myVideoElement);
            }
            else if (feature == "slideshow")
            {
                UserControl mySlideshowElement = this.createSlideshowElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(mySlideshowElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(mySlideshowElement);
            }
            else if (feature == "animation")
            {
                UserControl myAnimationElement = this.createAnimationElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myAnimationElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myAnimationElement);
            }
            else if (feature == "marquee")
            {
                UserControl myMarqueeElement = this.createMarqueeElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myMarqueeElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myMarqueeElement);
            }
            else if (feature == "message")
            {
                UserControl myTextMessageElement = this.createTextMessageElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myTextMessageElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myTextMessageElement);
            }
            else if (feature == "htmleditor")
            {
                UserControl myHTMLEditorElement = this.createHTMLEditorElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myHTMLEditorElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myHTMLEditorElement);
            }
            else if (feature == "web_url")
            {

                if (BrivevexConfig.player.web_engine == "webview")
                {
                    UserControl myWebURLElement = this.createWebURLElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                    Panel.SetZIndex(myWebURLElement, myBlockDetail.Ordering);
                    this.myGrid.Children.Add(myWebURLElement);
                }
                else
                {
                    UserControl myWebBrowserElement = this.createWebBrowserElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                    Panel.SetZIndex(myWebBrowserElement, myBlockDetail.Ordering);
                    this.myGrid.Children.Add(myWebBrowserElement);
                }


            }
            else if (feature == "web_embedded")
            {
                UserControl myWebEmbeddedElement = this.createWebEmbeddedElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myWebEmbeddedElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myWebEmbeddedElement);
            }
            else if (feature == "datetime")
            {
                UserControl myDateTimeElement = this.createDateTimeElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myDateTimeElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myDateTimeElement);
            }
            else if (feature == "video_program")
            {
                UserControl myVideoProgramElement = this.createVideoProgramElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myVideoProgramElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myVideoProgramElement);
            }
            else if (feature == "mixed_playlist")
            {
                UserControl myMixedPlaylistElement = this.createMixedPlaylistElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myMixedPlaylistElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myMixedPlaylistElement);
            }
            else if (feature == "youtube")
            {
                UserControl myYoutubeElement = this.createYoutubeElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myYoutubeElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myYoutubeElement);
            }
            else if (feature == "youtube_playlist")
            {
                UserControl myYoutubePlaylistElement = this.createYoutubePlaylistElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myYoutubePlaylistElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myYoutubePlaylistElement);
            }
            else if (feature == "livestream")
            {
                UserControl myLiveStreamElement = this.createLiveStreamElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myLiveStreamElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myLiveStreamElement);
            }
            else if (feature == "analog_clock")
            {
                UserControl myAnalogClockElement = this.createAnalogClockElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myAnalogClockElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myAnalogClockElement);
            }
            else if (feature == "rssfeed_scrolling")
            {
                UserControl myRSSFeedScrollingElement = this.createRSSFeedScrollingElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myRSSFeedScrollingElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myRSSFeedScrollingElement);
            }
            else if (feature == "weather_forecast")
            {
                UserControl myWeatherForecastElement = this.createWeatherForecastElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myWeatherForecastElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myWeatherForecastElement);
            }
            else if (feature == "building_directory")
            {
                UserControl myBuildingDirectoryElement = this.createBuildingDirectoryElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myBuildingDirectoryElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myBuildingDirectoryElement);
            }
            else if (feature == "meeting_room")
            {
                UserControl myMeetingRoomElement = this.createMeetingRoomElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myMeetingRoomElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myMeetingRoomElement);
            }
            else if (feature == "pdf")
            {
                UserControl myPDFElement = this.createPDFElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myPDFElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myPDFElement);
            }
            else
            {
                UserControl myNotFoundElement = this.createNotFoundElement(myBlockDetail, myJsonObject, link_campaign, link_inside_layout_direction, idle_interactive_duration, idle_interactive_action, software_path);
                Panel.SetZIndex(myNotFoundElement, myBlockDetail.Ordering);
                this.myGrid.Children.Add(myNotFoundElement);
            }


        }

        private void rootWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("SCREEN MODE: " + BrivevexConfig.player.screen_mode.ToString());
            if (BrivevexConfig.player.screen_mode == 0 && BrivevexConfig.player.screen_size_height > 0 && BrivevexConfig.player.screen_size_width > 0)
            {
                this.Top = 0;
                this.Left = 0;
                this.WindowState = WindowState.Normal;
                this.Width = BrivevexConfig.player.screen_size_width;
                this.Height = BrivevexConfig.player.screen_size_height;
            }

            // No campaign and, offline, no hand-over to a MainWindow: there is nothing to play.
            if (this.currentCampaign == null) return;
            this.KeepDictCumulative();
            startShow();
        }

        private void DoSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.screenRatioHeight == 0 || this.screenRatioWidth == 0)
            {
                return;
            }
            this.initMyGridSize();
            Application.Current.Dispatcher.Invoke(new Action(() => {
                //resizing children
                for (int childrenIndex = 0; childrenIndex < this.myGrid.Children.Count; childrenIndex++)
                {
                    if (!(this.myGrid.Children[childrenIndex] is UserControl myUserControl)) continue;
                    BlockDetail myBlockDetail = (BlockDetail)myUserControl.GetValue(TagProperty);
                    myUserControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
                    myUserControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
                    myUserControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
                }
            }));
        }

        private void openHomeCampaign()
        {
            this.currentCampaign = this.currentCampaignMain;
            this.campaignStacks = new List<HistoryCampaign>();
            this.currentIdleInteractiveDuration = 0;
            this.KeepDictCumulative();
            this.initMyGridSize();
            this.cumulativeSecond = 0;
            this.layoutIndex = 0;
            this.renderLayout();
        }

        private void openPreviousCampaign()
        {
            var latestCampaign = campaignStacks[campaignStacks.Count - 1];
            this.currentCampaign = latestCampaign.campaign;

            if (campaignStacks.Count - 2 < 0)
            {
                this.currentIdleInteractiveDuration = 0;
                this.currentIdleInteractiveAction = "home";
            }
            else
            {
                this.currentIdleInteractiveDuration = campaignStacks[campaignStacks.Count - 2].idle_duration_next_campaign;
                this.currentIdleInteractiveAction = campaignStacks[campaignStacks.Count - 2].idle_action_next_campaign;
            }

            this.KeepDictCumulative();
            this.initMyGridSize();
            this.cumulativeSecond = 0;
            this.layoutIndex = 0;
            this.renderLayout();
            campaignStacks.RemoveAt(campaignStacks.Count - 1);
        }

        private void mouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            lastInteractiveTimestamp = (int)DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

            if (campaignStacks != null && campaignStacks.Count > 0)
            {
                if (currentIdleInteractiveAction == "previous")
                {
                    this.openPreviousCampaign();
                }
                else if (currentIdleInteractiveAction == "home")
                {
                    this.openHomeCampaign();
                }
            }
            else
            {
                if (BrivevexConfig.player.lock_screen_app == 0)
                {
                    MessageBoxResult mr = MessageBox.Show("Do you want to close this application?", "Exit an application",
                        MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                    if (mr == MessageBoxResult.Yes)
                    {
                        Application.Current.Shutdown();
                    }
                    else
                    {
                        if (BrivevexConfig.API_HOSTNAME != BrivevexConfig.API_HOSTNAME_CLOUD)
                        {
                            MessageBoxResult mr2 = MessageBox.Show("Do you want to setting hostname?", "Setting hostname",
                            MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                            if (mr2 == MessageBoxResult.Yes)
                            {
                                BrivevexConfig.editingHostname = true;
                                Window mainWindow = new MainWindow();
                                mainWindow.Show();
                                this.Close();
                            }
                        }

                    }
                }
                else
                {
                    DialogBox.MessageBoxInputDialog dialogBox = new DialogBox.MessageBoxInputDialog();
                    dialogBox.Owner = this;
                    if (dialogBox.ShowDialog() == true)
                    {
                        if (dialogBox.ResponseText == BrivevexConfig.player.unlock_screen_passcode)
                        {
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            MessageBox.Show("Mismatch unlock passcode!", "Warning");
                        }
                    }
                }

            }



        }

        private double GetWidth_PixelFromRatio(double ratio)
        {
            if (this.screenType == "landscape")
            {
                if (this.rootWindow.Width > this.rootWindow.Height)
                {
                    return (this.rootGrid.ActualWidth / this.screenRatioWidth) * ratio;
                }
                else
                {
                    return (this.rootGrid.ActualWidth / this.screenRatioWidth) * ratio;
                }
            }
            else
            {
                if (this.rootWindow.Width > this.rootWindow.Height)
                {
                    return (this.rootGrid.ActualHeight / this.screenRatioWidth) * ratio;
                }
                else
                {
                    return (this.rootGrid.ActualWidth / this.screenRatioWidth) * ratio;
                }
            }
        }

        private double GetHeight_PixelFromRatio(double ratio)
        {
            if (this.screenType == "landscape")
            {
                if (this.rootWindow.Width > this.rootWindow.Height)
                {
                    return (this.rootGrid.ActualHeight / this.screenRatioHeight) * ratio;
                }
                else
                {
                    return (this.rootGrid.ActualWidth / this.screenRatioWidth) * ratio;
                }
            }
            else
            {
                if (this.rootWindow.Width > this.rootWindow.Height)
                {
                    return (this.rootGrid.ActualWidth / this.screenRatioHeight) * ratio;
                }
                else
                {
                    return (this.rootGrid.ActualHeight / this.screenRatioHeight) * ratio;
                }
            }
        }

        private void RunLinkAnotherSoftware(object sender, RoutedEventArgs e)
        {
            UserControl myUserControl = (UserControl)sender;
            BlockDetail myBlockDetail = (BlockDetail)myUserControl.Tag;

            if (myBlockDetail.SoftwarePath != null && myBlockDetail.SoftwarePath != "")
            {
                try
                {
                    objAnotherSoftwareProcess = new Process();
                    objAnotherSoftwareProcess.StartInfo.FileName = myBlockDetail.SoftwarePath;
                    objAnotherSoftwareProcess.Start();

                    currentProcessName = objAnotherSoftwareProcess.ProcessName;

                    idleToAnotherSoftwareTimer = new System.Timers.Timer();
                    idleToAnotherSoftwareTimer.Elapsed += (object s, ElapsedEventArgs ev) => this.checkUninteractiveFromAnotherSoftwareIdleTime(s, ev, myBlockDetail.IdleInteractiveDuration);
                    idleToAnotherSoftwareTimer.Interval = 1000;
                    idleToAnotherSoftwareTimer.Enabled = true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                    MessageBox.Show("Not found destination software path! Please make sure you have this software at this path: " + myBlockDetail.SoftwarePath, "Warning", MessageBoxButton.OK);
                }
            }
        }

        private void RunLinkLayout(object sender, RoutedEventArgs e)
        {
            UserControl myUserControl = (UserControl)sender;
            BlockDetail myBlockDetail = (BlockDetail)myUserControl.Tag;
            if (myBlockDetail.LinkInsideLayoutDirection == "1" || myBlockDetail.LinkInsideLayoutDirection == "-1")
            {
                int boundaryLayout = this.currentCampaign["layouts"].Count;
                if (myBlockDetail.LinkInsideLayoutDirection == "1")
                {
                    layoutIndex++;
                }
                else
                {
                    layoutIndex--;
                }

                if (!(layoutIndex < boundaryLayout))
                {
                    cumulativeSecond = 0;
                    layoutIndex = 0;
                }
                else if(layoutIndex < 0)
                {
                    cumulativeSecond = 0;
                    layoutIndex = boundaryLayout-1;
                }
                cumulativeSecond = layoutIndex == 0 ? 0 : this.dictCumulativeLayout["layout-id-" + (layoutIndex - 1)];

                if (boundaryLayout > 1)
                {
                    this.renderLayout();
                }
            }
        }

        private void RunLinkCampaign(object sender, RoutedEventArgs e)
        {
            UserControl myUserControl = (UserControl)sender;
            BlockDetail myBlockDetail = (BlockDetail)myUserControl.Tag;

            var foundCampaign = false;
            if ((string)this.currentCampaignMain["uuid"] == myBlockDetail.LinkCampaignID)
            {
                foundCampaign = true;
                this.currentCampaign = this.currentCampaignMain;
            }

            if (myBlockDetail.LinkCampaignID == "-1" || myBlockDetail.LinkCampaignID == "-99")
            {
                int boundaryLayout = this.currentCampaign["layouts"].Count;
                if (myBlockDetail.LinkCampaignID == "-99")
                {
                    layoutIndex++;
                }
                else
                {
                    layoutIndex--;
                }

                if (!(layoutIndex < boundaryLayout))
                {
                    cumulativeSecond = 0;
                    layoutIndex = 0;
                }
                else if (layoutIndex < 0)
                {
                    cumulativeSecond = 0;
                    layoutIndex = boundaryLayout - 1;
                }
                cumulativeSecond = layoutIndex == 0 ? 0 : this.dictCumulativeLayout["layout-id-" + (layoutIndex - 1)];

                if (boundaryLayout > 1)
                {
                    this.renderLayout();
                }
            }
            else
            {
                Console.WriteLine("CLICKED AT: " + myBlockDetail.LinkCampaignID + " COMPARE TO " + (string)this.currentCampaignMain["uuid"]);
                if (myBlockDetail.LinkCampaignID == (string)this.currentCampaignMain["uuid"])
                {
                    foundCampaign = true;
                    this.campaignStacks = new List<HistoryCampaign>();
                    this.currentIdleInteractiveDuration = 0;
                    this.currentCampaign = this.currentCampaignMain;
                }
                else
                {
                    int linkCampaignsTotal = this.currentCampaignMain["link_campaigns"].Count;
                    for (var campaignIndex = 0; campaignIndex < linkCampaignsTotal; campaignIndex++)
                    {
                        if ((string)this.currentCampaignMain["link_campaigns"][campaignIndex]["uuid"] == myBlockDetail.LinkCampaignID)
                        {
                            HistoryCampaign history = new HistoryCampaign();
                            history.campaign = this.currentCampaign;
                            history.idle_duration_next_campaign = myBlockDetail.IdleInteractiveDuration;
                            history.idle_action_next_campaign = myBlockDetail.IdleInteractiveAction;

                            this.currentIdleInteractiveDuration = history.idle_duration_next_campaign;
                            this.currentIdleInteractiveAction = history.idle_action_next_campaign;

                            campaignStacks.Add(history);
                            foundCampaign = true;
                            this.checkCampaignFiles(this.currentCampaignMain["link_campaigns"][campaignIndex] as JsonObject);
                            this.currentCampaign = this.currentCampaignMain["link_campaigns"][campaignIndex] as JsonObject;
                            break;
                        }
                    }
                }
                if (foundCampaign)
                {

                    this.KeepDictCumulative();
                    this.initMyGridSize();
                    this.cumulativeSecond = 0;
                    this.layoutIndex = 0;
                    this.renderLayout();

                }
            }
        }

        private UserControl createMeetingRoomElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            string titleColor = "000000";
            string subTitleColor = "000000";
            string dateTimeColor = "000000";
            string nameColor = "000000";
            string nameBackgroundColor = "ffffff";
            string dividerColor = "333333";

            string layout = MeetingRoom.LAYOUT_SINGLE_COLUMN;

            int showCurrentDate = 0;
            int oneAgendaPerRoom = 1;

            if (myData.ContainsKey("title_color"))
            {
                titleColor = (string)myData["title_color"];
            }

            if (myData.ContainsKey("subtitle_color"))
            {
                subTitleColor = (string)myData["subtitle_color"];
            }

            if (myData.ContainsKey("datetime_color"))
            {
                dateTimeColor = (string)myData["datetime_color"];
            }

            if (myData.ContainsKey("name_color"))
            {
                nameColor = (string)myData["name_color"];
            }

            if (myData.ContainsKey("name_bg_color"))
            {
                nameBackgroundColor = (string)myData["name_bg_color"];
            }

            if (myData.ContainsKey("divider_color"))
            {
                dividerColor = (string)myData["divider_color"];
            }

            if (myData.ContainsKey("current_date"))
            {
                showCurrentDate = (int)myData["current_date"];
            }

            if (myData.ContainsKey("one_agenda_per_room"))
            {
                oneAgendaPerRoom = (int)myData["one_agenda_per_room"];
            }
            
            if (myData.ContainsKey("layout"))
            {
                layout = (string)myData["layout"];
            }
            else
            {
                layout = MeetingRoom.LAYOUT_MULTI_COLUMN;
            }

            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;

            if (layout == MeetingRoom.LAYOUT_MULTI_COLUMN)
            {
                MeetingRoomMultipleColumnControl myMeetingRoomMultipleColumnControl = new MeetingRoomMultipleColumnControl();
                myMeetingRoomMultipleColumnControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);
                myMeetingRoomMultipleColumnControl.setFontSize((int)myData["fontsize"]);

                myMeetingRoomMultipleColumnControl.SetColor(titleColor, subTitleColor, dateTimeColor, nameColor, nameBackgroundColor, dividerColor);

                myMeetingRoomMultipleColumnControl.layout = layout;

                if (myData.ContainsKey("fontObject"))
                {
                    myMeetingRoomMultipleColumnControl.SetFontFamily((string)myData["font"], myData["fontObject"] as JsonObject);
                }
                else
                {
                    myMeetingRoomMultipleColumnControl.SetFontFamily((string)myData["font"]);
                }


                myMeetingRoomMultipleColumnControl.setRooms((JsonArray)myData["rooms"], showCurrentDate, oneAgendaPerRoom);

                myMeetingRoomMultipleColumnControl.SetValue(TagProperty, myBlockDetail);
                myMeetingRoomMultipleColumnControl.HorizontalAlignment = HorizontalAlignment.Left;
                myMeetingRoomMultipleColumnControl.VerticalAlignment = VerticalAlignment.Top;
                myMeetingRoomMultipleColumnControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
                myMeetingRoomMultipleColumnControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
                myMeetingRoomMultipleColumnControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
                return myMeetingRoomMultipleColumnControl;
            }
            else if (layout == MeetingRoom.LAYOUT_SINGLE_AGENDA)
            {
                MeetingRoomSingleAgendaControl myMeetingRoomSingleAgendaControl = new MeetingRoomSingleAgendaControl();
                myMeetingRoomSingleAgendaControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);
                myMeetingRoomSingleAgendaControl.setFontSize((int)myData["fontsize"]);

                myMeetingRoomSingleAgendaControl.SetColor(titleColor, subTitleColor, dateTimeColor, nameColor, nameBackgroundColor, dividerColor);


                myMeetingRoomSingleAgendaControl.layout = layout;

                if (myData.ContainsKey("fontObject"))
                {
                    myMeetingRoomSingleAgendaControl.SetFontFamily((string)myData["font"], myData["fontObject"] as JsonObject);
                }
                else
                {
                    myMeetingRoomSingleAgendaControl.SetFontFamily((string)myData["font"]);
                }


                myMeetingRoomSingleAgendaControl.setRooms((JsonArray)myData["rooms"], showCurrentDate, oneAgendaPerRoom);

                myMeetingRoomSingleAgendaControl.SetValue(TagProperty, myBlockDetail);
                myMeetingRoomSingleAgendaControl.HorizontalAlignment = HorizontalAlignment.Left;
                myMeetingRoomSingleAgendaControl.VerticalAlignment = VerticalAlignment.Top;
                myMeetingRoomSingleAgendaControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
                myMeetingRoomSingleAgendaControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
                myMeetingRoomSingleAgendaControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
                return myMeetingRoomSingleAgendaControl;
            }
            else if (layout == MeetingRoom.LAYOUT_SINGLE_COLUMN)
            {
                MeetingRoomSingleColumnControl myMeetingRoomSingleColumnControl = new MeetingRoomSingleColumnControl();
                myMeetingRoomSingleColumnControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);
                myMeetingRoomSingleColumnControl.setFontSize((int)myData["fontsize"]);

                myMeetingRoomSingleColumnControl.SetColor(titleColor, subTitleColor, dateTimeColor, nameColor, nameBackgroundColor, dividerColor);
                myMeetingRoomSingleColumnControl.layout = layout;

                if (myData.ContainsKey("fontObject"))
                {
                    myMeetingRoomSingleColumnControl.SetFontFamily((string)myData["font"], myData["fontObject"] as JsonObject);
                }
                else
                {
                    myMeetingRoomSingleColumnControl.SetFontFamily((string)myData["font"]);
                }


                myMeetingRoomSingleColumnControl.setRooms((JsonArray)myData["rooms"], showCurrentDate, oneAgendaPerRoom);

                myMeetingRoomSingleColumnControl.SetValue(TagProperty, myBlockDetail);
                myMeetingRoomSingleColumnControl.HorizontalAlignment = HorizontalAlignment.Left;
                myMeetingRoomSingleColumnControl.VerticalAlignment = VerticalAlignment.Top;
                myMeetingRoomSingleColumnControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
                myMeetingRoomSingleColumnControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
                myMeetingRoomSingleColumnControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
                return myMeetingRoomSingleColumnControl;
            }
            return new UserControl();
        }

        private UserControl createBuildingDirectoryElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            BuildingDirectoyControl myBuildingDirectoryControl = new BuildingDirectoyControl();
            myBuildingDirectoryControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);

            string titleColor = "000000";
            string subTitleColor = "000000";
            string floorColor = "000000";
            string dividerColor = "333333";

            if (myData.ContainsKey("title_color"))
            {
                titleColor = (string)myData["title_color"];
            }

            if (myData.ContainsKey("subtitle_color"))
            {
                subTitleColor = (string)myData["subtitle_color"];
            }

            if (myData.ContainsKey("floor_color"))
            {
                floorColor = (string)myData["floor_color"];
            }

            if (myData.ContainsKey("divider_color"))
            {
                dividerColor = (string)myData["divider_color"];
            }

            myBuildingDirectoryControl.setFontSize((int)myData["fontsize"]);

            myBuildingDirectoryControl.SetColor(titleColor, subTitleColor, floorColor, dividerColor);

            if (myData.ContainsKey("fontObject"))
            {
                myBuildingDirectoryControl.SetFontFamily((string)myData["font"], myData["fontObject"] as JsonObject);
            }
            else
            {
                myBuildingDirectoryControl.SetFontFamily((string)myData["font"]);
            }



            myBuildingDirectoryControl.setDirectories((JsonArray)myData["directories"]);

            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myBuildingDirectoryControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myBuildingDirectoryControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myBuildingDirectoryControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }

            myBuildingDirectoryControl.SetValue(TagProperty, myBlockDetail);
            myBuildingDirectoryControl.HorizontalAlignment = HorizontalAlignment.Left;
            myBuildingDirectoryControl.VerticalAlignment = VerticalAlignment.Top;
            myBuildingDirectoryControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myBuildingDirectoryControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myBuildingDirectoryControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myBuildingDirectoryControl;
        }

        private UserControl createWeatherForecastElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            WeatherForecastControl myWeatherForecastControl = null;
            Console.WriteLine("WIDTH: " + myBlockDetail.Width + ", HEIGHT: " + myBlockDetail.Height);
            if (myBlockDetail.Width > myBlockDetail.Height && (myBlockDetail.Width/myBlockDetail.Height) >= 3.3333)
            {
                
                myWeatherForecastControl = new WeatherForecastWideControl();
            }
            else if (myBlockDetail.Height > myBlockDetail.Width && (myBlockDetail.Height / myBlockDetail.Width) >= 1.4)
            {
                myWeatherForecastControl = new WeatherForecastTallControl();
            }
            else if(this.GetWidth_PixelFromRatio(myBlockDetail.Width) <= 500 && this.GetHeight_PixelFromRatio(myBlockDetail.Height) <= 500)
            {
                myWeatherForecastControl = new WeatherForecastCurrentControl();
            }
            else
            {
                myWeatherForecastControl = new WeatherForecastSquareControl();
            }

            myWeatherForecastControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);
            myWeatherForecastControl.SetFontColor((string)myData["color"], (string)myData["temp_max_color"], (string)myData["temp_min_color"]);

            if (myData.ContainsKey("fontObject"))
            {
                myWeatherForecastControl.SetFontFamily((string)myData["font"], myData["fontObject"] as JsonObject);
            }
            else
            {
                myWeatherForecastControl.SetFontFamily((string)myData["font"]);
            }

            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myWeatherForecastControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myWeatherForecastControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myWeatherForecastControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }

            myWeatherForecastControl.SetValue(TagProperty, myBlockDetail);
            myWeatherForecastControl.HorizontalAlignment = HorizontalAlignment.Left;
            myWeatherForecastControl.VerticalAlignment = VerticalAlignment.Top;
            myWeatherForecastControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myWeatherForecastControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myWeatherForecastControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myWeatherForecastControl;
        }

        private UserControl createSlideshowElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            SlideshowBaseControl mySlideshowBaseControl = null;
            if ((string)myData["animation"] == "default")
            {
                mySlideshowBaseControl = new SlideshowDefaultControl();
            }
            else if ((string)myData["animation"] == "accordion")
            {
                mySlideshowBaseControl = new SlideshowAccordionControl();
            }
            else if ((string)myData["animation"] == "background2foreground")
            {
                mySlideshowBaseControl = new SlideshowBGToFGControl();
            }
            else if ((string)myData["animation"] == "cubein")
            {
                mySlideshowBaseControl = new SlideshowCubeInControl();
            }
            else if ((string)myData["animation"] == "depthpage")
            {
                mySlideshowBaseControl = new SlideshowDepthPageControl();
            }
            else if ((string)myData["animation"] == "fade")
            {
                mySlideshowBaseControl = new SlideshowFadeControl();
            }
            else if ((string)myData["animation"] == "fliphorizontal")
            {
                mySlideshowBaseControl = new SlideshowFlipHorizontalControl();
            }
            else if ((string)myData["animation"] == "rotatedown")
            {
                mySlideshowBaseControl = new SlideshowRotateDownControl();
            }
            else if ((string)myData["animation"] == "rotateup")
            {
                mySlideshowBaseControl = new SlideshowRotateUpControl();
            }
            else if ((string)myData["animation"] == "stack")
            {
                mySlideshowBaseControl = new SlideshowStackControl();
            }
            else if ((string)myData["animation"] == "tablet")
            {
                mySlideshowBaseControl = new SlideshowTabletControl();
            }
            else if ((string)myData["animation"] == "zoomin")
            {
                mySlideshowBaseControl = new SlideshowZoomInControl();
            }
            else if ((string)myData["animation"] == "zoomout")
            {
                mySlideshowBaseControl = new SlideshowZoomOutControl();
            }
            else if ((string)myData["animation"] == "zoomoutslide")
            {
                mySlideshowBaseControl = new SlideshowZoomOutSlideControl();
            }
            else
            {
                mySlideshowBaseControl = new SlideshowDefaultControl();
            }

            mySlideshowBaseControl.SetDataImage(myData["slideshow"]);
            mySlideshowBaseControl.SetScaleType((string)myData["scaletype"]);
            mySlideshowBaseControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);
            mySlideshowBaseControl.SetDataDirection((string)myData["direction"]);
            mySlideshowBaseControl.SetDataDuration((int)myData["duration"]);
            mySlideshowBaseControl.BeginSlideShow();

            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                mySlideshowBaseControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                mySlideshowBaseControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                mySlideshowBaseControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }

            mySlideshowBaseControl.SetValue(TagProperty, myBlockDetail);
            mySlideshowBaseControl.HorizontalAlignment = HorizontalAlignment.Left;
            mySlideshowBaseControl.VerticalAlignment = VerticalAlignment.Top;
            mySlideshowBaseControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            mySlideshowBaseControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            mySlideshowBaseControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return mySlideshowBaseControl;
        }

        private UserControl createNotFoundElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            NotFoundControl myNotFoundControl = new NotFoundControl();
            myNotFoundControl.SetValue(TagProperty, myBlockDetail);
            myNotFoundControl.HorizontalAlignment = HorizontalAlignment.Left;
            myNotFoundControl.VerticalAlignment = VerticalAlignment.Top;
            myNotFoundControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myNotFoundControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myNotFoundControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myNotFoundControl;
        }

        private UserControl createAnalogClockElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            AnalogClockControl myAnalogClockControl = new AnalogClockControl();

            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myAnalogClockControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myAnalogClockControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myAnalogClockControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }

            myAnalogClockControl.SetBackgroundColor((string)myData["bgcolor"]);

            myAnalogClockControl.SetValue(TagProperty, myBlockDetail);
            myAnalogClockControl.HorizontalAlignment = HorizontalAlignment.Center;
            myAnalogClockControl.VerticalAlignment = VerticalAlignment.Center;
            myAnalogClockControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myAnalogClockControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myAnalogClockControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myAnalogClockControl;
        }

        private UserControl createLiveStreamElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            LiveStreamControl myLiveStreamControl = new LiveStreamControl();

            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myLiveStreamControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myLiveStreamControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myLiveStreamControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }

            myLiveStreamControl.SetVideoURL((string)myData["url"]);

            myLiveStreamControl.SetValue(TagProperty, myBlockDetail);
            myLiveStreamControl.HorizontalAlignment = HorizontalAlignment.Left;
            myLiveStreamControl.VerticalAlignment = VerticalAlignment.Top;
            myLiveStreamControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myLiveStreamControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myLiveStreamControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myLiveStreamControl;
        }

        private UserControl createYoutubePlaylistElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            YoutubePlaylistControl myYoutubePlaylistControl = new YoutubePlaylistControl();

            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myYoutubePlaylistControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myYoutubePlaylistControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myYoutubePlaylistControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }

            myYoutubePlaylistControl.SetValue(TagProperty, myBlockDetail);
            myYoutubePlaylistControl.HorizontalAlignment = HorizontalAlignment.Left;
            myYoutubePlaylistControl.VerticalAlignment = VerticalAlignment.Top;
            myYoutubePlaylistControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myYoutubePlaylistControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myYoutubePlaylistControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            myYoutubePlaylistControl.SetYoutubePlayListID((string)myData["playlistid"]);
            return myYoutubePlaylistControl;
        }

        private UserControl createYoutubeElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            YoutubeControl myYoutubeControl = new YoutubeControl();
            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myYoutubeControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myYoutubeControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myYoutubeControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }

            myYoutubeControl.SetValue(TagProperty, myBlockDetail);
            myYoutubeControl.HorizontalAlignment = HorizontalAlignment.Left;
            myYoutubeControl.VerticalAlignment = VerticalAlignment.Top;
            myYoutubeControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myYoutubeControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myYoutubeControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            myYoutubeControl.SetYoutubeID((string)myData["videoid"]);
            return myYoutubeControl;
        }

        private UserControl createVideoProgramElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                FFMPEGVideoPlaylistControl myFFMPEGVideoPlaylistControl = new FFMPEGVideoPlaylistControl(this.cachedDownloadFile);
                myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
                myBlockDetail.IdleInteractiveAction = idle_interactive_action;
                myFFMPEGVideoPlaylistControl.setMetadata(myData);

                myFFMPEGVideoPlaylistControl.SetDataVideo(myData["videoprogram"]);

                myFFMPEGVideoPlaylistControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);

                if (myData.ContainsKey("crop"))
                {
                    myFFMPEGVideoPlaylistControl.Crop((string)myData["crop"]);
                }

                if (myData.ContainsKey("is_mute"))
                {
                    myFFMPEGVideoPlaylistControl.SetIsMuted((bool)myData["is_mute"]);
                }

                myFFMPEGVideoPlaylistControl.RunVideoProgram();
                if (link_campaign != "" && link_campaign != null)
                {
                    myBlockDetail.LinkCampaignID = link_campaign;
                    myFFMPEGVideoPlaylistControl.Click += new RoutedEventHandler(RunLinkCampaign);
                }
                else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
                {
                    myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                    myFFMPEGVideoPlaylistControl.Click += new RoutedEventHandler(RunLinkLayout);
                }
                else if (software_path != null && software_path != "")
                {
                    myBlockDetail.SoftwarePath = software_path;
                    myFFMPEGVideoPlaylistControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
                }
                myFFMPEGVideoPlaylistControl.SetValue(TagProperty, myBlockDetail);
                myFFMPEGVideoPlaylistControl.HorizontalAlignment = HorizontalAlignment.Left;
                myFFMPEGVideoPlaylistControl.VerticalAlignment = VerticalAlignment.Top;
                myFFMPEGVideoPlaylistControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
                myFFMPEGVideoPlaylistControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
                myFFMPEGVideoPlaylistControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
                return myFFMPEGVideoPlaylistControl;

            }
            else
            {
                VideoPlaylistControl myVideoPlaylistControl = new VideoPlaylistControl(this.cachedDownloadFile);
                myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
                myBlockDetail.IdleInteractiveAction = idle_interactive_action;
                myVideoPlaylistControl.SetDataVideo(myData["videoprogram"]);
                myVideoPlaylistControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);

                if (myData.ContainsKey("crop"))
                {
                    myVideoPlaylistControl.Crop((string)myData["crop"]);
                }

                if (myData.ContainsKey("is_mute"))
                {
                    myVideoPlaylistControl.SetIsMuted((bool)myData["is_mute"]);
                }
                myVideoPlaylistControl.RunVideoProgram();
                if (link_campaign != "" && link_campaign != null)
                {
                    myBlockDetail.LinkCampaignID = link_campaign;
                    myVideoPlaylistControl.Click += new RoutedEventHandler(RunLinkCampaign);
                }
                else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
                {
                    myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                    myVideoPlaylistControl.Click += new RoutedEventHandler(RunLinkLayout);
                }
                else if (software_path != null && software_path != "")
                {
                    myBlockDetail.SoftwarePath = software_path;
                    myVideoPlaylistControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
                }
                myVideoPlaylistControl.SetValue(TagProperty, myBlockDetail);
                myVideoPlaylistControl.HorizontalAlignment = HorizontalAlignment.Left;
                myVideoPlaylistControl.VerticalAlignment = VerticalAlignment.Top;
                myVideoPlaylistControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
                myVideoPlaylistControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
                myVideoPlaylistControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
                return myVideoPlaylistControl;
            }

        }

        private UserControl createMixedPlaylistElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                if (BrivevexConfig.player.web_engine == "webview")
                {
                    FFMPEGMixedPlaylistWebViewControl myFFMPEGMixedPlaylistWebViewControl = new FFMPEGMixedPlaylistWebViewControl(cachedDownloadFile);
                    myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
                    myBlockDetail.IdleInteractiveAction = idle_interactive_action;
                    var mixedMediaItems = new ArrayList();
                    for (int i = 0; i < myData["items"].Count; i++)
                    {
                        JsonObject item = myData["items"][i] as JsonObject;
                        if ((string)item["type"] == "image")
                        {
                            MixedMediaImage myMixedMediaImage = new MixedMediaImage();
                            myMixedMediaImage.type = "image";
                            myMixedMediaImage.source = (string)item["src"];
                            myMixedMediaImage.content_uuid = (string)item["content_uuid"];
                            myMixedMediaImage.content_name = (string)item["content_name"];
                            try
                            {
                                JsonObject myConfigObject = JsonValue.Parse((string)item["config"]) as JsonObject;
                                if (myConfigObject["slideshow_duration"] != null)
                                {
                                    myMixedMediaImage.image_slide_time = (int)myConfigObject["slideshow_duration"];
                                }
                                else
                                {
                                    myMixedMediaImage.image_slide_time = 5;
                                }
                            }
                            catch (Exception err)
                            {
                                myMixedMediaImage.image_slide_time = 5;
                            }
                            mixedMediaItems.Add(myMixedMediaImage);
                        }
                        else if ((string)item["type"] == "video")
                        {
                            MixedMediaVideo myMixedMediaVideo = new MixedMediaVideo();
                            myMixedMediaVideo.type = "video";
                            myMixedMediaVideo.source = (string)item["src"];
                            myMixedMediaVideo.content_uuid = (string)item["content_uuid"];
                            myMixedMediaVideo.content_name = (string)item["content_name"];
                            mixedMediaItems.Add(myMixedMediaVideo);

                        }
                        else if ((string)item["type"] == "website")
                        {
                            MixedMediaWebsite myMixedMediaWebsite = new MixedMediaWebsite();
                            myMixedMediaWebsite.type = "website";
                            myMixedMediaWebsite.source = (string)item["src"];
                            myMixedMediaWebsite.content_uuid = (string)item["content_uuid"];
                            myMixedMediaWebsite.content_name = (string)item["content_name"];
                            try
                            {
                                JsonObject myConfigObject = JsonValue.Parse((string)item["config"]) as JsonObject;
                                if (myConfigObject["duration"] != null)
                                {
                                    myMixedMediaWebsite.website_time = (int)myConfigObject["duration"];
                                }
                                else
                                {
                                    myMixedMediaWebsite.website_time = 5;
                                }
                            }
                            catch (Exception err)
                            {
                                myMixedMediaWebsite.website_time = 5;
                            }
                            mixedMediaItems.Add(myMixedMediaWebsite);
                        }
                    }

                    myFFMPEGMixedPlaylistWebViewControl.SetMixedMediaItems(mixedMediaItems);

                    myFFMPEGMixedPlaylistWebViewControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);

                    if (myData.ContainsKey("crop"))
                    {
                        myFFMPEGMixedPlaylistWebViewControl.Crop((string)myData["crop"]);
                    }

                    if (myData.ContainsKey("is_mute"))
                    {
                        myFFMPEGMixedPlaylistWebViewControl.SetIsMuted((bool)myData["is_mute"]);
                    }

                    myFFMPEGMixedPlaylistWebViewControl.StartPlay();
                    if (link_campaign != "" && link_campaign != null)
                    {
                        myBlockDetail.LinkCampaignID = link_campaign;
                        myFFMPEGMixedPlaylistWebViewControl.Click += new RoutedEventHandler(RunLinkCampaign);
                    }
                    else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
                    {
                        myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                        myFFMPEGMixedPlaylistWebViewControl.Click += new RoutedEventHandler(RunLinkLayout);
                    }
                    else if (software_path != null && software_path != "")
                    {
                        myBlockDetail.SoftwarePath = software_path;
                        myFFMPEGMixedPlaylistWebViewControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
                    }
                    myFFMPEGMixedPlaylistWebViewControl.SetValue(TagProperty, myBlockDetail);
                    myFFMPEGMixedPlaylistWebViewControl.HorizontalAlignment = HorizontalAlignment.Left;
                    myFFMPEGMixedPlaylistWebViewControl.VerticalAlignment = VerticalAlignment.Top;
                    myFFMPEGMixedPlaylistWebViewControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
                    myFFMPEGMixedPlaylistWebViewControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
                    myFFMPEGMixedPlaylistWebViewControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
                    return myFFMPEGMixedPlaylistWebViewControl;
                }
                else
                {
                    FFMPEGMixedPlaylistControl myFFMPEGMixedPlaylistControl = new FFMPEGMixedPlaylistControl(cachedDownloadFile);
                    myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
                    myBlockDetail.IdleInteractiveAction = idle_interactive_action;
                    var mixedMediaItems = new ArrayList();
                    for (int i = 0; i < myData["items"].Count; i++)
                    {
                        JsonObject item = myData["items"][i] as JsonObject;
                        if ((string)item["type"] == "image")
                        {
                            MixedMediaImage myMixedMediaImage = new MixedMediaImage();
                            myMixedMediaImage.type = "image";
                            myMixedMediaImage.source = (string)item["src"];
                            myMixedMediaImage.content_uuid = (string)item["content_uuid"];
                            myMixedMediaImage.content_name = (string)item["content_name"];
                            try
                            {
                                JsonObject myConfigObject = JsonValue.Parse((string)item["config"]) as JsonObject;
                                if (myConfigObject["slideshow_duration"] != null)
                                {
                                    myMixedMediaImage.image_slide_time = (int)myConfigObject["slideshow_duration"];
                                }
                                else
                                {
                                    myMixedMediaImage.image_slide_time = 5;
                                }
                            }
                            catch (Exception err)
                            {
                                myMixedMediaImage.image_slide_time = 5;
                            }
                            mixedMediaItems.Add(myMixedMediaImage);
                        }
                        else if ((string)item["type"] == "video")
                        {
                            MixedMediaVideo myMixedMediaVideo = new MixedMediaVideo();
                            myMixedMediaVideo.type = "video";
                            myMixedMediaVideo.source = (string)item["src"];
                            myMixedMediaVideo.content_uuid = (string)item["content_uuid"];
                            myMixedMediaVideo.content_name = (string)item["content_name"];
                            mixedMediaItems.Add(myMixedMediaVideo);

                        }
                        else if ((string)item["type"] == "website")
                        {
                            MixedMediaWebsite myMixedMediaWebsite = new MixedMediaWebsite();
                            myMixedMediaWebsite.type = "website";
                            myMixedMediaWebsite.source = (string)item["src"];
                            myMixedMediaWebsite.content_uuid = (string)item["content_uuid"];
                            myMixedMediaWebsite.content_name = (string)item["content_name"];
                            try
                            {
                                JsonObject myConfigObject = JsonValue.Parse((string)item["config"]) as JsonObject;
                                if (myConfigObject["duration"] != null)
                                {
                                    myMixedMediaWebsite.website_time = (int)myConfigObject["duration"];
                                }
                                else
                                {
                                    myMixedMediaWebsite.website_time = 5;
                                }
                            }
                            catch (Exception err)
                            {
                                myMixedMediaWebsite.website_time = 5;
                            }
                            mixedMediaItems.Add(myMixedMediaWebsite);
                        }
                    }

                    myFFMPEGMixedPlaylistControl.SetMixedMediaItems(mixedMediaItems);

                    myFFMPEGMixedPlaylistControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);

                    if (myData.ContainsKey("crop"))
                    {
                        myFFMPEGMixedPlaylistControl.Crop((string)myData["crop"]);
                    }

                    if (myData.ContainsKey("is_mute"))
                    {
                        myFFMPEGMixedPlaylistControl.SetIsMuted((bool)myData["is_mute"]);
                    }

                    myFFMPEGMixedPlaylistControl.StartPlay();
                    if (link_campaign != "" && link_campaign != null)
                    {
                        myBlockDetail.LinkCampaignID = link_campaign;
                        myFFMPEGMixedPlaylistControl.Click += new RoutedEventHandler(RunLinkCampaign);
                    }
                    else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
                    {
                        myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                        myFFMPEGMixedPlaylistControl.Click += new RoutedEventHandler(RunLinkLayout);
                    }
                    else if (software_path != null && software_path != "")
                    {
                        myBlockDetail.SoftwarePath = software_path;
                        myFFMPEGMixedPlaylistControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
                    }
                    myFFMPEGMixedPlaylistControl.SetValue(TagProperty, myBlockDetail);
                    myFFMPEGMixedPlaylistControl.HorizontalAlignment = HorizontalAlignment.Left;
                    myFFMPEGMixedPlaylistControl.VerticalAlignment = VerticalAlignment.Top;
                    myFFMPEGMixedPlaylistControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
                    myFFMPEGMixedPlaylistControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
                    myFFMPEGMixedPlaylistControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
                    return myFFMPEGMixedPlaylistControl;
                }

            }
            else
            {
                if (BrivevexConfig.player.web_engine == "webview")
                {
                    MixedPlaylistWebViewControl myMixedPlaylistControl = new MixedPlaylistWebViewControl(cachedDownloadFile);
                    myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
                    myBlockDetail.IdleInteractiveAction = idle_interactive_action;
                    var mixedMediaItems = new ArrayList();
                    for (int i = 0; i < myData["items"].Count; i++)
                    {
                        JsonObject item = myData["items"][i] as JsonObject;
                        if ((string)item["type"] == "image")
                        {
                            MixedMediaImage myMixedMediaImage = new MixedMediaImage();
                            myMixedMediaImage.type = "image";
                            myMixedMediaImage.source = (string)item["src"];
                            myMixedMediaImage.content_uuid = (string)item["content_uuid"];
                            myMixedMediaImage.content_name = (string)item["content_name"];

                            try
                            {
                                JsonObject myConfigObject = JsonValue.Parse((string)item["config"]) as JsonObject;
                                if (myConfigObject["slideshow_duration"] != null)
                                {
                                    myMixedMediaImage.image_slide_time = (int)myConfigObject["slideshow_duration"];
                                }
                                else
                                {
                                    myMixedMediaImage.image_slide_time = 5;
                                }
                            }
                            catch (Exception err)
                            {
                                myMixedMediaImage.image_slide_time = 5;
                            }
                            mixedMediaItems.Add(myMixedMediaImage);
                        }
                        else if ((string)item["type"] == "video")
                        {
                            MixedMediaVideo myMixedMediaVideo = new MixedMediaVideo();
                            myMixedMediaVideo.type = "video";
                            myMixedMediaVideo.source = (string)item["src"];
                            myMixedMediaVideo.content_uuid = (string)item["content_uuid"];
                            myMixedMediaVideo.content_name = (string)item["content_name"];
                            mixedMediaItems.Add(myMixedMediaVideo);

                        }
                        else if ((string)item["type"] == "website")
                        {
                            MixedMediaWebsite myMixedMediaWebsite = new MixedMediaWebsite();
                            myMixedMediaWebsite.type = "website";
                            myMixedMediaWebsite.source = (string)item["src"];
                            myMixedMediaWebsite.content_uuid = (string)item["content_uuid"];
                            myMixedMediaWebsite.content_name = (string)item["content_name"];
                            try
                            {
                                JsonObject myConfigObject = JsonValue.Parse((string)item["config"]) as JsonObject;
                                if (myConfigObject["duration"] != null)
                                {
                                    myMixedMediaWebsite.website_time = (int)myConfigObject["duration"];
                                }
                                else
                                {
                                    myMixedMediaWebsite.website_time = 5;
                                }
                            }
                            catch (Exception err)
                            {
                                myMixedMediaWebsite.website_time = 5;
                            }
                            mixedMediaItems.Add(myMixedMediaWebsite);
                        }
                    }

                    myMixedPlaylistControl.SetMixedMediaItems(mixedMediaItems);

                    myMixedPlaylistControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);

                    if (myData.ContainsKey("crop"))
                    {
                        myMixedPlaylistControl.Crop((string)myData["crop"]);
                    }

                    if (myData.ContainsKey("is_mute"))
                    {
                        myMixedPlaylistControl.SetIsMuted((bool)myData["is_mute"]);
                    }

                    myMixedPlaylistControl.StartPlay();
                    if (link_campaign != "" && link_campaign != null)
                    {
                        myBlockDetail.LinkCampaignID = link_campaign;
                        myMixedPlaylistControl.Click += new RoutedEventHandler(RunLinkCampaign);
                    }
                    else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
                    {
                        myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                        myMixedPlaylistControl.Click += new RoutedEventHandler(RunLinkLayout);
                    }
                    else if (software_path != null && software_path != "")
                    {
                        myBlockDetail.SoftwarePath = software_path;
                        myMixedPlaylistControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
                    }
                    myMixedPlaylistControl.SetValue(TagProperty, myBlockDetail);
                    myMixedPlaylistControl.HorizontalAlignment = HorizontalAlignment.Left;
                    myMixedPlaylistControl.VerticalAlignment = VerticalAlignment.Top;
                    myMixedPlaylistControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
                    myMixedPlaylistControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
                    myMixedPlaylistControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
                    return myMixedPlaylistControl;
                }
                else
                {
                    MixedPlaylistControl myMixedPlaylistControl = new MixedPlaylistControl(cachedDownloadFile);
                    myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
                    myBlockDetail.IdleInteractiveAction = idle_interactive_action;
                    var mixedMediaItems = new ArrayList();
                    for (int i = 0; i < myData["items"].Count; i++)
                    {
                        JsonObject item = myData["items"][i] as JsonObject;
                        if ((string)item["type"] == "image")
                        {
                            MixedMediaImage myMixedMediaImage = new MixedMediaImage();
                            myMixedMediaImage.type = "image";
                            myMixedMediaImage.source = (string)item["src"];
                            myMixedMediaImage.content_uuid = (string)item["content_uuid"];
                            myMixedMediaImage.content_name = (string)item["content_name"];

                            try
                            {
                                JsonObject myConfigObject = JsonValue.Parse((string)item["config"]) as JsonObject;
                                if (myConfigObject["slideshow_duration"] != null)
                                {
                                    myMixedMediaImage.image_slide_time = (int)myConfigObject["slideshow_duration"];
                                }
                                else
                                {
                                    myMixedMediaImage.image_slide_time = 5;
                                }
                            }
                            catch (Exception err)
                            {
                                myMixedMediaImage.image_slide_time = 5;
                            }
                            mixedMediaItems.Add(myMixedMediaImage);
                        }
                        else if ((string)item["type"] == "video")
                        {
                            MixedMediaVideo myMixedMediaVideo = new MixedMediaVideo();
                            myMixedMediaVideo.type = "video";
                            myMixedMediaVideo.source = (string)item["src"];
                            myMixedMediaVideo.content_uuid = (string)item["content_uuid"];
                            myMixedMediaVideo.content_name = (string)item["content_name"];
                            mixedMediaItems.Add(myMixedMediaVideo);

                        }
                        else if ((string)item["type"] == "website")
                        {
                            MixedMediaWebsite myMixedMediaWebsite = new MixedMediaWebsite();
                            myMixedMediaWebsite.type = "website";
                            myMixedMediaWebsite.source = (string)item["src"];
                            myMixedMediaWebsite.content_uuid = (string)item["content_uuid"];
                            myMixedMediaWebsite.content_name = (string)item["content_name"];
                            try
                            {
                                JsonObject myConfigObject = JsonValue.Parse((string)item["config"]) as JsonObject;
                                if (myConfigObject["duration"] != null)
                                {
                                    myMixedMediaWebsite.website_time = (int)myConfigObject["duration"];
                                }
                                else
                                {
                                    myMixedMediaWebsite.website_time = 5;
                                }
                            }
                            catch (Exception err)
                            {
                                myMixedMediaWebsite.website_time = 5;
                            }
                            mixedMediaItems.Add(myMixedMediaWebsite);
                        }
                    }

                    myMixedPlaylistControl.SetMixedMediaItems(mixedMediaItems);

                    myMixedPlaylistControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);

                    if (myData.ContainsKey("crop"))
                    {
                        myMixedPlaylistControl.Crop((string)myData["crop"]);
                    }

                    if (myData.ContainsKey("is_mute"))
                    {
                        myMixedPlaylistControl.SetIsMuted((bool)myData["is_mute"]);
                    }

                    myMixedPlaylistControl.StartPlay();
                    if (link_campaign != "" && link_campaign != null)
                    {
                        myBlockDetail.LinkCampaignID = link_campaign;
                        myMixedPlaylistControl.Click += new RoutedEventHandler(RunLinkCampaign);
                    }
                    else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
                    {
                        myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                        myMixedPlaylistControl.Click += new RoutedEventHandler(RunLinkLayout);
                    }
                    else if (software_path != null && software_path != "")
                    {
                        myBlockDetail.SoftwarePath = software_path;
                        myMixedPlaylistControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
                    }
                    myMixedPlaylistControl.SetValue(TagProperty, myBlockDetail);
                    myMixedPlaylistControl.HorizontalAlignment = HorizontalAlignment.Left;
                    myMixedPlaylistControl.VerticalAlignment = VerticalAlignment.Top;
                    myMixedPlaylistControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
                    myMixedPlaylistControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
                    myMixedPlaylistControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
                    return myMixedPlaylistControl;
                }
                
            }
           
        }

        private UserControl createDateTimeElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            DateTimeControl myDateTimeControl = new DateTimeControl();
            myDateTimeControl.SetFormat((string)myData["format"]);
            myDateTimeControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);
            myDateTimeControl.SetFontColor((string)myData["color"]);
            myDateTimeControl.SetFontFamily((string)myData["font"], myData.ContainsKey("fontObject") ? myData["fontObject"] as JsonObject : null);

            myDateTimeControl.BeginDateTime();

            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myDateTimeControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myDateTimeControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myDateTimeControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }

            myDateTimeControl.SetValue(TagProperty, myBlockDetail);
            myDateTimeControl.HorizontalAlignment = HorizontalAlignment.Left;
            myDateTimeControl.VerticalAlignment = VerticalAlignment.Top;
            myDateTimeControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myDateTimeControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myDateTimeControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myDateTimeControl;
        }

        private UserControl createWebEmbeddedElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            WebEmbeddedControl myWebEmbeddedControl = new WebEmbeddedControl();
            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            myWebEmbeddedControl.SetTextHTML((string)myData["content"]);
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myWebEmbeddedControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myWebEmbeddedControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myWebEmbeddedControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }
            myWebEmbeddedControl.SetValue(TagProperty, myBlockDetail);
            myWebEmbeddedControl.HorizontalAlignment = HorizontalAlignment.Left;
            myWebEmbeddedControl.VerticalAlignment = VerticalAlignment.Top;
            myWebEmbeddedControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myWebEmbeddedControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myWebEmbeddedControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myWebEmbeddedControl;
        }

        private UserControl createWebBrowserElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            WebBrowserControl myWebBrowserControl = new WebBrowserControl();
            myWebBrowserControl.SetWebURL((string)myData["url"]);
            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            myWebBrowserControl.SetValue(TagProperty, myBlockDetail);
            myWebBrowserControl.HorizontalAlignment = HorizontalAlignment.Left;
            myWebBrowserControl.VerticalAlignment = VerticalAlignment.Top;
            myWebBrowserControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myWebBrowserControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myWebBrowserControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myWebBrowserControl;
        }

        private UserControl createWebURLElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            WebURLControl myWebURLControl = new WebURLControl();

            string url = (string)myData["url"];

            if (myData.ContainsKey("device_id_qs") && (string)myData["device_id_qs"] == "1")
            {
                if(url.IndexOf("?") > 0)
                {
                    url = url + "&device_id=" + BrivevexConfig.player.device_id;
                }
                else
                {
                    url = url + "?device_id=" + BrivevexConfig.player.device_id;
                }
            }
            myWebURLControl.SetWebURL(url);
            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
            }
            myWebURLControl.SetValue(TagProperty, myBlockDetail);
            myWebURLControl.HorizontalAlignment = HorizontalAlignment.Left;
            myWebURLControl.VerticalAlignment = VerticalAlignment.Top;
            myWebURLControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myWebURLControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myWebURLControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myWebURLControl;
        }

        private UserControl createPDFElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            WebBrowserControl myWebBrowserControl = new WebBrowserControl();

            var fileURL = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFile[(string)myData["src"]];
            Console.WriteLine("LOCAL FILE: " + fileURL);
            myWebBrowserControl.SetWebURL(fileURL);
            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            myWebBrowserControl.SetValue(TagProperty, myBlockDetail);
            myWebBrowserControl.HorizontalAlignment = HorizontalAlignment.Left;
            myWebBrowserControl.VerticalAlignment = VerticalAlignment.Top;
            myWebBrowserControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myWebBrowserControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myWebBrowserControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myWebBrowserControl;
        }

        private UserControl createHTMLEditorElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            TextMessageControl myTextMessageControl = new TextMessageControl();
            myTextMessageControl.SetTextHTML((string)myData["text"]);
            myTextMessageControl.SetBackgroundColor((string)myData["bgcolor"]);
            myTextMessageControl.SetFontColor((string)myData["color"]);

            if (myData.ContainsKey("fontObject"))
            {
                myTextMessageControl.SetFontFamily((string)myData["font"], myData["fontObject"] as JsonObject);
            }
            else
            {
                myTextMessageControl.SetFontFamily((string)myData["font"]);
            }

            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            myTextMessageControl.SetAlpha(Double.Parse((string)myData["bgalpha"]));
            myTextMessageControl.SetAlignment((string)myData["alignment"]);
            myTextMessageControl.BeginTextMessageAnimation((string)myData["animation"]);

            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myTextMessageControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myTextMessageControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myTextMessageControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }
            myTextMessageControl.SetValue(TagProperty, myBlockDetail);
            myTextMessageControl.HorizontalAlignment = HorizontalAlignment.Left;
            myTextMessageControl.VerticalAlignment = VerticalAlignment.Top;
            myTextMessageControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myTextMessageControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myTextMessageControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myTextMessageControl;
        }

        private UserControl createTextMessageElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            TextMessageControl myTextMessageControl = new TextMessageControl();
            myTextMessageControl.SetTextMessage((string)myData["text"]);
            myTextMessageControl.SetFontWeight((string)myData["textstyle"]);
            myTextMessageControl.SetBackgroundColor((string)myData["bgcolor"]);
            myTextMessageControl.SetFontColor((string)myData["color"]);

            if (myData.ContainsKey("text_shadow") && (int)myData["text_shadow"] == 1)
            {
                myTextMessageControl.setShadowColor((string)myData["text_shadow_color"]);
            }

            if (myData.ContainsKey("fontObject"))
            {
                myTextMessageControl.SetFontFamily((string)myData["font"], myData["fontObject"] as JsonObject);
            }
            else
            {
                myTextMessageControl.SetFontFamily((string)myData["font"]);
            }
            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            myTextMessageControl.SetAlpha(Double.Parse((string)myData["bgalpha"]));
            myTextMessageControl.SetAlignment((string)myData["alignment"]);

            if (myData.ContainsKey("underline"))
            {
                myTextMessageControl.SetUnderline((string)myData["underline"]);
            }
            myTextMessageControl.BeginTextMessageAnimation((string)myData["animation"]);

            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myTextMessageControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myTextMessageControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myTextMessageControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }
            myTextMessageControl.SetValue(TagProperty, myBlockDetail);
            myTextMessageControl.HorizontalAlignment = HorizontalAlignment.Left;
            myTextMessageControl.VerticalAlignment = VerticalAlignment.Top;
            myTextMessageControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myTextMessageControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myTextMessageControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myTextMessageControl;
        }

        private UserControl createMarqueeElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            Console.WriteLine("CREATE MARQUEE ELEMENT");
            MarqueeHTMLControl myMarqueeHTMLControl = new MarqueeHTMLControl();
            myMarqueeHTMLControl.SetTextMessage((string)myData["text"]);
            myMarqueeHTMLControl.SetFontColor((string)myData["color"]);
            myMarqueeHTMLControl.SetFontFamily((string)myData["font"]);
            myMarqueeHTMLControl.SetFontWeight((string)myData["textstyle"]);

            if (myData.ContainsKey("text_shadow") && (int)myData["text_shadow"] == 1)
            {
                Console.WriteLine("SHADOW COLOR ENABLE");
            }

            myMarqueeHTMLControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);

            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myMarqueeHTMLControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myMarqueeHTMLControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myMarqueeHTMLControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }
            myMarqueeHTMLControl.SetValue(TagProperty, myBlockDetail);
            myMarqueeHTMLControl.HorizontalAlignment = HorizontalAlignment.Left;
            myMarqueeHTMLControl.VerticalAlignment = VerticalAlignment.Top;
            myMarqueeHTMLControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myMarqueeHTMLControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myMarqueeHTMLControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            myMarqueeHTMLControl.SetSpeed((string)myData["speed"]);
            myMarqueeHTMLControl.RunMarquee();
            Console.WriteLine("CREATE MARQUEE ELEMENT END");
            return myMarqueeHTMLControl;
        }

        private UserControl createRSSFeedScrollingElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            RSSFeedScrollingControl myRSSFeedScrollingControl = new RSSFeedScrollingControl();
            myRSSFeedScrollingControl.SetURL((string)myData["url"]);
            myRSSFeedScrollingControl.SetFontWeight((string)myData["textstyle"]);
            if (myData.ContainsKey("fontObject"))
            {
                myRSSFeedScrollingControl.SetFontFamily((string)myData["font"], myData["fontObject"] as JsonObject);
            }
            else
            {
                myRSSFeedScrollingControl.SetFontFamily((string)myData["font"]);
            }
            myRSSFeedScrollingControl.SetFontColor((string)myData["color"]);
            myRSSFeedScrollingControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);

            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myRSSFeedScrollingControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myRSSFeedScrollingControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myRSSFeedScrollingControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }
            myRSSFeedScrollingControl.SetValue(TagProperty, myBlockDetail);
            myRSSFeedScrollingControl.HorizontalAlignment = HorizontalAlignment.Left;
            myRSSFeedScrollingControl.VerticalAlignment = VerticalAlignment.Top;
            myRSSFeedScrollingControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myRSSFeedScrollingControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myRSSFeedScrollingControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            myRSSFeedScrollingControl.ValidateSize();
            myRSSFeedScrollingControl.SetSpeed((string)myData["speed"]);
            myRSSFeedScrollingControl.BeginMarquee(this.GetWidth_PixelFromRatio(myBlockDetail.Width));
            return myRSSFeedScrollingControl;
        }

        private UserControl createAnimationElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            AnimationControl myAnimationControl = new AnimationControl();
            if (!cachedDownloadFile.ContainsKey((string)myData["src"]))
            {
                if (BrivevexConfig.IsConnectingToInternet())
                {
                    Console.WriteLine("OPEN MAIN WINDOWS AT createAnimationElement");
                    this.openMainWindow();
                    return myAnimationControl;
                }

            }
            else
            {
                var fileURL = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFile[(string)myData["src"]];
                myAnimationControl.SetImageURL(fileURL);
            }

            myAnimationControl.SetScaleType((string)myData["scaletype"]);
            myAnimationControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);

            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myAnimationControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myAnimationControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myAnimationControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }

            myAnimationControl.SetValue(TagProperty, myBlockDetail);
            myAnimationControl.HorizontalAlignment = HorizontalAlignment.Left;
            myAnimationControl.VerticalAlignment = VerticalAlignment.Top;
            myAnimationControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myAnimationControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myAnimationControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myAnimationControl;
        }

        private UserControl createVideoElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                FFMPEGVideoControl myFFMPEGVideoControl = new FFMPEGVideoControl();
                myFFMPEGVideoControl.setMetadata(myData);
                if (!cachedDownloadFile.ContainsKey((string)myData["src"]))
                {
                    if (BrivevexConfig.IsConnectingToInternet())
                    {
                        Console.WriteLine("OPEN MAIN WINDOWS AT createVideoElement");
                        this.openMainWindow();
                        return myFFMPEGVideoControl;
                    }
                }
                else
                {
                    var videoURL = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFile[(string)myData["src"]];
                    myFFMPEGVideoControl.SetVideoURL(videoURL);
                }

                myFFMPEGVideoControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);

                if (myData.ContainsKey("crop"))
                {
                    myFFMPEGVideoControl.Crop((string)myData["crop"]);
                }

                if (myData.ContainsKey("is_mute"))
                {
                    myFFMPEGVideoControl.SetIsMuted((bool)myData["is_mute"]);
                }

                myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
                myBlockDetail.IdleInteractiveAction = idle_interactive_action;
                if (link_campaign != "" && link_campaign != null)
                {
                    myBlockDetail.LinkCampaignID = link_campaign;
                    myFFMPEGVideoControl.Click += new RoutedEventHandler(RunLinkCampaign);
                }
                else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
                {
                    myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                    myFFMPEGVideoControl.Click += new RoutedEventHandler(RunLinkLayout);
                }
                else if (software_path != null && software_path != "")
                {
                    myBlockDetail.SoftwarePath = software_path;
                    myFFMPEGVideoControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
                }

                myFFMPEGVideoControl.SetValue(TagProperty, myBlockDetail);
                myFFMPEGVideoControl.HorizontalAlignment = HorizontalAlignment.Left;
                myFFMPEGVideoControl.VerticalAlignment = VerticalAlignment.Top;
                myFFMPEGVideoControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
                myFFMPEGVideoControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
                myFFMPEGVideoControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
                return myFFMPEGVideoControl;

            }
            else
            {
                VideoControl myVideoControl = new VideoControl();
                myVideoControl.setMetadata(myData);
                if (!cachedDownloadFile.ContainsKey((string)myData["src"]))
                {
                    if (BrivevexConfig.IsConnectingToInternet())
                    {
                        Console.WriteLine("OPEN MAIN WINDOWS AT createVideoElement");
                        this.openMainWindow();
                        return myVideoControl;
                    }
                }
                else
                {
                    var videoURL = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFile[(string)myData["src"]];
                    myVideoControl.SetVideoURL(videoURL);
                }

                myVideoControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);

                if (myData.ContainsKey("crop"))
                {
                    myVideoControl.Crop((string)myData["crop"]);
                }

                if (myData.ContainsKey("is_mute"))
                {
                    myVideoControl.SetIsMuted((bool)myData["is_mute"]);
                }

                myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
                myBlockDetail.IdleInteractiveAction = idle_interactive_action;
                if (link_campaign != "" && link_campaign != null)
                {
                    myBlockDetail.LinkCampaignID = link_campaign;
                    myVideoControl.Click += new RoutedEventHandler(RunLinkCampaign);
                }
                else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
                {
                    myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                    myVideoControl.Click += new RoutedEventHandler(RunLinkLayout);
                }
                else if (software_path != null && software_path != "")
                {
                    myBlockDetail.SoftwarePath = software_path;
                    myVideoControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
                }

                myVideoControl.SetValue(TagProperty, myBlockDetail);
                myVideoControl.HorizontalAlignment = HorizontalAlignment.Left;
                myVideoControl.VerticalAlignment = VerticalAlignment.Top;
                myVideoControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
                myVideoControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
                myVideoControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
                return myVideoControl;
            }
        }

        private UserControl createImageElement(BlockDetail myBlockDetail, JsonObject myData, string link_campaign, string link_inside_layout_direction, int idle_interactive_duration, string idle_interactive_action, string software_path)
        {
            ImageControl myImageControl = new ImageControl();
            myImageControl.setMetadata(myData);
            if (myData["image"] == null)
            {
                myImageControl.SetValue(TagProperty, myBlockDetail);
                return myImageControl;
            }

            if (!cachedDownloadFile.ContainsKey((string)myData["image"]["o"]))
            {
                if (BrivevexConfig.IsConnectingToInternet())
                {
                    Console.WriteLine("OPEN MAIN WINDOWS AT createImageElement");
                    this.openMainWindow();
                    return myImageControl;
                }

            }
            else
            {
                var imageURL = BrivevexConfig.LOCAL_DIRECTORY + cachedDownloadFile[(string)myData["image"]["o"]];
                myImageControl.SetImageURL(imageURL);
            }

            myImageControl.SetScaleType((string)myData["scaletype"]);
            myImageControl.SetBackgroundColor((string)myData["bgcolor"], (string)myData["transparent"]);
            myImageControl.BeginImageAnimation((string)myData["animation"]);

            myBlockDetail.IdleInteractiveDuration = idle_interactive_duration;
            myBlockDetail.IdleInteractiveAction = idle_interactive_action;
            Console.WriteLine("LINK CAMPAIGN: " + link_campaign);
            if (link_campaign != "" && link_campaign != null)
            {
                myBlockDetail.LinkCampaignID = link_campaign;
                myImageControl.Click += new RoutedEventHandler(RunLinkCampaign);
            }
            else if (link_inside_layout_direction == "1" || link_inside_layout_direction == "-1")
            {
                myBlockDetail.LinkInsideLayoutDirection = link_inside_layout_direction;
                myImageControl.Click += new RoutedEventHandler(RunLinkLayout);
            }
            else if (software_path != null && software_path != "")
            {
                myBlockDetail.SoftwarePath = software_path;
                myImageControl.Click += new RoutedEventHandler(RunLinkAnotherSoftware);
            }

            myImageControl.SetValue(TagProperty, myBlockDetail);
            myImageControl.HorizontalAlignment = HorizontalAlignment.Left;
            myImageControl.VerticalAlignment = VerticalAlignment.Top;
            myImageControl.Margin = new Thickness(this.GetWidth_PixelFromRatio(myBlockDetail.Left), this.GetHeight_PixelFromRatio(myBlockDetail.Top), 0, 0);
            myImageControl.Width = this.GetWidth_PixelFromRatio(myBlockDetail.Width);
            myImageControl.Height = this.GetHeight_PixelFromRatio(myBlockDetail.Height);
            return myImageControl;
        }

        private void RootWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            this.myGrid.Children.Clear();
            if (this.myTimer != null)
            {
                this.myTimer.Dispose();
                this.myTimer = null;
            }

            if(adsReportTimer != null)
            {
                adsReportTimer.Dispose();
                adsReportTimer = null;
            }

            if(myRefreshCampaignTimer != null)
            {
                myRefreshCampaignTimer.Dispose();
                myRefreshCampaignTimer = null;
            }

            if(idleToAnotherSoftwareTimer != null)
            {
                idleToAnotherSoftwareTimer.Dispose();
                idleToAnotherSoftwareTimer = null;
            }

            if(autoCaptureScreenTimer != null)
            {
                autoCaptureScreenTimer.Dispose();
                autoCaptureScreenTimer = null;
            }

            if (myMediaPlayer != null)
            {
                myMediaPlayer.Stop();
                myMediaPlayer.Close();
            }
            Console.WriteLine("NOT FOUND WEB BROWSER1");
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        private void RootWindow_Closed(object sender, EventArgs e)
        {
            this.myGrid.Children.Clear();
            if (this.myTimer != null)
            {
                this.myTimer.Dispose();
                this.myTimer = null;
            }
            if (myMediaPlayer != null)
            {
                myMediaPlayer.Stop();
                myMediaPlayer.Close();
            }
            Console.WriteLine("NOT FOUND WEB BROWSER2");
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        private void RootWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            lastInteractiveTimestamp = (int)DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        }

        private void RootWindow_Deactivated(object sender, EventArgs e)
        {
        }

        private bool isExistsInCache(string remoteFile)
        {
                if (this.cachedDownloadFile.ContainsKey(remoteFile))
                {
                    return true;
                }
            
            return false;
        }

        private void checkCampaignFiles(JsonObject targetCampaign)
        {
            int boundaryLayout = targetCampaign["layouts"].Count;
            for (int layoutIndex = 0; layoutIndex < boundaryLayout; layoutIndex++)
            {
                if (targetCampaign["layouts"][layoutIndex].ContainsKey("audios"))
                {
                    int totalAudio = targetCampaign["layouts"][layoutIndex]["audios"].Count;
                    for (int audioIndex = 0; audioIndex < totalAudio; audioIndex++)
                    {
                        string audioRemote = (string)targetCampaign["layouts"][layoutIndex]["audios"][audioIndex];

                        if (!isExistsInCache(audioRemote))
                        {
                            Console.WriteLine("REMOTE URL: " + audioRemote);
                            Console.WriteLine("OPEN MAIN WINDOWS AT checkCampaignFiles 1");
                            this.openMainWindow();
                            return;
                        }
                    }
                }
                else if (targetCampaign["layouts"][layoutIndex].ContainsKey("audio_src"))
                {
                    string audioRemote = (string)targetCampaign["layouts"][layoutIndex]["audio_src"];

                    if (!isExistsInCache(audioRemote))
                    {
                        Console.WriteLine("OPEN MAIN WINDOWS AT checkCampaignFiles 2");
                        this.openMainWindow();
                        return;
                    }
                }

                int boundaryBlock = targetCampaign["layouts"][layoutIndex]["blocks"].Count;
                for (int blockIndex = 0; blockIndex < boundaryBlock; blockIndex++)
                {
                    int boundaryTimeline = targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"].Count;
                    for (int timelineIndex = 0; timelineIndex < boundaryTimeline; timelineIndex++)
                    {
                        if ((string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["feature_name"] == "image")
                        {
                            string jsonData = (string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["jsondata"];
                            JsonObject dataImageElement = JsonValue.Parse(jsonData) as JsonObject;
                            if (dataImageElement["image"] == null)
                            {
                                continue;
                            }
                            string imageRemote = (string)dataImageElement["image"]["o"];
                            if (!isExistsInCache(imageRemote))
                            {
                                Console.WriteLine("OPEN MAIN WINDOWS AT checkCampaignFiles 3");
                                this.openMainWindow();
                                return;
                            }

                        }
                        else if ((string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["feature_name"] == "video")
                        {
                            string jsonData = (string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["jsondata"];
                            JsonObject dataVideoElement = JsonValue.Parse(jsonData) as JsonObject;
                            string videoRemote = (string)dataVideoElement["src"];

                            if (!isExistsInCache(videoRemote))
                            {
                                Console.WriteLine("OPEN MAIN WINDOWS AT checkCampaignFiles 4");
                                this.openMainWindow();
                                return;
                            }
                        }
                        else if ((string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["feature_name"] == "slideshow")
                        {
                            string jsonData = (string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["jsondata"];
                            JsonObject dataSlideShowElement = JsonValue.Parse(jsonData) as JsonObject;
                            for (int slideShowIndex = 0; slideShowIndex < dataSlideShowElement["slideshow"].Count; slideShowIndex++)
                            {
                                string slideShowRemote = (string)dataSlideShowElement["slideshow"][slideShowIndex]["src"];
                                if (!isExistsInCache(slideShowRemote))
                                {
                                    Console.WriteLine("OPEN MAIN WINDOWS AT checkCampaignFiles 5");
                                    this.openMainWindow();
                                    return;
                                }
                            }
                        }
                        else if ((string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["feature_name"] == "animation")
                        {
                            string jsonData = (string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["jsondata"];
                            JsonObject dataAnimationElement = JsonValue.Parse(jsonData) as JsonObject;
                            string animationRemote = (string)dataAnimationElement["src"];
                            if (!isExistsInCache(animationRemote))
                            {
                                Console.WriteLine("OPEN MAIN WINDOWS AT checkCampaignFiles 6");
                                this.openMainWindow();
                                return;
                            }
                        }
                        else if ((string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["feature_name"] == "video_program")
                        {
                            string jsonData = (string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["jsondata"];
                            JsonObject dataVideoProgramElement = JsonValue.Parse(jsonData) as JsonObject;
                            for (int videoProgramIndex = 0; videoProgramIndex < dataVideoProgramElement["videoprogram"].Count; videoProgramIndex++)
                            {
                                string videoProgramRemote = (string)dataVideoProgramElement["videoprogram"][videoProgramIndex];

                                if (!isExistsInCache(videoProgramRemote))
                                {
                                    Console.WriteLine("OPEN MAIN WINDOWS AT checkCampaignFiles 7");
                                    this.openMainWindow();
                                    return;
                                }
                            }
                        }
                        else if ((string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["feature_name"] == "marquee" || (string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["feature_name"] == "message" || (string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["feature_name"] == "htmleditor")
                        {
                            string jsonData = (string)targetCampaign["layouts"][layoutIndex]["blocks"][blockIndex]["timelines"][timelineIndex]["jsondata"];
                            JsonObject dataObject = JsonValue.Parse(jsonData) as JsonObject;
                            if (jsonData.Contains("fontObject"))
                            {
                                string fileStr = (string)dataObject["fontObject"]["file"];
                                if (!isExistsInCache(fileStr))
                                {
                                    Console.WriteLine("OPEN MAIN WINDOWS AT checkCampaignFiles 8");
                                    this.openMainWindow();
                                    return;
                                }
                            }
                        }
                    }

                }
            }
        }

        private void checkScheduleCampaign(object source, ElapsedEventArgs e)
        {
            if (isRetryingDownload)
            {
                return;
            }

            this.filesToDownload = new List<string>();
            this.dictCampaignFiles = new Dictionary<string, List<string>>();
            this.dictTypeOfRemoteFiles = new Dictionary<string, string>();

            var cultureInfo = new CultureInfo("en-GB");

            string dateStr = DateTime.Now.Date.ToString("yyyy-MM-dd", cultureInfo);
            var date = DateTime.ParseExact(dateStr, "yyyy-MM-dd", cultureInfo);
            string timeStr = DateTime.Now.ToString("HH:mm");
            var time = DateTime.ParseExact(timeStr, "HH:mm", cultureInfo);

            var repeatingCampaigns = myJsonObject["data"]["repeating_campaigns"];

            var count = repeatingCampaigns.Count;
            for (var i = 0; i < count; i++)
            {
                string startDateStr = (string)repeatingCampaigns[i]["startdate"];
                var startDate = DateTime.ParseExact(startDateStr, "yyyy-MM-dd", cultureInfo);
                string endDateStr = (string)repeatingCampaigns[i]["enddate"];
                var endDate = DateTime.ParseExact(endDateStr, "yyyy-MM-dd", cultureInfo);

                // repeating time
                string startTimeStr = (string)repeatingCampaigns[i]["starttime"];
                var startTime = DateTime.ParseExact(startTimeStr, "HH:mm", cultureInfo);
                string endTimeStr = (string)repeatingCampaigns[i]["endtime"];
                var endTime = DateTime.ParseExact(endTimeStr, "HH:mm", cultureInfo);

                DateTime now = DateTime.Now;
                int dayOfWeekNumber = ((int)now.DayOfWeek);
                
                JsonObject myCampaign = repeatingCampaigns[i]["campaign"] as JsonObject;
                
                if (DateTime.Compare(date, startDate) >= 0 && DateTime.Compare(date, endDate) <= 0)
                {
                    if ((string)repeatingCampaigns[i]["type"] == "weekly" && !(($"{repeatingCampaigns[i]["dow_string"]}").IndexOf(dayOfWeekNumber.ToString()) > -1))
                    {
                        this.collectCampaignResourceFiles(myCampaign, false);
                        continue;
                    }
                    if (DateTime.Compare(time, startTime) >= 0 && DateTime.Compare(time, endTime) <= 0)
                    {
                        this.collectCampaignResourceFiles(myCampaign, true);
                    }
                    else {
                        this.collectCampaignResourceFiles(myCampaign, false);
                    }
                }
                else if (DateTime.Compare(date, startDate) < 0)
                {
                    this.collectCampaignResourceFiles(myCampaign, false);
                }
            }

            var advanceAndScheduleCampaigns = myJsonObject["data"]["advance_and_schedule_campaigns"];

            var count2 = advanceAndScheduleCampaigns.Count;
            for (var i = 0; i < count2; i++)
            {
                if (!((int)advanceAndScheduleCampaigns[i]["is_permanent"] == 1))
                {
                    DateTime now = DateTime.Now;
                    string _startdate = (string)advanceAndScheduleCampaigns[i]["startdate"] + " " + (string)advanceAndScheduleCampaigns[i]["starttime"];
                    string _enddate = (string)advanceAndScheduleCampaigns[i]["enddate"] + " " + (string)advanceAndScheduleCampaigns[i]["endtime"];
                    var startDate = DateTime.ParseExact(_startdate, "yyyy-MM-dd HH:mm", new CultureInfo("en-GB"));
                    var endDate = DateTime.ParseExact(_enddate, "yyyy-MM-dd HH:mm", new CultureInfo("en-GB"));

                    JsonObject myCampaign = advanceAndScheduleCampaigns[i]["campaign"] as JsonObject;

                    if (DateTime.Compare(now, startDate) >= 0 && DateTime.Compare(now, endDate) <= 0)
                    {
                        this.collectCampaignResourceFiles(myCampaign, true);
                    }
                    else if(DateTime.Compare(now, startDate) < 0)
                    {
                        this.collectCampaignResourceFiles(myCampaign, false);
                    }

                }
            }

            startDownloadFile();
        }

        private void collectCampaignResourceFiles(JsonObject mainCampaign, bool isForceDownload = false)
        {
            List<JsonObject> listJO = new List<JsonObject>();
            listJO.Add(mainCampaign);
            if (mainCampaign.ContainsKey("link_campaigns"))
            {
                for (int i = 0; i < mainCampaign["link_campaigns"].Count; i++)
                {
                    listJO.Add(mainCampaign["link_campaigns"][i] as JsonObject);
                }
            }

            var arrayCampaigns = listJO.ToArray();

            for(int i = 0; i < arrayCampaigns.Length; i++)
            {
                this.checkCampaignFiles(arrayCampaigns[i], isForceDownload);
            }
        }

        private void checkCampaignFiles(JsonObject targetCampaign, bool isCheckLocalFile)
        {
            
            var campaignFileResource = ResourceFileHelper.checkCampaignFiles(targetCampaign, BrivevexConfig.GetAllCachedResourceFiles(), isCheckLocalFile, this.dictTypeOfRemoteFiles, null, this.filesToDownload);
            this.dictTypeOfRemoteFiles = campaignFileResource.dictTypeOfRemoteFiles;
            this.filesToDownload = campaignFileResource.filesToDownload;
            if (!this.dictCampaignFiles.ContainsKey(campaignFileResource.campaign_uuid)) this.dictCampaignFiles.Add(campaignFileResource.campaign_uuid, campaignFileResource.fileList);
        }

        private async void startDownloadFile()
        {
            this.isRetryingDownload = true;
            this.currentPositionFileDownloading = -1;
            var task = Player.notifyStartDownloadCampaign(this.dictCampaignFiles);
            ServerError resp = await task;
            if (resp != null)
            {
                Thread.Sleep(60000);
                startDownloadFile();
                return;
            }

            downloadNextFile();
        }

        private async void downloadNextFile()
        {
            this.isRetryingDownload = true;
            if (!((this.currentPositionFileDownloading+1) < this.filesToDownload.Count ))
            {
                finishDownload();
                return;
            }

            this.currentPositionFileDownloading++;

            var task = Player.notifyDownloadingFileInCampaign(this.dictCampaignFiles);
            ServerError resp = await task;
            if (resp != null)
            {
                this.currentPositionFileDownloading--;
                Thread.Sleep(20000);
                downloadNextFile();
                return;
            }

            using (WebClient myWebClient = new WebClient())
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                string localFilename = BrivevexConfig.LOCAL_DIRECTORY + Path.GetFileName(this.filesToDownload[this.currentPositionFileDownloading]);
                
                myWebClient.QueryString.Add("position", ""+this.currentPositionFileDownloading);
                myWebClient.QueryString.Add("remote_url", ""+this.filesToDownload[this.currentPositionFileDownloading]);
                myWebClient.QueryString.Add("filename", Path.GetFileName(this.filesToDownload[this.currentPositionFileDownloading]));
                Console.WriteLine("REFRESH DOWNLOAD FIRED");

                myWebClient.DownloadFileCompleted += new
                AsyncCompletedEventHandler(DownloadFileCompleted_Handler);

                myWebClient.DownloadProgressChanged += new
                DownloadProgressChangedEventHandler(DownloadFileProgressChanged_Handler);

                myWebClient.DownloadFileAsync(new
                Uri(this.filesToDownload[this.currentPositionFileDownloading]), localFilename);
            }
        }

        private void DownloadFileProgressChanged_Handler(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            WebClient myWebClient = (WebClient)sender;
            int position = int.Parse(myWebClient.QueryString["position"]);
            position++;
            
            Application.Current.Dispatcher.Invoke(new Action(() => {
                Console.WriteLine("Downloading " + this.dictTypeOfRemoteFiles[myWebClient.QueryString["remote_url"]] + " file " + position + " / " + this.filesToDownload.Count + " files");
                Console.WriteLine($"{UtilityHelper.FormatBytes(e.BytesReceived)} of {UtilityHelper.FormatBytes(e.TotalBytesToReceive)}");
            }));

        }

        private void DownloadFileCompleted_Handler(object sender, AsyncCompletedEventArgs e)
        {
            WebClient myWebClient = (WebClient)sender;
            int position = int.Parse(myWebClient.QueryString["position"]);
            Console.WriteLine("COMPLETED DOWNLOAD HANDLER");
            string localFilename = BrivevexConfig.LOCAL_DIRECTORY + Path.GetFileName(this.filesToDownload[position]);

            if (e.Cancelled || e.Error != null)
            {
                Console.WriteLine("DOWNLOAD FAILED");
                myWebClient.CancelAsync();
                try
                {
                    if (File.Exists(localFilename))
                    {
                        File.Delete(localFilename);
                    }
                }
                catch (IOException err)
                {
                    Console.WriteLine(err.ToString());
                }
                // Goes on with the next file; the next hourly check collects this one again.
                downloadNextFile();
                
            }
            else
            {
                string nameOfNewFile = UtilityHelper.RandomString(15) + Path.GetExtension(this.filesToDownload[position]);
                File.Move(localFilename,  BrivevexConfig.LOCAL_DIRECTORY + nameOfNewFile);

                BrivevexConfig.addNewDownloadCache(this.filesToDownload[position], nameOfNewFile);

                downloadNextFile();
            }
        }

        private async void finishDownload()
        {
            var task = Player.notifyFinishDownloadCampaign(this.dictCampaignFiles);
            ServerError resp = await task;
            if (resp != null)
            {
                this.isRetryingDownload = true;
                Thread.Sleep(20000);
                finishDownload();
                return;
            }

            this.isRetryingDownload = false;
        }

        private void RootWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (WindowState == System.Windows.WindowState.Normal)
            {
                DragMove();
            }
        }

    }
}
