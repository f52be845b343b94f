/*
 * Holds the player's process-wide settings and cached device state in static members, and stores
 * them in one SQLite file at LOCAL_DIRECTORY + LOCAL_DB. initialApplication must run first. It
 * points LOCAL_DIRECTORY at a per-user application data folder and creates the folders. Then
 * checkCachedDeviceInfo builds or opens the database and loads business, player, package, token
 * and campaign data into the statics, and GetServerSettingURL loads the chosen server. Later calls
 * (registration, player and campaign updates, server changes, download cache rows) each write a
 * table and, where one exists, the matching static. Each database method opens its own connection;
 * some log SQLite errors and carry on, while others let them propagate.
 */
using Brivevex.Models.Binding;
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SQLite;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Brivevex.Helpers;

namespace Brivevex
{
    class BrivevexConfig
    {

        /// <summary>
        /// Compared with API_HOSTNAME in IsConnectingToInternet; only a server address containing
        /// this string gets the DNS check there.
        /// </summary>
        public static string API_HOSTNAME_CLOUD = "https://app.brivevex.example";

        /// <summary>
        /// Current server base. GetServerSettingURL replaces it at start-up and updateServerSetting
        /// replaces it later; its value is also seeded into ServerSetting when the database is
        /// first made.
        /// </summary>
        public static string API_HOSTNAME = "https://app.brivevex.example";

        public static string API_SERVICE_URL = "/index.php/api/service/v3/";
        /// <summary>
        /// Built from API_HOSTNAME on every read, so the server chosen through updateServerSetting
        /// or loaded by GetServerSettingURL serves every later call.
        /// </summary>
        public static string API_HOSTNAME_SERVICE { get { return API_HOSTNAME + API_SERVICE_URL; } }

        /// <summary>
        /// The reply status that means success.
        /// </summary>
        public static int SUCCESS_STATUS_CODE = 1;

        public static string PRIVATE_KEY = "YOUR_PRIVATE_KEY";

        /// <summary>
        /// These defaults sit under the program folder, and initialApplication replaces both with
        /// folders under the user's application data. Every database path is LOCAL_DIRECTORY +
        /// LOCAL_DB, so that method must run before any database method here.
        /// </summary>
        public static string LOCAL_DIRECTORY = AppContext.BaseDirectory + "/Resources/";
        public static string SCREENSHOT_DIRECTORY = AppContext.BaseDirectory + "/ScreenShot/";
        /// <summary>
        /// The file lives inside LOCAL_DIRECTORY; clearAllCached spares files with a .db extension,
        /// so it survives a reset.
        /// </summary>
        public static string LOCAL_DB = "Brivevex_v2.db";
        /// <summary>
        /// In-memory copies of the registration. They are filled from stored JSON by
        /// checkCachedDeviceInfo or directly by saveDeviceVerificationInfo, and set to null by
        /// clearAllCached.
        /// </summary>
        public static Business business;
        public static Player player;
        public static Package package;

        /// <summary>
        /// Copied from the stored player when the cache loads; geoLastUpdated gets the local load
        /// time as yyyy-MM-dd HH:mm:ss, not a stored value.
        /// </summary>
        public static string geoLatitude = String.Empty;
        public static string geoLongitude = String.Empty;
        public static string geoLastUpdated = String.Empty;

        public static class SERVER_ERROR
        {
            /// <summary>
            /// Held as strings so codes with leading zeros such as 0009 keep their exact form.
            /// </summary>
            public static string ERROR_EXPIRATION_CODE = "0009";
            public static string ERROR_INVALID_SESSION = "1001";
            public static string ERROR_DEVICE_NOT_YET_REGISTER = "2000";
            public static string ERROR_CAMPAIGN_NOT_SETTED = "1003";
        }
        
        //CACHED DATA
        public static string ACCESS_TOKEN;
        public static bool editingHostname = false;
        /// <summary>
        /// Read from the DeviceData column of the stored preference row; saveDeviceVerificationInfo
        /// always writes an empty string there.
        /// </summary>
        public static string DeviceData = "";

