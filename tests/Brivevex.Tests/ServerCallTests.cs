using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Brivevex.Models;
using Brivevex.Models.Binding;
using Newtonsoft.Json;
using Xunit;

namespace Brivevex.Tests
{
    /// <summary>
    /// CoreModel's and Player's calls against a local back-office server, with the store made by
    /// checkCachedDeviceInfo in a temporary folder.
    /// </summary>
    public class ServerCallTests : IDisposable
    {
        /// <summary>
        /// Keyed by the last segment of the request path; a path with no entry gets {"status":1}.
        /// </summary>
        readonly Dictionary<string, string> replies = new Dictionary<string, string>();
        readonly TestServer server;

        const string refusal = "{\"status\":0,\"error\":{\"code\":\"2000\",\"detail\":\"Device is not registered\"}}";
        /// <summary>
        /// The player config is JSON inside a JSON string, escaped twice; its ads settings are
        /// expected to be applied by a check.
        /// </summary>
        static readonly string campaignData = "{\"status\":1,\"data\":{\"campaign\":{\"uuid\":\"c1\",\"layouts\":[]},\"repeating_campaigns\":[],\"advance_and_schedule_campaigns\":[],\"config\":\"{}\"," +
            "\"player\":{\"uuid\":\"p2\",\"config\":\"{\\\"ads_report\\\":1,\\\"ads_report_server\\\":\\\"http://ads.test/report\\\",\\\"ads_report_api_key\\\":\\\"key-9\\\"}\"}}}";

        public ServerCallTests()
        {
            server = new TestServer(path => replies.TryGetValue(path.Substring(path.LastIndexOf('/') + 1), out string reply) ? reply : "{\"status\":1}");
            // xUnit builds one instance per test, so each test gets its own server and store.
            TestServer.newStore(server.url);
        }

        public void Dispose()
        {
            server.Dispose();
        }

        static void saveVerifiedPlayer()
        {
            // token-1 is what later calls must send as access_token.
            BrivevexConfig.saveDeviceVerificationInfo(new Business { uuid = "b1" }, new Player { uuid = "p1" }, new Package(), "token-1");
        }

        [Fact]
        public async Task getDeviceID_reads_the_device_id_the_server_gives()
        {
            replies["getDeviceID"] = "{\"status\":1,\"data\":{\"device_id\":\"DEV-42\",\"is_embedded_license\":1}}";

            var response = await CoreModel.getDeviceID("{\"build\":{}}");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(BrivevexConfig.SUCCESS_STATUS_CODE, response.Data.status);
            Assert.Equal("DEV-42", response.Data.data.device_id);
            Assert.Equal(1, response.Data.data.is_embedded_license);
            // requests keeps the path and form fields of each call.
            Assert.Equal("/index.php/api/service/v3/player/getDeviceID", server.requests[0].Key);
            Assert.Equal("{\"build\":{}}", server.requests[0].Value["device_info"]);
        }

        [Fact]
        public async Task verification_refusals_carry_the_servers_detail_and_save_nothing()
        {
            replies["verifyDeviceID"] = refusal;
            replies["verifyMACAddress"] = refusal;

            var byID = await CoreModel.verifyDeviceID("DEV-42", "{}");
            var byMAC = await CoreModel.verifyMACAddress("00:11:22:33:44:55", "{}");

            foreach (var response in new[] { byID, byMAC })
            {
                Assert.NotEqual(BrivevexConfig.SUCCESS_STATUS_CODE, response.Data.status);
                Assert.Equal("Device is not registered", response.Data.error.detail);
                Assert.Null(response.Data.data);
            }
            // Requests are recorded in call order: the device ID check first, the MAC one second.
            Assert.Equal("DEV-42", server.requests[0].Value["device_id"]);
            Assert.Equal("00:11:22:33:44:55", server.requests[1].Value["mac_address"]);
            // A refused verification leaves the fresh store without a business.
            Assert.Null(BrivevexConfig.business);
        }

