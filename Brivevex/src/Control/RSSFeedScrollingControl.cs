using System.Linq;
using SimpleRSS;

namespace Brivevex.Control
{
    /// <summary>
    /// The marquee whose text is the titles of the RSS feed at a URL.
    /// </summary>
    public class RSSFeedScrollingControl : MarqueeControl
    {
        /// <summary>
        /// Reads the feed at once, so the text is there before SetSpeed measures it. The titles
        /// are joined with the gap the marquee puts between repeats.
        /// </summary>
        public void SetURL(string url)
        {
            myLabel.Text = string.Join("              ", RSS.getFeed(url).Select(feed => feed.title));
        }
    }
}
