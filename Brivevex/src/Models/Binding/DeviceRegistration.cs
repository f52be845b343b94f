/*
 * Registration payload; is_embedded_license defaults to 0 when not set.
 */
namespace Brivevex.Models.Binding
{
    public class DeviceRegistration
    {
        public string device_id { get; set; }
        public int is_embedded_license { get; set; } = 0;
    }
}
