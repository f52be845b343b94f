using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace Brivevex.Models
{
    /// <summary>
    /// One showing of an ad, kept as a row of the AdsDisplay table until trackingAds has sent it.
    /// Times are milliseconds since 1970 and duration is in seconds.
    /// </summary>
    class AdsDisplayReport
    {
        public long id { get; set; }
        public string ad_uuid { get; set; }
        public string ad_name { get; set; }
        public long display_start { get; set; }
        public long display_end { get; set; }
        public int duration { get; set; }

        public AdsDisplayReport(string content_uuid, string content_name, long start, long end, int durationInSecond)
        {
            ad_uuid = content_uuid;
            ad_name = content_name;
            display_start = start;
            display_end = end;
            duration = durationInSecond;
        }

        public static void insert(AdsDisplayReport report)
        {
            SQLiteConnection sqLiteConnection = new SQLiteConnection("Data Source=" + BrivevexConfig.LOCAL_DIRECTORY + BrivevexConfig.LOCAL_DB);
            sqLiteConnection.Open();

            using (var cmd = new SQLiteCommand(sqLiteConnection))
            {
                cmd.CommandText = "INSERT INTO AdsDisplay (ad_uuid, ad_name, display_start, display_end, duration) VALUES (@AdUUID, @AdName, @DisplayStart, @DisplayEnd, @Duration)";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@AdUUID", report.ad_uuid);
                cmd.Parameters.AddWithValue("@AdName", report.ad_name);
                cmd.Parameters.AddWithValue("@DisplayStart", report.display_start);
                cmd.Parameters.AddWithValue("@DisplayEnd", report.display_end);
                cmd.Parameters.AddWithValue("@Duration", report.duration);
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteException on AdsDisplayReport.insert method: " + ex.ToString());
                }
            }

            sqLiteConnection.Close();
        }

        /// <summary>
        /// Every stored row, oldest first.
        /// </summary>
        public static List<AdsDisplayReport> getAll()
        {
            List<AdsDisplayReport> reports = new List<AdsDisplayReport>();

            SQLiteConnection sqLiteConnection = new SQLiteConnection("Data Source=" + BrivevexConfig.LOCAL_DIRECTORY + BrivevexConfig.LOCAL_DB);
            sqLiteConnection.Open();

            using (var cmd = new SQLiteCommand(sqLiteConnection))
            {
                cmd.CommandText = "SELECT * FROM AdsDisplay ORDER BY id";
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        AdsDisplayReport report = new AdsDisplayReport(reader["ad_uuid"].ToString(), reader["ad_name"].ToString(), Convert.ToInt64(reader["display_start"]), Convert.ToInt64(reader["display_end"]), Convert.ToInt32(reader["duration"]));
                        report.id = Convert.ToInt64(reader["id"]);
                        reports.Add(report);
                    }
                }
            }

            sqLiteConnection.Close();
            return reports;
        }

        /// <summary>
        /// Deletes the rows up to and including lastID, the ones the report server has taken.
        /// </summary>
        public static void removeCurrentAndBefore(int lastID)
        {
            SQLiteConnection sqLiteConnection = new SQLiteConnection("Data Source=" + BrivevexConfig.LOCAL_DIRECTORY + BrivevexConfig.LOCAL_DB);
            sqLiteConnection.Open();

            using (var cmd = new SQLiteCommand(sqLiteConnection))
            {
                cmd.CommandText = "DELETE FROM AdsDisplay WHERE id <= @LastID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@LastID", lastID);
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteException on AdsDisplayReport.removeCurrentAndBefore method: " + ex.ToString());
                }
            }

            sqLiteConnection.Close();
        }
    }
}
