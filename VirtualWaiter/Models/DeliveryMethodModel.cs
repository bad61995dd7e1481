/*
 * Data holder for a delivery method; its Type is a string.
 */
namespace VirtualWaiter.Models
{
    public class DeliveryMethodModel
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
