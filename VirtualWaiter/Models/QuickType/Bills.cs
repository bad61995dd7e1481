using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VirtualWaiter.Models.QuickType
{
    public partial class GetBillCollectionResponse
    {
        [JsonProperty("data")]
        public List<Bill> Data { get; set; }

        public static GetBillCollectionResponse FromJson(string json) => JsonConvert.DeserializeObject<GetBillCollectionResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// A bill of the order history; Status is an OrderStatus value and the amounts are decimal
    /// text such as "12.50".
    /// </summary>
    public partial class Bill
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("status")]
        public long Status { get; set; }

        [JsonProperty("createdAt")]
        public DateTimeOffset? CreatedAt { get; set; }

        [JsonProperty("timeWait")]
        public DateTimeOffset? TimeWait { get; set; }

        [JsonProperty("paid")]
        public bool? Paid { get; set; }

        [JsonProperty("paidType")]
        public string PaidType { get; set; }

        [JsonProperty("deliveryType")]
        public string DeliveryType { get; set; }

        [JsonProperty("price")]
        public string Price { get; set; }

        [JsonProperty("discount")]
        public string Discount { get; set; }

        [JsonProperty("deliveryCost")]
        public string DeliveryCost { get; set; }

        [JsonProperty("tip")]
        public string Tip { get; set; }

        [JsonProperty("points")]
        public string Points { get; set; }

        [JsonProperty("orders")]
        public List<Order> Orders { get; set; }
    }

    /// <summary>
    /// One ordered dish. In a bill request only Dish (with its Id), Quantity and Additions are
    /// filled; the server's reply adds the prices as decimal text.
    /// </summary>
    public partial class Order
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("dish")]
        public Dish Dish { get; set; }

        [JsonProperty("quantity")]
        public int Quantity { get; set; }

        [JsonProperty("additions")]
        public List<Addition> Additions { get; set; }

        [JsonProperty("price")]
        public string Price { get; set; }

        [JsonProperty("discount")]
        public string Discount { get; set; }

        [JsonProperty("packagePrice")]
        public string PackagePrice { get; set; }
    }

    /// <summary>
    /// A new bill. PaidType and the delivery choice come from the "sposoby_platnosci" and
    /// "rodzaje_dostawy" settings; Address is sent only for delivery to an address.
    /// </summary>
    public partial class PostBillRequest
    {
        [JsonProperty("orders")]
        public List<Order> Orders { get; set; }

        [JsonProperty("paidType")]
        public string PaidType { get; set; }

        [JsonProperty("personalPickup")]
        public bool PersonalPickup { get; set; }

        [JsonProperty("address")]
        public DeliveryAddress Address { get; set; }

        [JsonProperty("tableNumber")]
        public string TableNumber { get; set; }

        [JsonProperty("roomDelivery")]
        public string RoomDelivery { get; set; }

        [JsonProperty("deliveryTime")]
        public TimeSpan? DeliveryTime { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("tip")]
        public int Tip { get; set; }

        [JsonProperty("gamesPayment")]
        public int GamesPayment { get; set; }
    }

    public partial class DeliveryAddress
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("surname")]
        public string Surname { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("postCode")]
        public string PostCode { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("buildingNumber")]
        public string BuildingNumber { get; set; }

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }
    }

    /// <summary>
    /// Reply to creating or confirming a bill: Data on success, Error with the server's message
    /// otherwise.
    /// </summary>
    public partial class BillResponse
    {
        [JsonProperty("data")]
        public BillData Data { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        public static BillResponse FromJson(string json) => JsonConvert.DeserializeObject<BillResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// A bill priced by the server. PaidTypeName, DeliveryTypeName and Email are filled in by the
    /// app before the summary page is shown.
    /// </summary>
    public partial class BillData
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("paidType")]
        public string PaidType { get; set; }

        [JsonProperty("paidTypeName")]
        public string PaidTypeName { get; set; }

        [JsonProperty("deliveryTypeName")]
        public string DeliveryTypeName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("price")]
        public string Price { get; set; }

        [JsonProperty("discount")]
        public string Discount { get; set; }

        [JsonProperty("deliveryCost")]
        public string DeliveryCost { get; set; }

        [JsonProperty("serviceCharge")]
        public string ServiceCharge { get; set; }

        [JsonProperty("availablePoints")]
        public int? AvailablePoints { get; set; }

        [JsonProperty("availablePointsValue")]
        public string AvailablePointsValue { get; set; }

        [JsonProperty("orders")]
        public List<Order> Orders { get; set; }
    }

    public partial class BillId
    {
        [JsonProperty("id")]
        public long Id { get; set; }
    }

    /// <summary>
    /// Starts an online payment of a bill; Typ names the provider, "p24" or "tpay".
    /// </summary>
    public partial class PostPaymentRequest
    {
        [JsonProperty("bill")]
        public BillId Bill { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("typ")]
        public string Typ { get; set; }
    }

    public partial class PostPaymentResponse
    {
        [JsonProperty("data")]
        public Payment Data { get; set; }

        public static PostPaymentResponse FromJson(string json) => JsonConvert.DeserializeObject<PostPaymentResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// P24Token is the provider's transaction token, put into the payment page address.
    /// </summary>
    public partial class Payment
    {
        [JsonProperty("p24Token")]
        public string P24Token { get; set; }
    }
}
