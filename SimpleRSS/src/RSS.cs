/*
 * Reads RSS documents with LINQ to XML and turns each item element into a feed object holding its
 * title, link, publication date and description as plain strings. getFeed loads one URL and
 * returns its items in document order. getFeeds loads several URLs and interleaves their items
 * into one list, so items from different sources alternate. Both methods use the extension method
 * in eMethods, which yields null for a missing child element, and both swallow exceptions and
 * return whatever was gathered instead of throwing.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

namespace SimpleRSS
{
    public static class eMethods
    {
        /// <summary>
        /// Looks only at direct children, taking the first match by a name with no namespace, and
        /// returns its Value, which joins all text inside it; a missing child gives defaultValue,
        /// null unless a default is passed.
        /// </summary>
        public static string TryGetElementValue(this XElement parentEl, string elementName, string defaultValue = null)
        {
            XElement resultEl = parentEl.Element(elementName);
            return (resultEl != null) ? resultEl.Value : defaultValue;
        }
    }

    public class RSS
    {
        /// <summary>
        /// If the document cannot be loaded or parsed, the exception is swallowed and an empty list
        /// is returned.
        /// </summary>
        public static List<feed> getFeed(string _RssFeedUrl)
        {
            var _feedlist = new List<feed>();

            try
            {
                XDocument _xdoc = XDocument.Load(_RssFeedUrl);
                // The query is lazy and runs inside the foreach below; Descendants finds item
                // elements at any depth, in document order.
                var _feeds = from x in _xdoc.Descendants("item")
                             select new
                             {
                                 title = x.TryGetElementValue("title"),
                                 link = x.TryGetElementValue("link"),
                                 pubDate = x.TryGetElementValue("pubDate"),
                                 description = x.TryGetElementValue("description")
                             };

                if (_feeds != null)
                {
                    foreach (var _feed in _feeds)
                    {
                        var feed = new feed();
                        feed.title = _feed.title;
                        feed.link = _feed.link;
                        feed.pubDate = _feed.pubDate;
                        feed.description = _feed.description;
                        _feedlist.Add(feed);
                    }

                }
            }
            catch (Exception)
            {
            }
            return _feedlist;
        }

        public static List<feed> getFeeds(List<string> _RssFeedUrls)
        {
            var _feedlist = new List<feed>();

            // A URL that cannot be loaded or parsed is skipped, so the other feeds are still read
            // and merged as if it were not in the list.
            try
            {
                int _weight = 1;

                // _weight is the 1-based position of the feed read, so the first feed fills the
                // list in order and each later one is spread through it.
                foreach (var url in _RssFeedUrls)
                {
                    XDocument _xdoc;
                    try
                    {
                        _xdoc = XDocument.Load(url);
                    }
                    catch (Exception)
                    {
                        // Skipping here also skips the _weight increment at the end of the loop,
                        // so the next feed that loads takes this position.
                        continue;
                    }
                    var _feeds = from x in _xdoc.Descendants("item")
                                 select new
                                 {
                                     title = x.TryGetElementValue("title"),
                                     link = x.TryGetElementValue("link"),
                                     pubDate = x.TryGetElementValue("pubDate"),
                                     description = x.TryGetElementValue("description")
                                 };
                    if (_feeds != null)
                    {
                        // _otherweight is the 1-based slot for this feed's next item: the first
                        // item goes to index _weight - 1, and each later one is placed _weight
                        // slots after the previous one.
                        int _otherweight = _weight;

                        foreach (var _feed in _feeds)
                        {
                            var feed = new feed();
                            feed.title = _feed.title;
                            feed.link = _feed.link;
                            feed.pubDate = _feed.pubDate;
                            feed.description = _feed.description;
                            if (_weight == 1)
                                _feedlist.Add(feed);
                            else
                            {
                                // Once the target slot passes the end of the list, it is kept
                                // past the end, so every remaining item of this feed is appended
                                // in order.
                                if (_otherweight > _feedlist.Count)
                                {
                                    _feedlist.Add(feed);
                                    _otherweight = _feedlist.Count + 1;
                                }
                                else
                                {
                                    // Example: the first feed gives [A1,A2,A3]; the second feed
                                    // inserts B1 at index 1 and B2 at index 3, giving
                                    // [A1,B1,A2,B2,A3]; a third feed then puts C1 at index 2 and
                                    // C2 at index 5.
                                    _feedlist.Insert(_otherweight - 1, feed);
                                    _otherweight = _otherweight + _weight;
                                }
                            }

                        }
                    }
                    _weight++;
                }
            }
            catch (Exception)
            {
            }
            return _feedlist;
        }
    }

    /// <summary>
    /// Values are copied unchanged from the XML, and any of them is null when its element is
    /// missing; pubDate is not parsed as a date.
    /// </summary>
    public class feed
    {
           public string link { get; set; }
           public string description { get; set; }
           public string pubDate { get; set; }
           public string title { get; set; }
    }
}
