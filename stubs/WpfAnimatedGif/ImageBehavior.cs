// Stand-in for WpfAnimatedGif, which no registry here serves. It is a renderer: the image is
// shown as its first frame, without animation.
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static void SetAnimatedSource(Image image, ImageSource value)
        {
            image.Source = value;
        }
    }
}
