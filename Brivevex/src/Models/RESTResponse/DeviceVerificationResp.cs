/*
 * Verification response with the same status, error and data layout as registration.
 */
using Newtonsoft.Json;
using Brivevex.Models.Binding;

namespace Brivevex.Models.RESTResponse
{
    public class DeviceVerificationResp
    {
        public int status { get; set; } = 0;

        public ServerError error { get; set; }

        public DeviceVerification data { get; set; }
    }
}
