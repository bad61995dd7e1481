using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VirtualWaiter.Models.QuickType
{
    /// <summary>
    /// Search filter for the restaurant list; it travels in the query string, not as a body.
    /// </summary>
    public partial class GetRestaurantsRequest
    {
        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        [JsonProperty("longitude")]
        public string Longitude { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("postCode")]
        public string PostCode { get; set; }

        [JsonProperty("onlyWithDelivery")]
        public int OnlyWithDelivery { get; set; }
    }

    public partial class GetRestaurantsResponse
    {
        [JsonProperty("data")]
        public List<Restaurant> Data { get; set; }

        public static GetRestaurantsResponse FromJson(string json) => JsonConvert.DeserializeObject<GetRestaurantsResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// A restaurant near the searched place; Distance is in metres and the prices are decimal text
    /// such as "0.00".
    /// </summary>
    public partial class Restaurant
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("hostname")]
        public string Hostname { get; set; }

        [JsonProperty("address")]
        public RestaurantAddress Address { get; set; }

        [JsonProperty("photo")]
        public Photo Photo { get; set; }

        [JsonProperty("ratings")]
        public Ratings Ratings { get; set; }

        [JsonProperty("distance")]
        public string Distance { get; set; }

        [JsonProperty("isOpen")]
        public bool? IsOpen { get; set; }

        [JsonProperty("isDeliveryActive")]
        public bool? IsDeliveryActive { get; set; }

        [JsonProperty("orderLowestDeliveryPrice")]
        public string OrderLowestDeliveryPrice { get; set; }

        [JsonProperty("orderMinimalPrice")]
        public string OrderMinimalPrice { get; set; }
    }

    public partial class RestaurantAddress
    {
        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("postcode")]
        public string Postcode { get; set; }

        [JsonProperty("buildingNumber")]
        public string BuildingNumber { get; set; }

        [JsonProperty("lat")]
        public double? Lat { get; set; }

        [JsonProperty("lng")]
        public double? Lng { get; set; }
    }

    /// <summary>
    /// Average food and delivery ratings.
    /// </summary>
    public partial class Ratings
    {
        [JsonProperty("rFood")]
        public double? RFood { get; set; }

        [JsonProperty("rDelivery")]
        public double? RDelivery { get; set; }
    }

    public partial class GetWorkTimesResponse
    {
        [JsonProperty("data")]
        public WorkTimes Data { get; set; }

        public static GetWorkTimesResponse FromJson(string json) => JsonConvert.DeserializeObject<GetWorkTimesResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// Opening periods of one date; DeliveryTimeMargin is the preparation time as "hh:mm:ss".
    /// </summary>
    public partial class WorkTimes
    {
        [JsonProperty("days")]
        public List<WorkDay> Days { get; set; }

        [JsonProperty("deliveryTimeMargin")]
        public string DeliveryTimeMargin { get; set; }
    }

    public partial class WorkDay
    {
        [JsonProperty("start")]
        public DateTimeOffset? Start { get; set; }

        [JsonProperty("end")]
        public DateTimeOffset? End { get; set; }
    }

    public partial class GetReservationFreeResponse
    {
        [JsonProperty("data")]
        public List<Table> Data { get; set; }

        public static GetReservationFreeResponse FromJson(string json) => JsonConvert.DeserializeObject<GetReservationFreeResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// A free table with the number of people it seats.
    /// </summary>
    public partial class Table
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("peopleNumber")]
        public long PeopleNumber { get; set; }
    }

    /// <summary>
    /// Start is the local date and time as "yyyy-MM-dd HH:mm:ss".
    /// </summary>
    public partial class PostCreateReservationRequest
    {
        [JsonProperty("userId")]
        public long UserId { get; set; }

        [JsonProperty("tableId")]
        public long TableId { get; set; }

        [JsonProperty("start")]
        public string Start { get; set; }

        [JsonProperty("peopleNumber")]
        public int PeopleNumber { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }

    /// <summary>
    /// Data is the created reservation; callers only check that it is there.
    /// </summary>
    public partial class PostCreateReservationResponse
    {
        [JsonProperty("data")]
        public object Data { get; set; }

        public static PostCreateReservationResponse FromJson(string json) => JsonConvert.DeserializeObject<PostCreateReservationResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// A call to the staff: Target "table" or "room", Number from the scanned code, Type "waiter".
    /// </summary>
    public partial class PostNotificationRequest
    {
        [JsonProperty("target")]
        public string Target { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Data is the created notification; callers only check that it is there.
    /// </summary>
    public partial class PostNotificationResponse
    {
        [JsonProperty("data")]
        public object Data { get; set; }

        public static PostNotificationResponse FromJson(string json) => JsonConvert.DeserializeObject<PostNotificationResponse>(json, Converter.Settings);
    }
}
