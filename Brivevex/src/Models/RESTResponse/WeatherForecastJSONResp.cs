using Newtonsoft.Json;
using RestSharp;
using Brivevex.Models.Binding;
using System.Json;
using JsonObject = System.Json.JsonObject;

namespace Brivevex.Models.RESTResponse
{
    /// <summary>
    /// Keeps the raw RestSharp response next to the parsed JSON object and any error.
    /// </summary>
    class WeatherForecastJSONResp
    {
        public IRestResponse response { get; set; }
        public ServerError error { get; set; }
        public JsonObject jsonObject { get; set; }
    }
}
