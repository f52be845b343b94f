/*
 * Property bag for a business record; config is held as a raw string and not parsed here.
 */
namespace Brivevex.Models.Binding
{
    public class Business
    {
        public string uuid { get; set; }
        public string api_key { get; set; }
        public string api_secret { get; set; }
        public int override_download_page { get; set; }
        public int refresh_rate { get; set; }
        public string config { get; set; }
    }
}
