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
    }
}