        [Fact]
        public async Task checkCampaign_stores_new_data_and_the_player_and_sends_the_token()
        {
            saveVerifiedPlayer();
            replies["checkCampaign"] = campaignData;

            var first = await Player.sendCheckCampaign("{}");
            Assert.Equal(campaignData, BrivevexConfig.CURRENT_CAMPAIGN_DATA);
            // As a started permanent campaign is stored: updateCampaignData keeps memory in step.
            BrivevexConfig.updateCampaignData(campaignData.Replace("\"c1\"", "\"permanent\""));
            // The reply equals the first, so it must count as no update and leave the permanent
            // data in place.
            var second = await Player.sendCheckCampaign("{}");

            Assert.Null(first.error);
            Assert.True(first.isUpdated);
            Assert.False(second.isUpdated);
            Assert.Contains("\"permanent\"", BrivevexConfig.CURRENT_CAMPAIGN_DATA);
            Assert.Equal("token-1", server.requests[0].Value["access_token"]);
            Assert.Equal(1, BrivevexConfig.isEnableAdsReport);
            Assert.Equal("http://ads.test/report", BrivevexConfig.adsReportServer);
            Assert.Equal("key-9", BrivevexConfig.adsReportAPIKey);

            // Emptying memory and reloading from the store shows both the data and the player p2
            // were saved.
            BrivevexConfig.CURRENT_CAMPAIGN_DATA = "";
            BrivevexConfig.checkCachedDeviceInfo();
            Assert.Contains("\"permanent\"", BrivevexConfig.CURRENT_CAMPAIGN_DATA);
            Assert.Equal("p2", BrivevexConfig.player.uuid);

            // After a reset and a new registration, the same reply is stored again.
            BrivevexConfig.clearAllCached();
            saveVerifiedPlayer();
            // The reset forgets the earlier reply, so the same reply counts as new again.
            Assert.True((await Player.sendCheckCampaign("{}")).isUpdated);
            BrivevexConfig.checkCachedDeviceInfo();
            Assert.Equal(campaignData, BrivevexConfig.CURRENT_CAMPAIGN_DATA);
        }

        [Fact]
        public async Task checkCampaign_turns_a_refusal_and_an_unreachable_server_into_error()
        {
            saveVerifiedPlayer();
            replies["checkCampaign"] = "{\"status\":0,\"error\":{\"code\":\"1001\",\"detail\":\"Invalid session\"}}";

            var refused = await Player.sendCheckCampaign("{}");
            // With the server gone, the next call cannot connect and must still return an error,
            // not throw.
            server.Dispose();
            var unreachable = await Player.sendCheckCampaign("{}");

            Assert.Equal("1001", refused.error.code);
            Assert.Equal("Invalid session", refused.error.detail);
            Assert.False(refused.isUpdated);
            Assert.NotNull(unreachable.error.detail);
            // Neither reply stored anything, so the data stays as the fresh store left it.
            Assert.Equal("", BrivevexConfig.CURRENT_CAMPAIGN_DATA);
        }

        [Fact]
        public async Task download_notices_send_the_campaign_file_lists()
        {
            saveVerifiedPlayer();
            var files = new Dictionary<string, List<string>> { { "c1", new List<string> { "http://cdn.test/a.jpg", "http://cdn.test/b.mp4" } } };
            replies["notifyFinishDownloadCampaign"] = "{\"status\":0,\"error\":{\"code\":\"0001\",\"detail\":\"Busy\"}}";

            // A null result means the notice went through; a status 0 reply returns its error.
            Assert.Null(await Player.notifyStartDownloadCampaign(files));
            Assert.Null(await Player.notifyDownloadingFileInCampaign(files));
            Assert.Equal("0001", (await Player.notifyFinishDownloadCampaign(files)).code);

            Assert.Equal(new[] { "notifyStartDownloadCampaign", "notifyDownloadingFileInCampaign", "notifyFinishDownloadCampaign" }, server.requests.Select(r => r.Key.Substring(r.Key.LastIndexOf('/') + 1)));
            // Each notice sends the same map serialized by Newtonsoft.Json.
            Assert.All(server.requests, r => Assert.Equal(JsonConvert.SerializeObject(files), r.Value["campaign_files"]));
            Assert.All(server.requests, r => Assert.Equal("token-1", r.Value["access_token"]));
        }

