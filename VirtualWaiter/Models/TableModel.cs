namespace VirtualWaiter.Models
{
    /// <summary>
    /// A free table offered for reservation.
    /// </summary>
    public class TableModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
