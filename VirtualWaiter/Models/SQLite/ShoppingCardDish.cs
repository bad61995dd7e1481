using System;
using SQLite;

namespace VirtualWaiter.Models.SQLite
{
    /// <summary>
    /// One cart row: a dish with its chosen options for one user and restaurant; the id lists are
    /// ";"-joined, e.g. "2;9;".
    /// </summary>
    public class ShoppingCardDish
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public long DishId { get; set; }
        public long UserId { get; set; }
        public string RestaurantHostname { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public string Currency { get; set; }
        public string ImageSource { get; set; }
        public string WaitTime { get; set; }
        public string AdditionsLabel { get; set; }
        public string BundleLabel { get; set; }
        public int Count { get; set; }
        public DateTime AddDate { get; set; }
        public string AdditionsIds { get; set; }
        public string ConfigurationIds { get; set; }
        public string BundleIds { get; set; }
        public bool IsDeliveryAddressActive { get; set; }
    }
}
