/*
 * Verification result grouping business, package and player objects with an access token string.
 */
using Brivevex.Models.Binding;

namespace Brivevex.Models.Binding
{
    public class DeviceVerification
    {
        public Business business { get; set; }
        public Package package { get; set; }
        public Player player { get; set; }
        public string access_token { get; set; }
    }
}
