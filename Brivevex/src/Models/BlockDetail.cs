namespace Brivevex.Models
{
    /// <summary>
    /// Position, size and links of one layout block; SignageWindow keeps it as the block
    /// control's Tag.
    /// </summary>
    class BlockDetail
    {
        public string ID { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public int Ordering { get; set; }
        public string LinkCampaignID { get; set; }
        public string LinkInsideLayoutDirection { get; set; }
        public int IdleInteractiveDuration { get; set; }
        public string IdleInteractiveAction { get; set; }
        public string SoftwarePath { get; set; }
    }
}
