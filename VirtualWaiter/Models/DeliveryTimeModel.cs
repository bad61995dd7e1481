/*
 * Data holder naming a delivery time whose TimeSpan may be null.
 */
namespace VirtualWaiter.Models
{
    public class DeliveryTimeModel
    {
        public string Name { get; set; }
        public System.TimeSpan? Time { get; set; }
    }
}