        /// <summary>
        /// The steps run in a fixed order: the folders exist before SQLite creates the database
        /// file in them, and the tables exist before GetServerSettingURL reads ServerSetting.
        /// </summary>
        public static void initialApplication()
        {
            String folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // Forward slashes are accepted as separators by the .NET file APIs on Windows as well.
            folderPath = folderPath + "/" + "Brivevex";

            LOCAL_DIRECTORY = folderPath + "/" + "Resources/";
            SCREENSHOT_DIRECTORY = folderPath + "/" + "ScreenShot/";

            Console.WriteLine("Brivevex CACHE PATH: " + folderPath);

            // SQLite creates a missing database file on Open but not missing folders, so each
            // folder is checked and created here.
            if (!System.IO.Directory.Exists(folderPath))
            {
                System.IO.Directory.CreateDirectory(folderPath);
            }

            if (!System.IO.Directory.Exists(LOCAL_DIRECTORY))
            {
                System.IO.Directory.CreateDirectory(LOCAL_DIRECTORY);
            }

            if (!System.IO.Directory.Exists(SCREENSHOT_DIRECTORY))
            {
                System.IO.Directory.CreateDirectory(SCREENSHOT_DIRECTORY);
            }

            //Please make sure to call this first to have a default system volume value.
            DeviceInfoHelper.GetCurrentSystemVolume();

            // Builds or opens the database and fills business, player, package, ACCESS_TOKEN,
            // DeviceData, CURRENT_CAMPAIGN_DATA and the ads report settings.
            checkCachedDeviceInfo();

            // Overwrites API_HOSTNAME with the stored server, or the built-in default when
            // ServerSetting has no row; the returned string is not needed here.
            BrivevexConfig.GetServerSettingURL();
            
        }

        /// <summary>
        /// Forgets the registration and cached content. The BrivevexCampaign row is blanked rather
        /// than deleted, because updateCampaignData only issues an UPDATE and would affect nothing
        /// once the row is gone. The ServerSetting table is left alone, so the chosen server
        /// survives a reset.
        /// </summary>
        public static void clearAllCached()
        {
            string local_db_path = LOCAL_DIRECTORY + LOCAL_DB;

            //Clear all BrivevexConfig properties
            business = null;
            player = null;
            package = null;
            ACCESS_TOKEN = null;
            // A static on Player, cleared along with this class's static copies.
            Player.lastCampaignData = null;

            using SQLiteConnection sqLiteConnection = new SQLiteConnection ("Data Source=" + local_db_path);
            // The using declaration above disposes the connection when the method returns, even if
            // a later step throws.
            sqLiteConnection.Open();
            
           using (var cmd = new SQLiteCommand(sqLiteConnection))
            {
                // Each statement has its own try, so a failure on one table is logged and the
                // following tables are still cleared.
                cmd.CommandText = "DELETE FROM BrivevexPreference";
                cmd.Prepare();
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteException on clearAllCached method: " + ex.ToString());
                }

                cmd.CommandText = "UPDATE BrivevexCampaign SET CampaignData = @CampaignData";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@CampaignData", "");
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteException on clearAllCached method: " + ex.ToString());
                }

                cmd.CommandText = "DELETE FROM DownloadCache";
                cmd.Prepare();
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteException on clearAllCached method: " + ex.ToString());
                }

                //Deleting data inside the RESOURCE folder.
                DirectoryInfo dir = new DirectoryInfo(LOCAL_DIRECTORY);

