/*
 * Registration response: status defaults to 0, and error and data stay null until set.
 */
using Newtonsoft.Json;
using Brivevex.Models.Binding;

namespace Brivevex.Models.RESTResponse
{
    public class DeviceRegistrationResp
    {
        public int status { get; set; } = 0;
        public ServerError error { get; set; }
        public DeviceRegistration data { get; set; }
    }
}