        [Fact]
        public async Task ads_rows_are_sent_and_removed_up_to_the_last_id_the_server_took()
        {
            replies["ads"] = "{\"lastID\":1}";
            BrivevexConfig.adsReportServer = server.url + "/ads";
            BrivevexConfig.adsReportAPIKey = "key-1";
            AdsDisplayReport.insert(new AdsDisplayReport("ad-1", "First", 1000, 6000, 5));
            AdsDisplayReport.insert(new AdsDisplayReport("ad-2", "Second", 6000, 9000, 3));

            var resp = await Player.trackingAds();
            // Added after the send but before the removal, so removal goes by ID, not by what was
            // sent: with lastID 1, ad-1 goes while ad-2 and ad-3 stay.
            AdsDisplayReport.insert(new AdsDisplayReport("ad-3", "Third", 9000, 10000, 1));
            AdsDisplayReport.removeCurrentAndBefore(resp.lastID);

            Assert.Null(resp.error);
            Assert.Equal("/ads", server.requests[0].Key);
            Assert.Equal("key-1", server.requests[0].Value["api_key"]);
            var sent = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(server.requests[0].Value["ads"]);
            Assert.Equal(new[] { "ad-1", "ad-2" }, sent.Select(r => (string)r["ad_uuid"]));
            // Newtonsoft.Json reads a whole number into object as long, hence 5L.
            Assert.Equal(5L, sent[0]["duration"]);
            Assert.Equal(new[] { "ad-2", "ad-3" }, AdsDisplayReport.getAll().Select(r => r.ad_uuid));

            replies["ads"] = "500 {}";
            Assert.NotNull((await Player.trackingAds()).error);
        }

        [Fact]
        public async Task a_screenshot_is_uploaded_base64_encoded()
        {
            saveVerifiedPlayer();
            string path = BrivevexConfig.LOCAL_DIRECTORY + "screenshot.JPG";
            System.IO.File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });

            Assert.Null(await Player.uploadScreenshot(path));
            Assert.Equal("/index.php/api/service/v3/player/uploadScreenshot", server.requests[0].Key);
            // Base64 of the four bytes: FF D8 FF gives "/9j/" and D9 with padding gives "2Q==".
            Assert.Equal("/9j/2Q==", server.requests[0].Value["screenshot"]);
            Assert.Equal("token-1", server.requests[0].Value["access_token"]);
        }

        [Fact]
        public async Task the_server_setting_moves_later_calls_to_the_new_host()
        {
            using (TestServer other = new TestServer(path => "{\"status\":1}"))
            {
                BrivevexConfig.updateServerSetting(other.url);
                await Player.notifyStartDownloadCampaign(new Dictionary<string, List<string>>());

                // The first server must see no call once the setting points elsewhere.
                Assert.Empty(server.requests);
                Assert.Single(other.requests);
                // With the hostname cleared, GetServerSettingURL still gives the saved setting.
                BrivevexConfig.API_HOSTNAME = "";
                Assert.Equal(other.url, BrivevexConfig.GetServerSettingURL());
            }
        }

        [Fact]
        public async Task the_weather_fetch_sends_the_location_and_carries_the_reply_or_its_error()
        {
            // Coordinates are strings and are expected in the request as written.
            BrivevexConfig.geoLatitude = "13.75";
            BrivevexConfig.geoLongitude = "100.5";
            replies["forecast"] = "{\"data\":{\"city\":\"Bangkok\",\"current\":{\"temp\":\"32\"},\"forecast\":[]}}";

            var weather = await CoreModel.getWeatherForecast();
            replies["forecast"] = "{\"error\":{\"code\":\"3000\",\"detail\":\"No location\"}}";
            var refused = await CoreModel.getWeatherForecast();

            Assert.Null(weather.error);
            // jsonObject holds the whole reply, so the city sits under data.
            Assert.Equal("Bangkok", (string)weather.jsonObject["data"]["city"]);
            Assert.Equal("/index.php/api/service/v3/weather/forecast", server.requests[0].Key);
            Assert.Equal("13.75", server.requests[0].Value["latitude"]);
            Assert.Equal("100.5", server.requests[0].Value["longitude"]);
            Assert.Equal("No location", refused.error.detail);
            // A reply with an error carries no jsonObject.
            Assert.Null(refused.jsonObject);
        }
    }
}
