/*
 * Carries one bill in the shape the order pages bind to: its identity, its status with display
 * text and colour, the payment and delivery choices, the amounts as server text, and the ordered
 * dishes as server Order records. Nothing here ties StatusText, StatusColor, IsAccepted or
 * PayVisible to Status; whoever fills the object sets each one separately.
 */
using System.Collections.Generic;
using VirtualWaiter.Models.QuickType;
using Xamarin.Forms;

namespace VirtualWaiter.Models
{
    /// <summary>
    /// A past bill as listed and shown in detail; the amounts are kept as the server's strings.
    /// </summary>
    public class OrderModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Date { get; set; }
        public string WaitTime { get; set; }
        public OrderStatus Status { get; set; }
        public string StatusText { get; set; }
        public Color StatusColor { get; set; }
        public bool IsPaid { get; set; }
        public bool IsAccepted { get; set; }
        public bool PayVisible { get; set; }
        public string PaidType { get; set; }
        public string DeliveryType { get; set; }
        public string Price { get; set; }
        public string Discount { get; set; }
        public string DeliveryCost { get; set; }
        public string ServiceCharge { get; set; }
        public string Points { get; set; }
        public string Tip { get; set; }
        public List<Order> ListOfDishes { get; set; }
    }
}
