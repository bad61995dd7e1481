/*
 * A restaurant entry ready for display: name and host, address parts, coordinates, image, open and
 * delivery flags, and price, distance and rating values, where the coordinates and the rating are
 * nullable numbers.
 */
namespace VirtualWaiter.Models
{
    /// <summary>
    /// A restaurant row of the list; prices and distance are already formatted for display.
    /// </summary>
    public class RestaurantModel
    {
        public string Name { get; set; }
        public string Hostname { get; set; }
        public string City { get; set; }
        public string Street { get; set; }
        public string PostCode { get; set; }
        public string BuildingNumber { get; set; }
        /// <summary>
        /// Null, together with Lng, when no position is known.
        /// </summary>
        public double? Lat { get; set; }
        public double? Lng { get; set; }
        public string ImageSource { get; set; }
        public string DistanceToRestaurant { get; set; }
        public bool IsOpen { get; set; }
        public bool IsDeliveryActive { get; set; }
        public string OrderLowestDeliveryPrice { get; set; }
        public string OrderMinimalPrice { get; set; }
        /// <summary>
        /// Null when no rating is present, which keeps it distinct from a rating of zero.
        /// </summary>
        public double? AverageRating { get; set; }
    }
}
