using System.Json;
using System.Net;
using System.Threading.Tasks;
using Brivevex.Helpers;
using Brivevex.Models.Binding;
using Brivevex.Models.RESTResponse;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Brivevex.Models
{
    /// <summary>
    /// Device registration calls to the back-office server chosen in the settings. Each public
    /// call gathers the device's info and hands it to the overload that sends it.
    /// </summary>
    class CoreModel
    {
        public static Task<IRestResponse<DeviceRegistrationResp>> getDeviceID()
        {
            return getDeviceID(DeviceInfoHelper.GetDeviceInfo());
        }

        internal static Task<IRestResponse<DeviceRegistrationResp>> getDeviceID(string deviceInfo)
        {
            RestRequest request = newRequest("player/getDeviceID", deviceInfo);
            return newClient().ExecuteAsync<DeviceRegistrationResp>(request);
        }

        public static Task<IRestResponse<DeviceVerificationResp>> verifyDeviceID(string deviceID)
        {
            return verifyDeviceID(deviceID, DeviceInfoHelper.GetDeviceInfo());
        }

        internal static Task<IRestResponse<DeviceVerificationResp>> verifyDeviceID(string deviceID, string deviceInfo)
        {
            RestRequest request = newRequest("player/verifyDeviceID", deviceInfo);
            request.AddParameter("device_id", deviceID);
            return newClient().ExecuteAsync<DeviceVerificationResp>(request);
        }

        /// <summary>
        /// Sends the MAC address MainWindow shows: the Ethernet one, else the wireless one.
        /// </summary>
        public static Task<IRestResponse<DeviceVerificationResp>> verifyMACAddress()
        {
            string macAddress = DeviceInfoHelper.GetEthernetPhysicalAddress().Equals("") ? DeviceInfoHelper.GetWirelessPhysicalAddress() : DeviceInfoHelper.GetEthernetPhysicalAddress();
            return verifyMACAddress(macAddress, DeviceInfoHelper.GetDeviceInfo());
        }

        internal static Task<IRestResponse<DeviceVerificationResp>> verifyMACAddress(string macAddress, string deviceInfo)
        {
            RestRequest request = newRequest("player/verifyMACAddress", deviceInfo);
            request.AddParameter("mac_address", macAddress);
            return newClient().ExecuteAsync<DeviceVerificationResp>(request);
        }

        /// <summary>
        /// The weather at BrivevexConfig.geoLatitude/geoLongitude, posted as "latitude" and
        /// "longitude" to weather/forecast. The weather controls show the reply's values as given:
        /// {"data": {"city": "Bangkok",
        ///   "current": {"temp": "32°C", "description": "Sunny", "icon": "https://host/sunny.png"},
        ///   "forecast": [{"day": "Mon", "max": "34°C", "min": "26°C", "icon": "https://host/rain.png"}, ...]}}
        /// with all values strings, icons absolute image URLs, and five forecast days. jsonObject
        /// is the whole reply, parsed only when there is no error.
        /// </summary>
        internal static async Task<WeatherForecastJSONResp> getWeatherForecast()
        {
            RestRequest request = newRequest("weather/forecast");
            request.AddParameter("latitude", BrivevexConfig.geoLatitude);
            request.AddParameter("longitude", BrivevexConfig.geoLongitude);

            WeatherForecastJSONResp weatherForecastJSONResp = new WeatherForecastJSONResp();
            weatherForecastJSONResp.response = await newClient().ExecuteAsync(request);
            weatherForecastJSONResp.error = getError(weatherForecastJSONResp.response);
            if (weatherForecastJSONResp.error == null)
            {
                weatherForecastJSONResp.jsonObject = JsonValue.Parse(weatherForecastJSONResp.response.Content) as System.Json.JsonObject;
            }
            return weatherForecastJSONResp;
        }

        internal static RestClient newClient()
        {
            return new RestClient(BrivevexConfig.API_HOSTNAME_SERVICE);
        }

        /// <summary>
        /// A form POST carrying the API key, the session token once there is one, and the
        /// device's info when it is given.
        /// </summary>
        internal static RestRequest newRequest(string resource, string deviceInfo = null)
        {
            RestRequest request = new RestRequest(resource, Method.POST);
            request.AddParameter("private_key", BrivevexConfig.PRIVATE_KEY);
            if (BrivevexConfig.ACCESS_TOKEN != null)
            {
                request.AddParameter("access_token", BrivevexConfig.ACCESS_TOKEN);
            }
            if (deviceInfo != null)
            {
                request.AddParameter("device_info", deviceInfo);
            }
            return request;
        }

        /// <summary>
        /// The reply's "error" object; a reply that is not JSON, or a failed request without
        /// one, gives an error carrying the transport's message.
        /// </summary>
        internal static ServerError getError(IRestResponse response)
        {
            try
            {
                ServerError error = JObject.Parse(response.Content)["error"]?.ToObject<ServerError>();
                if (error != null || response.StatusCode == HttpStatusCode.OK)
                {
                    return error;
                }
            }
            catch (JsonReaderException)
            {
            }
            return new ServerError { detail = response.ErrorMessage ?? response.StatusDescription };
        }
    }
}
