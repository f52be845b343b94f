using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Brivevex.Helpers;
using Brivevex.Models.RESTResponse;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Brivevex.Models.Binding
{
    /// <summary>
    /// Player settings from the verification reply. Int fields such as lock_screen_app, screen_mode
    /// and hidden_cursor stay 0 when the reply omits them.
    /// </summary>
    public class Player
    {
        public string uuid { get; set; }
        public string device_id { get; set; }
        public string serial_number { get; set; }
        public string platform { get; set; }
        public string device_info { get; set; }
        public string command { get; set; }
        public string app_version { get; set; }
        public string shutdown_time { get; set; }
        public string daily_restart { get; set; }
        public int lock_screen_app { get; set; }
        public string unlock_screen_passcode { get; set; }
        public string preferred_wifi_ssid { get; set; }
        public string mac_registered { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public int screen_mode { get; set; }
        /// <summary>
        /// Width and height set the bitmap size in DeviceInfoHelper.CaptureCurrentScreen.
        /// </summary>
        public int screen_size_width { get; set; }
        public int screen_size_height { get; set; }
        public int hidden_cursor { get; set; }
        public string data_latitude { get; set; }
        public string data_longitude { get; set; }
        public string config { get; set; }
        public string web_engine { get; set; }

        /// <summary>
        /// The last campaign data the server sent. The stored copy is not compared, because the
        /// player rewrites it when a permanent campaign starts. clearAllCached forgets it, so the
        /// first reply after a reset is stored again.
        /// </summary>
        internal static string lastCampaignData;

        /// <summary>
        /// Asks the server for the player's campaign data. Data that differs from the last reply
        /// is stored and flagged with isUpdated; the player in it is saved. A refusal or a failed
        /// request comes back in error.
        /// </summary>
        public static Task<CheckCampaignResp> checkCampaign(string currentCampaignUUID)
        {
            return sendCheckCampaign(DeviceInfoHelper.GetDeviceInfo(currentCampaignUUID));
        }

        internal static async Task<CheckCampaignResp> sendCheckCampaign(string deviceInfo)
        {
            IRestResponse response = await CoreModel.newClient().ExecuteAsync(CoreModel.newRequest("player/checkCampaign", deviceInfo));
            CheckCampaignResp checkCampaignResp = new CheckCampaignResp();
            checkCampaignResp.error = CoreModel.getError(response);
            if (checkCampaignResp.error != null)
            {
                return checkCampaignResp;
            }

            Player player = JObject.Parse(response.Content)["data"]?["player"]?.ToObject<Player>();
            if (player != null)
            {
                BrivevexConfig.updatePlayer(player);
            }

            if (response.Content != lastCampaignData)
            {
                lastCampaignData = response.Content;
                BrivevexConfig.updateCampaignData(response.Content);
                checkCampaignResp.isUpdated = true;
            }
            checkCampaignResp.campaignData = BrivevexConfig.CURRENT_CAMPAIGN_DATA;
            return checkCampaignResp;
        }

        public static Task<ServerError> notifyStartDownloadCampaign(Dictionary<string, List<string>> dictCampaignFiles)
        {
            return notifyCampaignFiles("player/notifyStartDownloadCampaign", dictCampaignFiles);
        }

        public static Task<ServerError> notifyDownloadingFileInCampaign(Dictionary<string, List<string>> dictCampaignFiles)
        {
            return notifyCampaignFiles("player/notifyDownloadingFileInCampaign", dictCampaignFiles);
        }

        public static Task<ServerError> notifyFinishDownloadCampaign(Dictionary<string, List<string>> dictCampaignFiles)
        {
            return notifyCampaignFiles("player/notifyFinishDownloadCampaign", dictCampaignFiles);
        }

        /// <summary>
        /// Sends the campaign uuid to file list map as JSON; null means the server took it.
        /// </summary>
        private static async Task<ServerError> notifyCampaignFiles(string resource, Dictionary<string, List<string>> dictCampaignFiles)
        {
            RestRequest request = CoreModel.newRequest(resource);
            request.AddParameter("campaign_files", JsonConvert.SerializeObject(dictCampaignFiles));
            return CoreModel.getError(await CoreModel.newClient().ExecuteAsync(request));
        }

        /// <summary>
        /// Sends every stored ads display row to the ads report server. lastID is the newest row the
        /// server says it took ("lastID" in its reply), which the caller may then delete.
        /// </summary>
        internal static async Task<AdsTrackingResp> trackingAds()
        {
            List<AdsDisplayReport> reports = AdsDisplayReport.getAll();
            RestRequest request = new RestRequest(Method.POST);
            request.AddParameter("api_key", BrivevexConfig.adsReportAPIKey);
            request.AddParameter("ads", JsonConvert.SerializeObject(reports));
            IRestResponse response = await new RestClient(BrivevexConfig.adsReportServer).ExecuteAsync(request);

            AdsTrackingResp adsTrackingResp = new AdsTrackingResp();
            adsTrackingResp.error = CoreModel.getError(response);
            if (adsTrackingResp.error == null)
            {
                adsTrackingResp.lastID = JsonConvert.DeserializeObject<AdsTrackingResp>(response.Content).lastID;
            }
            return adsTrackingResp;
        }

        /// <summary>
        /// Uploads the JPEG at the given path, base64 encoded.
        /// </summary>
        public static async Task<ServerError> uploadScreenshot(string screenshotPath)
        {
            RestRequest request = CoreModel.newRequest("player/uploadScreenshot");
            request.AddParameter("screenshot", Convert.ToBase64String(File.ReadAllBytes(screenshotPath)));
            return CoreModel.getError(await CoreModel.newClient().ExecuteAsync(request));
        }
    }
}
