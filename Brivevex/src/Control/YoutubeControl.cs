namespace Brivevex.Control
{
    /// <summary>
    /// A web view playing one YouTube video.
    /// </summary>
    public class YoutubeControl : WebURLControl
    {
        public void SetYoutubeID(string youtubeID)
        {
            SetWebURL("https://www.youtube.com/embed/" + youtubeID + "?autoplay=1");
        }
    }
}
