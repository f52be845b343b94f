using System.Collections.Generic;

namespace Brivevex.Models
{
    /// <summary>
    /// Result of ResourceFileHelper.checkCampaignFiles: the campaign's uncached files and the
    /// shared download list and dictionaries it filled.
    /// </summary>
    class CampaignFileResource
    {
        public string campaign_uuid { get; set; }
        public List<string> fileList { get; set; }
        public List<string> filesToDownload { get; set; }
        public Dictionary<string, bool> dictActiveFiles { get; set; }
        public Dictionary<string, string> dictTypeOfRemoteFiles { get; set; }
    }
}
