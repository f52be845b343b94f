namespace Brivevex.Control
{
    /// <summary>
    /// A web view playing a YouTube playlist.
    /// </summary>
    public class YoutubePlaylistControl : WebURLControl
    {
        public void SetYoutubePlayListID(string playlistID)
        {
            SetWebURL("https://www.youtube.com/embed/videoseries?list=" + playlistID + "&autoplay=1");
        }
    }
}
