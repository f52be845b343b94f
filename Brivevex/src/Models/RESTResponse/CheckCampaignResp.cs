/*
 * Campaign check response; isUpdated defaults to false and campaignData stays a raw string.
 */
using Newtonsoft.Json;
using Brivevex.Models.Binding;

namespace Brivevex.Models.RESTResponse
{
    public class CheckCampaignResp
    {
        public ServerError error { get; set; }

        public bool isUpdated { get; set; } = false;

        public string campaignData { get; set; }
    }
}
