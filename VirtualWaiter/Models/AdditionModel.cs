/*
 * Data holder for one addition entry; Id and Price are nullable, so either may be absent.
 */
namespace VirtualWaiter.Models
{
    public class AdditionModel
    {
        public string GroupName { get; set; }
        public long? Id { get; set; }
        public string Name { get; set; }
        public string NameAndPrice { get; set; }
        public decimal? Price { get; set; }
        public bool IsChecked { get; set; }
        public int Type { get; set; }
    }
}
