/*
 * Response with a ServerError reference and an integer lastID.
 */
using Newtonsoft.Json;
using Brivevex.Models.Binding;

namespace Brivevex.Models.RESTResponse
{
    class AdsTrackingResp
    {
        public ServerError error { get; set; }
        public int lastID { get; set; }
    }
}
