namespace VirtualWaiter.Models
{
    /// <summary>
    /// One position of a dish configuration; only one position per configuration is checked.
    /// </summary>
    public class PositionModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string NameAndPrice { get; set; }
        public decimal Price { get; set; }
        public bool IsChecked { get; set; }
    }
}
