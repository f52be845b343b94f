/*
 * Describes one item of a mixed media sequence: an image, video or website with its display
 * timing, crop value and remote and local sources.
 */
namespace Brivevex.Models
{
    class MixedMedia
    {
        public static readonly int TYPE_IMAGE = 1;
        public static readonly int TYPE_VIDEO = 2; 
        public static readonly int TYPE_WEBSITE = 3;
        public string content_uuid { get; set; }
        public string content_name { get; set; }
        public int website_time { get; set; }

        public int image_slide_time { get; set; }
        public string type { get; set; }
        public string crop { get; set; }
        public string source { get; set; }
        public string localSource { get; set; } 
    }
}
