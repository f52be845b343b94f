using System.Collections.Generic;
using System.Json;
using System.Linq;
using Brivevex.Helpers;
using Brivevex.Models;
using Xunit;

namespace Brivevex.Tests
{
    public class CampaignTests
    {
        /// <summary>
        /// jsondata is JSON text carried as a string, so it is quoted and escaped through
        /// JsonPrimitive.ToString.
        /// </summary>
        static string timeline(string feature, string jsondata)
        {
            return "{\"feature_name\":\"" + feature + "\",\"jsondata\":" + new JsonPrimitive(jsondata).ToString() + "}";
        }

        /// <summary>
        /// Each feature kind appears; v1.mp4 is used by two timelines, the website entry is
        /// expected to add no file, and neither a null nor an absent fontObject adds a font.
        /// </summary>
        static readonly JsonObject campaign = (JsonObject)JsonValue.Parse("{\"uuid\":\"c1\",\"layouts\":[{\"audio_src\":\"http://cdn.test/music.mp3\",\"blocks\":[" +
            "{\"timelines\":[" + timeline("image", "{\"image\":{\"o\":\"http://cdn.test/cached.jpg\"}}") + "," +
                timeline("slideshow", "{\"slideshow\":[{\"src\":\"http://cdn.test/s1.jpg\"},{\"src\":\"http://cdn.test/s2.jpg\"}]}") + "]}," +
            "{\"timelines\":[" + timeline("video_program", "{\"videoprogram\":[\"http://cdn.test/v1.mp4\",\"http://cdn.test/v2.mp4\"]}") + "," +
                timeline("mixed_playlist", "{\"items\":[{\"type\":\"image\",\"src\":\"http://cdn.test/m1.png\"},{\"type\":\"video\",\"src\":\"http://cdn.test/v1.mp4\"},{\"type\":\"website\",\"src\":\"http://site.test/\"}]}") + "," +
                timeline("message", "{\"text\":\"Hi\",\"fontObject\":{\"name\":\"Sans\",\"file\":\"http://cdn.test/sans.ttf\"}}") + "," +
                timeline("datetime", "{\"format\":\"HH:mm\",\"fontObject\":null}") + "," + timeline("message", "{\"text\":\"no fontObject here\"}") + "," +
                timeline("rssfeed_scrolling", "{\"url\":\"http://feed.test/rss\",\"fontObject\":{\"name\":\"Serif\",\"file\":\"http://cdn.test/serif.ttf\"}}") + "]}]}]}");

        [Fact]
        public void checkCampaignFiles_lists_every_remote_file_and_queues_only_the_uncached_ones()
        {
            // Only this URL counts as cached, mapped to its local file name.
            var cache = new Dictionary<string, string> { { "http://cdn.test/cached.jpg", "abc.jpg" } };

            CampaignFileResource result = ResourceFileHelper.checkCampaignFiles(campaign, cache, true, null, null, null);

            string[] uncached = { "http://cdn.test/music.mp3", "http://cdn.test/s1.jpg", "http://cdn.test/s2.jpg", "http://cdn.test/v1.mp4", "http://cdn.test/v2.mp4", "http://cdn.test/m1.png", "http://cdn.test/sans.ttf", "http://cdn.test/serif.ttf" };
            Assert.Equal("c1", result.campaign_uuid);
            // dictActiveFiles also holds the cached file; the download queue and fileList hold
            // only the others, each once.
            Assert.Equal(uncached.Concat(new[] { "http://cdn.test/cached.jpg" }).OrderBy(f => f), result.dictActiveFiles.Keys.OrderBy(f => f));
            Assert.Equal(uncached.OrderBy(f => f), result.filesToDownload.OrderBy(f => f));
            Assert.Equal(uncached.OrderBy(f => f), result.fileList.OrderBy(f => f));
            // v1.mp4 comes from both the video program and the mixed playlist, yet has one type.
            Assert.Equal("video", result.dictTypeOfRemoteFiles["http://cdn.test/v1.mp4"]);
            Assert.Equal("font", result.dictTypeOfRemoteFiles["http://cdn.test/sans.ttf"]);
        }
    }
}