                // Lists only files directly in LOCAL_DIRECTORY; subfolders and their contents are
                // left in place.
                FileInfo[] Files = dir.GetFiles("*.*");
                foreach (FileInfo file in Files)
                {
                    Console.WriteLine("EXTENSION: " + file.Extension);
                    // Ordinal, case-sensitive match on the extension; it keeps Brivevex_v2.db and
                    // any other .db file in the folder, and deletes everything else.
                    if (string.Equals(file.Extension,".db"))
                    {
                        //Do nothing
                        continue;
                    }
                    else
                    {
                        file.Delete();
                    }
                }
            }

            sqLiteConnection.Close();

        }

        /// <summary>
        /// Sets the statics first, so memory holds the new registration even when the writes below
        /// fail and are only logged. It then replaces the preference row: every row is deleted and
        /// one is inserted. Business, player and package are stored as Newtonsoft JSON, which
        /// checkCachedDeviceInfo turns back into objects on the next start.
        /// </summary>
        public static void saveDeviceVerificationInfo(Business business, Player player, Package package, string access_token)
        {

            string local_db_path = LOCAL_DIRECTORY + LOCAL_DB;

            BrivevexConfig.business = business;
            BrivevexConfig.player = player;
            BrivevexConfig.package = package;
            BrivevexConfig.ACCESS_TOKEN = access_token;
            // Refreshes the ads report switch, server and key from the new player's config before
            // anything is stored.
            setAdsReport(player);
           
           SQLiteConnection sqLiteConnection = new SQLiteConnection ("Data Source=" + local_db_path);
            sqLiteConnection.Open();
            
           using (var cmd = new SQLiteCommand(sqLiteConnection))
            {
                // Clearing first keeps at most one preference row; if the insert below then fails,
                // the table is left empty.
                cmd.CommandText = "DELETE FROM BrivevexPreference";
                cmd.Prepare();
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteException on saveDeviceVerificationInfo method: " + ex.ToString());
                }

                cmd.CommandText = "INSERT INTO BrivevexPreference (business, player, package, accesstoken, DeviceData) VALUES (@Business, @Player, @Package, @AccessToken, @DeviceData)";
                cmd.Prepare();

                cmd.Parameters.AddWithValue("@Business", JsonConvert.SerializeObject(business));
                cmd.Parameters.AddWithValue("@Player", JsonConvert.SerializeObject(player));
                cmd.Parameters.AddWithValue("@Package", JsonConvert.SerializeObject(package));
                cmd.Parameters.AddWithValue("@AccessToken", access_token);
                // DeviceData is stored empty on every registration, so DeviceData read back later
                // is empty too.
                cmd.Parameters.AddWithValue("@DeviceData", "");

                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteException on saveDeviceVerificationInfo method: " + ex.ToString());
                }

            }

            sqLiteConnection.Close();

        }

        //Update saved player using campaign data
        public static void updatePlayer(Player player)
        {
            // Memory is updated before storage, as in saveDeviceVerificationInfo.
            string local_db_path = LOCAL_DIRECTORY + LOCAL_DB;

            BrivevexConfig.player = player;
            setAdsReport(player);

            SQLiteConnection sqLiteConnection = new SQLiteConnection ("Data Source=" + local_db_path);
            sqLiteConnection.Open();
            
           using (var cmd = new SQLiteCommand(sqLiteConnection))
            {                
                // With no WHERE clause, the player column of every preference row is rewritten.
                // With no row, e.g. after clearAllCached, only the in-memory player and ads
                // settings change.
                cmd.CommandText = "UPDATE BrivevexPreference SET player = @Player";
                cmd.Prepare();

                cmd.Parameters.AddWithValue("@Player", JsonConvert.SerializeObject(player));

                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteException on saveDeviceVerificationInfo method: " + ex.ToString());
                }

            }

            sqLiteConnection.Close();

        }



        //On initial load, we need to verify if local resources files are still existing.
        public static Dictionary<string, string> GetAllCachedResourceFiles()
        {
         
         // Maps each remote URL to its file name in LOCAL_DIRECTORY. Example: rows (u1, a.png)
         // with a.png present, (u1, b.png) and (u2, c.png) with c.png missing give {u1: a.png},
         // and the last two rows are deleted from DownloadCache.
         Dictionary<string, string> cachedResourceFiles = new Dictionary<string, string>();

            string local_db_path = LOCAL_DIRECTORY + LOCAL_DB;

            SQLiteConnection sqLiteConnection = new SQLiteConnection ("Data Source=" + local_db_path);
            sqLiteConnection.Open();
            
            List<string> unknownFilesDeleteFromDB = new List<string>();
            
            using (var cmd = new SQLiteCommand(sqLiteConnection))
            {
                cmd.CommandText = "SELECT * FROM DownloadCache";
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {

                        string remoteURL = reader["remote_url"].ToString();
                        string localFilename = reader["local_filename"].ToString();
                        // The stored name is resolved against the current LOCAL_DIRECTORY, so a
                        // row only counts when its file is in that folder.
                        string localResourcePath = LOCAL_DIRECTORY + localFilename;

                        //Check first if the file exist first.
                        if (System.IO.File.Exists(localResourcePath) && !cachedResourceFiles.ContainsKey(remoteURL))
                        {
                            // The first row read for a URL wins; later rows for that URL fall to
                            // the else branch even when their own file exists.
                            cachedResourceFiles.Add(remoteURL, localFilename);
                        }
                        else
                        {
                            //Oops! We'll just delete this row from the local database, since its file is not found or its URL is cached already.
                            unknownFilesDeleteFromDB.Add(remoteURL);

                            // Runs on the same connection while the reader is still open; a failed
                            // delete is logged and reading goes on with the next row.
                            using (var cmd2 = new SQLiteCommand(sqLiteConnection))
                                {
                                    cmd2.CommandText = "DELETE FROM DownloadCache where remote_url = @RemoteURL and local_filename = @LocalFilename";
                                    cmd2.Prepare();

                                    cmd2.Parameters.AddWithValue("@RemoteURL", remoteURL);
                                    cmd2.Parameters.AddWithValue("@LocalFilename", localFilename);
                                    try
                                    {
                                        cmd2.ExecuteNonQuery();
                                    }
                                    catch (SQLiteException ex)
                                    {
                                        Console.WriteLine("SQLiteException on GetAllCachedResourceFiles method: " + ex.ToString());
                                    }
                                }
                        }

                    }
                }
            }

            if(sqLiteConnection != null)
            {
                sqLiteConnection.Close();
            }
            
            // Pruned rows leave the table only; any files on disk stay where they are.
            return cachedResourceFiles;
            
        }

        /// <summary>
        /// Inserts without looking for an existing row, so repeated calls for one URL add several
        /// rows. GetAllCachedResourceFiles keeps the first of them and deletes the rest on its next
        /// run.
        /// </summary>
        public static void addNewDownloadCache(string remoteURL, string localFilename)
        {
            
            string local_db_path = LOCAL_DIRECTORY + LOCAL_DB;

            SQLiteConnection sqLiteConnection = new SQLiteConnection ("Data Source=" + local_db_path);
            sqLiteConnection.Open();
            
            using (var cmd = new SQLiteCommand(sqLiteConnection))
            {

                cmd.CommandText = "INSERT INTO DownloadCache (remote_url, local_filename) VALUES(@RemoteURL, @LocalFilename)";
                cmd.Prepare();

                cmd.Parameters.AddWithValue("@RemoteURL", remoteURL);
                cmd.Parameters.AddWithValue("@LocalFilename", localFilename);

                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteException on addNewDownloadCache method: " + ex.ToString());
                }

            }

            if(sqLiteConnection != null)
            {
                sqLiteConnection.Close();
            }
        }

        /// <summary>
        /// Removes every row for the URL whatever its file name; the file itself stays in
        /// LOCAL_DIRECTORY.
        /// </summary>
        public static void DeleteDownloadCache(string remoteURL)
        {
            
            string local_db_path = LOCAL_DIRECTORY + LOCAL_DB;

            SQLiteConnection sqLiteConnection = new SQLiteConnection ("Data Source=" + local_db_path);
            sqLiteConnection.Open();
            
            using (var cmd = new SQLiteCommand(sqLiteConnection))
            {
                cmd.CommandText = "DELETE FROM DownloadCache where remote_url = @RemoteURL";
                cmd.Prepare();

                cmd.Parameters.AddWithValue("@RemoteURL", remoteURL);
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteException on GetAllCachedResourceFiles method: " + ex.ToString());
                }
            }

            if (sqLiteConnection != null)
            {
                sqLiteConnection.Close();
            }
        }


        /// <summary>
        /// In-memory copy of the BrivevexCampaign value: empty when seeded, then set by
        /// checkCachedDeviceInfo and updateCampaignData. clearAllCached blanks the table but does
        /// not reset this field.
        /// </summary>
        public static string CURRENT_CAMPAIGN_DATA = "";

        /// <summary>
        /// Opens the database, creating the schema on first run, then loads the stored registration
        /// and campaign data into the statics. Both the file test and the connection use
        /// LOCAL_DIRECTORY, so it must already point at its final folder.
        /// </summary>
        public static void checkCachedDeviceInfo()
        {
            string local_db_path = LOCAL_DIRECTORY + LOCAL_DB;
            SQLiteConnection sqLiteConnection;

            Console.WriteLine("LOCAL DB NAME: " + local_db_path);
            Console.WriteLine("BASE DIRECTORY: " + AppContext.BaseDirectory);

            // A missing file means first run. SQLite creates the file on Open, then all five
            // tables are made and seeded.
            if (!File.Exists(local_db_path))
            {

                sqLiteConnection = new SQLiteConnection("Data Source=" + local_db_path);
                sqLiteConnection.Open();

                Console.WriteLine("CREATE TABLE ADS DISPLAY");

                //Create table if not yet exists for ads report.
                using (SQLiteCommand command = new SQLiteCommand("CREATE TABLE IF NOT EXISTS [AdsDisplay] ('id' INTEGER PRIMARY KEY , 'ad_uuid' TEXT, 'ad_name' TEXT, 'display_start' INTEGER, 'display_end' INTEGER, 'duration' INTEGER);", sqLiteConnection))
                {
                    Console.WriteLine("EXECUTE NON QUERY");
                    command.ExecuteNonQuery();
                }

                //Command to CREATE a table if file does not exist.
                using (SQLiteCommand command = new SQLiteCommand("CREATE TABLE IF NOT EXISTS [BrivevexPreference] ('business' TEXT, 'player' TEXT, 'package' TEXT, 'accesstoken' TEXT, 'DeviceData' TEXT);", sqLiteConnection))
                {
                    command.ExecuteNonQuery();
                }

                //Command to CREATE DownloadCache of resources the device has downloaded.
                using (SQLiteCommand command = new SQLiteCommand("CREATE TABLE IF NOT EXISTS [DownloadCache] ('remote_url' TEXT, 'local_filename' TEXT);", sqLiteConnection))
                {
                    command.ExecuteNonQuery();
                }

                //Command to CREATE TABLE Campaign Data
                using (SQLiteCommand command = new SQLiteCommand("CREATE TABLE IF NOT EXISTS [BrivevexCampaign] ('CampaignData' TEXT);", sqLiteConnection))
                {
                    command.ExecuteNonQuery();
                }

                //Server setting table
                using (SQLiteCommand command = new SQLiteCommand("CREATE TABLE IF NOT EXISTS [ServerSetting] ('URL' TEXT);", sqLiteConnection))
                {
                    command.ExecuteNonQuery();
                }

                // Seeds the one BrivevexCampaign row. updateCampaignData and clearAllCached only
                // UPDATE it, so they change nothing without this row.
                using (var cmd = new SQLiteCommand(sqLiteConnection))
                {
                    //Command to INSERT default BrivevexCampaign
                    cmd.CommandText = "INSERT INTO BrivevexCampaign (CampaignData) VALUES (@CampaignData)";
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@CampaignData", "");
                    cmd.ExecuteNonQuery();
                }

                //Command to INSERT default BrivevexServer Setting
                using (var cmd = new SQLiteCommand(sqLiteConnection))
                {
                    cmd.CommandText = "INSERT INTO ServerSetting (URL) VALUES (@URL)";
                    cmd.Prepare();
                    // When called from initialApplication, API_HOSTNAME still holds its default
                    // here, since GetServerSettingURL runs afterwards.
                    cmd.Parameters.AddWithValue("@URL", BrivevexConfig.API_HOSTNAME);
                    cmd.ExecuteNonQuery();
                }

                
            }
            else
            {

                // For an existing file only AdsDisplay is ensured, so a database lacking that
                // table gains it; the other tables are taken as present.
                sqLiteConnection = new SQLiteConnection("Data Source=" + BrivevexConfig.LOCAL_DIRECTORY + BrivevexConfig.LOCAL_DB);
                sqLiteConnection.Open();

                Console.WriteLine("CREATE TABLE ADS DISPLAY");

                //Create table if not yet exists for ads report.
                using (SQLiteCommand command = new SQLiteCommand("CREATE TABLE IF NOT EXISTS [AdsDisplay] ('id' INTEGER PRIMARY KEY , 'ad_uuid' TEXT, 'ad_name' TEXT, 'display_start' INTEGER, 'display_end' INTEGER, 'duration' INTEGER);", sqLiteConnection))
                {
                    Console.WriteLine("EXECUTE NON QUERY");
                    command.ExecuteNonQuery();
                }
            }

            // Both queries read every row and let the last one win. With no preference row,
            // business, player, package and ACCESS_TOKEN keep whatever they held before.
            using (var cmd = new SQLiteCommand(sqLiteConnection))
            {
                cmd.CommandText = "SELECT * FROM BrivevexPreference";
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {

                        string business_str = reader["business"].ToString();
                        string player_str = reader["player"].ToString();
                        string package_str = reader["package"].ToString();
                        ACCESS_TOKEN = reader["accesstoken"].ToString();
                        DeviceData = reader["DeviceData"].ToString();

                        // Reverses the JSON written by saveDeviceVerificationInfo.
                        BrivevexConfig.business = JsonConvert.DeserializeObject<Business>(business_str);
                        Console.WriteLine("PLAYER STRING LENGTH: " + player_str.Length);
                        BrivevexConfig.player = JsonConvert.DeserializeObject<Player>(player_str);
                        BrivevexConfig.package = JsonConvert.DeserializeObject<Package>(package_str);
                        // Ads report settings are rebuilt from the loaded player's config rather
                        // than stored in their own table.
                        setAdsReport(BrivevexConfig.player);

                        geoLatitude = BrivevexConfig.player.latitude;
                        geoLongitude = BrivevexConfig.player.longitude;

                        geoLastUpdated = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    }

                }

                cmd.CommandText = "SELECT * FROM BrivevexCampaign";
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {                        
                        // Empty after seeding or clearAllCached, otherwise the last value stored
                        // by updateCampaignData.
                        CURRENT_CAMPAIGN_DATA = reader["CampaignData"].ToString();
                    }

                }
            }
            if (sqLiteConnection != null)
            {
                sqLiteConnection.Close();
            }
        }

        /// <summary>
        /// Writes the single BrivevexCampaign row, then the in-memory copy. No exception is caught,
        /// so if the write throws, CURRENT_CAMPAIGN_DATA keeps its old value. With no row present,
        /// the UPDATE changes nothing but the field is still set.
        /// </summary>
        public static void updateCampaignData(string campaignData)
        {
            SQLiteConnection sqLiteConnection;

            string local_db_path = LOCAL_DIRECTORY + LOCAL_DB;
            sqLiteConnection = new SQLiteConnection("Data Source=" + local_db_path);

            sqLiteConnection.Open();

            using (var cmd = new SQLiteCommand(sqLiteConnection))
            {
                cmd.CommandText = "UPDATE BrivevexCampaign SET CampaignData = @CampaignData";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@CampaignData", campaignData);
                cmd.ExecuteNonQuery();
            }
            if (sqLiteConnection != null)
            {
                sqLiteConnection.Close();
            }

            CURRENT_CAMPAIGN_DATA = campaignData;
        }

        /// <summary>
        /// Filled by setAdsReport; 0 means reports are off, and other values come from the config's
        /// ads_report entry.
        /// </summary>
        public static int isEnableAdsReport = 0;
        public static string adsReportServer = "";
        public static string adsReportAPIKey = "";

        /// <summary>
        /// Takes the ads report switch, server and API key from the player's config JSON
        /// ("ads_report", "ads_report_server", "ads_report_api_key"); without them reports stay
        /// off.
        /// </summary>
        public static void setAdsReport(Player player)
        {
            // Reset first, so any failure below leaves reports off. adsReportServer and
            // adsReportAPIKey keep their earlier values if the failure comes before they are
            // assigned.
            isEnableAdsReport = 0;
            try
            {
                // Removes every backslash to undo escaped quotes, e.g. {\"ads_report\":1} becomes
                // {"ads_report":1}. A null player or config, or JSON that is not an object, throws
                // and is caught below.
                System.Json.JsonObject config = System.Json.JsonValue.Parse(player.config.Replace("\\", "")) as System.Json.JsonObject;
                adsReportServer = config.ContainsKey("ads_report_server") ? (string)config["ads_report_server"] : "";
                adsReportAPIKey = config.ContainsKey("ads_report_api_key") ? (string)config["ads_report_api_key"] : "";
                // Assigned last: if converting ads_report to int throws, the server and key are
                // already set but reports stay off.
                isEnableAdsReport = config.ContainsKey("ads_report") ? (int)config["ads_report"] : 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("ADS REPORT CONFIG NOT FOUND: " + ex.Message);
            }
        }

        /// <summary>
        /// API_HOSTNAME is set only after the database write succeeds, because a failed write
        /// throws before reaching it; API_HOSTNAME_SERVICE follows it.
        /// </summary>
        public static void updateServerSetting(string serverURL)
        {
            SQLiteConnection sqLiteConnection;

            string local_db_path = BrivevexConfig.LOCAL_DIRECTORY + BrivevexConfig.LOCAL_DB;

            sqLiteConnection = new SQLiteConnection ("Data Source=" + local_db_path);

            sqLiteConnection.Open();
			
			using (var cmd = new SQLiteCommand(sqLiteConnection))
            {
                // No WHERE clause; it rewrites the single row seeded by checkCachedDeviceInfo.
                // With no row nothing is stored, though API_HOSTNAME still changes below.
                cmd.CommandText = "UPDATE ServerSetting SET URL = @URL";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@URL", serverURL);
                cmd.ExecuteNonQuery();
            }
            if (sqLiteConnection != null)
            {
                sqLiteConnection.Close();
            }

            API_HOSTNAME = serverURL;
        }

        /// <summary>
        /// Loads the stored server into API_HOSTNAME and returns it; initialApplication calls it
        /// once the tables exist.
        /// </summary>
        public static string GetServerSettingURL()
        {
			
			string local_db_path = BrivevexConfig.LOCAL_DIRECTORY + BrivevexConfig.LOCAL_DB;
			
			SQLiteConnection sqLiteConnection = new SQLiteConnection ("Data Source=" + local_db_path);
			
			sqLiteConnection.Open();
			
			//Default
			API_HOSTNAME = "https://app.brivevex.example";
			
			// The default set above stays when ServerSetting has no row; otherwise the break keeps
			// only the first row's URL.
			using (var cmd = new SQLiteCommand(sqLiteConnection))
			{
				cmd.CommandText = "SELECT * FROM ServerSetting";
				using (SQLiteDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{		
						
						API_HOSTNAME = reader["URL"].ToString();
						
						break;
					}
					
				}
			}
			
			if (sqLiteConnection != null)
			{
				sqLiteConnection.Close();
			}

            Console.WriteLine("SERVER URL: " + BrivevexConfig.API_HOSTNAME);
			
			return API_HOSTNAME;
        }

        /// <summary>
        /// Any server other than the cloud host is treated as reachable without a check.
        /// Otherwise it returns false only when DNS resolution throws a SocketException.
        /// </summary>
        public static bool IsConnectingToInternet()
        {

            if (!BrivevexConfig.API_HOSTNAME.Contains(API_HOSTNAME_CLOUD))
            {
                return true;
            }

            try
            {
                // The lookup result is discarded and only whether it throws matters; exceptions
                // other than SocketException are not caught here.
                Dns.GetHostEntry("www.google.com");
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

    }
}
