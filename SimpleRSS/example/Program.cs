// Prints the title, link and date of each item of the RSS feeds (URLs or files) given on the
// command line, merged as RSS.getFeeds merges them.
using System;
using System.Collections.Generic;
using SimpleRSS;

foreach (feed item in RSS.getFeeds(new List<string>(args)))
{
    Console.WriteLine(item.title);
    Console.WriteLine("  " + item.link);
    Console.WriteLine("  " + item.pubDate);
}
