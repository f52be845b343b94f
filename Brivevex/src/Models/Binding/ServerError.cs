/*
 * Error code and detail text, both kept as strings.
 */
namespace Brivevex.Models.Binding
{
    public class ServerError
    {
        public string code { get; set; }
        public string detail { get; set; }
    }
}
