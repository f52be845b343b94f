using System.Json;

namespace Brivevex.Models
{
    /// <summary>
    /// A campaign left for a linked one, with the idle time and action that lead back from it.
    /// </summary>
    class HistoryCampaign
    {
        public JsonObject campaign { get; set; }
        public int idle_duration_next_campaign { get; set; }
        public string idle_action_next_campaign { get; set; }
    }
}
