/*
 * Tags a mixed media item as a website and adds no members.
 */
namespace Brivevex.Models
{
    class MixedMediaWebsite : MixedMedia
    {

    }
}
