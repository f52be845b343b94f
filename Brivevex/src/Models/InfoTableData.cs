using System.Windows.Media;

namespace Brivevex.Models
{
    /// <summary>
    /// One building-directory row as its ListView shows it.
    /// </summary>
    public class InfoTableData
    {
        public string title { get; set; }
        public string subtitle { get; set; }
        public string subtitle2 { get; set; }
        public string subtitle3 { get; set; }
        public string value { get; set; }
        public string titleColor { get; set; }
        public string subtitleColor { get; set; }
        public string valueColor { get; set; }
        public string dividerColor { get; set; }
        public int titleFontSize { get; set; }
        public int subtitleFontSize { get; set; }
        public int valueFontSize { get; set; }
        public FontFamily fontFamily { get; set; }
    }
}
