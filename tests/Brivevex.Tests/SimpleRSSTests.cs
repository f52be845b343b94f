using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleRSS;
using Xunit;

namespace Brivevex.Tests
{
    public class SimpleRSSTests
    {
        /// <summary>
        /// Titles and links are name plus the 1-based index, e.g. "one2". When withDescription is
        /// false, item 1 still gets a description, so one feed holds both cases.
        /// </summary>
        static string writeFeed(string name, int items, bool withDescription = true)
        {
            string path = Path.Combine(Path.GetTempPath(), "brivevex-" + name + ".xml");
            // The day is "0" plus the index, which gives a valid two-digit day only for 1 to 9
            // items.
            string body = string.Concat(Enumerable.Range(1, items).Select(i =>
                "<item><title>" + name + i + "</title><link>http://example.test/" + name + i + "</link><pubDate>Mon, 0" + i + " Jun 2026 10:00:00 GMT</pubDate>" +
                (withDescription || i == 1 ? "<description>about " + name + i + "</description>" : "") + "</item>"));
            File.WriteAllText(path, "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>" + name + "</title>" + body + "</channel></rss>");
            return path;
        }

        [Fact]
        public void getFeed_reads_each_item_and_leaves_a_missing_description_null()
        {
            List<feed> feeds = RSS.getFeed(writeFeed("one", 2, withDescription: false));

            Assert.Equal(new[] { "one1", "one2" }, feeds.Select(f => f.title));
            Assert.Equal("http://example.test/one1", feeds[0].link);
            Assert.Equal("Mon, 01 Jun 2026 10:00:00 GMT", feeds[0].pubDate);
            Assert.Equal("about one1", feeds[0].description);
            Assert.Null(feeds[1].description);
        }

        [Fact]
        public void getFeeds_interleaves_the_second_feed_into_the_first_and_appends_the_rest_in_order()
        {
            List<feed> feeds = RSS.getFeeds(new List<string> { writeFeed("A", 3), writeFeed("B", 5) });

            // With three A items and five B items, the pairs alternate while both feeds last, then
            // B4 and B5 follow.
            Assert.Equal(new[] { "A1", "B1", "A2", "B2", "A3", "B3", "B4", "B5" }, feeds.Select(f => f.title));
        }

        [Fact]
        public void an_unreadable_url_gives_an_empty_list_and_getFeeds_still_reads_the_other_feeds()
        {
            Assert.Empty(RSS.getFeed(Path.Combine(Path.GetTempPath(), "brivevex-missing.xml")));
            Assert.Empty(RSS.getFeeds(new List<string> { "http://127.0.0.1:9/none.xml" }));
            List<feed> feeds = RSS.getFeeds(new List<string> { writeFeed("A", 2), "http://127.0.0.1:9/none.xml", writeFeed("C", 2) });
            // The unreachable URL adds nothing and takes no slot, so C interleaves as if it were
            // the second feed.
            Assert.Equal(new[] { "A1", "C1", "A2", "C2" }, feeds.Select(f => f.title));
        }
    }
}
