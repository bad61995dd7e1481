// Stands in for the app's REST server: the data it keeps (seeded from seed.json), how each item
// looks in the app's JSON, and the request bodies the app sends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Server
{
    public class Seed
    {
        public Dictionary<string, Dictionary<string, string>> Translations { get; set; }
        public List<Setting> MainSettings { get; set; }
        public List<User> Users { get; set; }
        public List<Voucher> Vouchers { get; set; }
        public List<Restaurant> Restaurants { get; set; }
    }

    public class Setting
    {
        public string Key { get; set; }
        public Dictionary<string, string> Dictionary { get; set; }
        public Dictionary<string, long> Dictionary_IsActive { get; set; }

        // As the app reads it: a key missing from Dictionary_IsActive counts as active.
        public bool IsActive(string key) => key != null && Dictionary.ContainsKey(key) && Dictionary_IsActive != null && Dictionary_IsActive.GetValueOrDefault(key, 1) == 1;
    }

    public class User
    {
        public long Id { get; set; }
        public string Login { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
        public long Activated { get; set; }
        public int Points { get; set; }
        public bool IsGuest { get; set; }
        public long? RefferedUserId { get; set; }
        public string SmsCode { get; set; }
        public List<Address> Addresses { get; set; } = new List<Address>();

        public object AuthJson => new { Id, Login, Email };
        public object DataJson => new { Id, Login, Email, Phone, Activated, walletBalance = Points.ToString(), Addresses };
    }

    public class Address
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string City { get; set; }
        public string Postcode { get; set; }
        public string Street { get; set; }
        public string BuildingNumber { get; set; }
        public string Floor { get; set; }
        public string Phone { get; set; }
    }

    public class Voucher
    {
        public string Code { get; set; }
        public int Points { get; set; }
        public long? RedeemedBy { get; set; }
    }

    public class Restaurant
    {
        public string Hostname { get; set; }
        public string Name { get; set; }
        public RestaurantAddress Address { get; set; }
        public Ratings Ratings { get; set; }
        public decimal DeliveryCost { get; set; }
        public decimal MinimalPrice { get; set; }
        public string DeliveryTimeMargin { get; set; }
        public List<WorkTime> WorkTimes { get; set; }
        public List<Setting> Settings { get; set; }
        public List<Category> Categories { get; set; }
        public List<AdditionGroup> AdditionGroups { get; set; }
        public List<Dish> Dishes { get; set; }
        public List<Promotion> Promotions { get; set; }
        public List<Table> Tables { get; set; }

        public Setting Setting(string key) => Settings.FirstOrDefault(s => s.Key == key);
        public bool DeliveryActive => Setting("rodzaje_dostawy")?.IsActive("delivery_address") == true;
        public Dish Dish(long? id) => Dishes.FirstOrDefault(d => d.Id == id);
        public AdditionGroup Group(long id) => AdditionGroups.First(g => g.Id == id);

        // The opening periods of a date, from those given for its weekday.
        public List<(DateTimeOffset Start, DateTimeOffset End)> Periods(DateTime date) => WorkTimes
            .Where(w => w.Days.Contains((int)date.DayOfWeek))
            .Select(w => (new DateTimeOffset(date.Date + TimeSpan.Parse(w.Start)), new DateTimeOffset(date.Date + TimeSpan.Parse(w.End))))
            .OrderBy(p => p.Item1).ToList();

        // The ids of all subcategories of a category, at any depth.
        public List<long> Descendants(long id) => Categories.Where(c => c.ParentId == id).SelectMany(c => Descendants(c.Id).Prepend(c.Id)).ToList();
        public bool InCategory(Dish d, long id) => d.CategoryId == id || Descendants(id).Contains(d.CategoryId);

        public object Json(double? distance, bool withAddress, bool withRatings) => new
        {
            Name,
            Hostname,
            address = withAddress ? Address : null,
            photo = (object)null,
            ratings = withRatings ? Ratings : null,
            distance = distance == null ? null : Math.Round(distance.Value).ToString(CultureInfo.InvariantCulture),
            isOpen = Periods(DateTime.Today).Count > 0,
            isDeliveryActive = DeliveryActive,
            orderLowestDeliveryPrice = DeliveryCost.Money(),
            orderMinimalPrice = MinimalPrice.Money()
        };

        public object CategoryJson(Category c) => new { c.Id, c.Name, descendantsNode = Descendants(c.Id), isSelected = false };

        public object DishJson(Dish d, bool additions, bool promotions) => new
        {
            d.Id,
            d.Name,
            d.Description,
            d.Price,
            promotionPrice = promotions ? d.Promo : d.Price,
            d.TimeWait,
            d.Delivery,
            photos = new object[0],
            tags = new { dictionary = d.Tags },
            category = new { id = d.CategoryId, Categories.First(c => c.Id == d.CategoryId).Name },
            additionsGroupsList = (additions ? d.AdditionGroupIds : new List<long>()).Select(Group)
                .Select(g => new { additionGroupId = g.Id, additionGroup = new { g.Name, g.Type, g.Additions } })
        };

        public object PromotionJson(Promotion p) => new
        {
            type = 3,
            p.TypeValue,
            p.Value,
            bundlePrice = p.BundlePrice(this),
            photo = (object)null,
            bundle = p.DishIds.Select(id => new { dish = DishJson(Dish(id), true, true) })
        };
    }

    public class RestaurantAddress
    {
        public string City { get; set; }
        public string Street { get; set; }
        public string Postcode { get; set; }
        public string BuildingNumber { get; set; }
        public double Lat { get; set; }
        public double Lng { get; set; }
    }

    public class Ratings
    {
        public double RFood { get; set; }
        public double? RDelivery { get; set; }
    }

    /// <summary>
    /// Opening hours "HH:mm" on the given weekdays (0 = Sunday).
    /// </summary>
    public class WorkTime
    {
        public List<int> Days { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
    }

    public class Category
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long? ParentId { get; set; }
    }

    /// <summary>
    /// Type 0 is a configuration (one position to choose), type 1 a selection of additions.
    /// </summary>
    public class AdditionGroup
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long Type { get; set; }
        public List<Addition> Additions { get; set; }
    }

    /// <summary>
    /// Type is its group's type, set when the seed is read.
    /// </summary>
    public class Addition
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public long Type { get; set; }
    }

    public class Dish
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public decimal? PromotionPrice { get; set; }
        public decimal PackagePrice { get; set; }
        public long? TimeWait { get; set; }
        public bool Delivery { get; set; }
        public long CategoryId { get; set; }
        public Dictionary<string, string> Tags { get; set; }
        public List<long> AdditionGroupIds { get; set; } = new List<long>();

        public decimal Promo => PromotionPrice ?? Price;
    }

    /// <summary>
    /// A bundle: its dishes together, Value percent (TypeValue 1) or Value PLN (TypeValue 2) off
    /// their prices.
    /// </summary>
    public class Promotion
    {
        public long TypeValue { get; set; }
        public decimal Value { get; set; }
        public List<long> DishIds { get; set; }

        public decimal BundlePrice(Restaurant r)
        {
            var sum = DishIds.Sum(id => r.Dish(id).Price);
            return TypeValue == 1 ? Math.Round(sum * (100 - Value) / 100, 2) : sum - Value;
        }

        // The bundle's discount shared among its dishes by price; the last one takes the rounding.
        public decimal[] Shares(Restaurant r)
        {
            var prices = DishIds.Select(id => r.Dish(id).Price).ToArray();
            decimal sum = prices.Sum(), off = sum - BundlePrice(r);
            var shares = prices.Select(p => Math.Round(off * p / sum, 2)).ToArray();
            shares[^1] = off - shares[..^1].Sum();
            return shares;
        }
    }

    public class Table
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public long PeopleNumber { get; set; }
    }

    public class Bill
    {
        public long Id { get; set; }
        public string Hostname { get; set; }
        public long UserId { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public long Status { get; set; }
        public DateTimeOffset? TimeWait { get; set; }
        public string PaidType { get; set; }
        public string PaidTypeName { get; set; }
        public string DeliveryName { get; set; }
        public BillRequest Request { get; set; }
        public List<Line> Lines { get; set; }
        public decimal DeliveryCost { get; set; }
        public int Points { get; set; }
        public bool Confirmed { get; set; }
        public bool Paid { get; set; }

        public decimal Price => Lines.Sum(l => (l.Price + l.Additions.Sum(a => a.Price) + l.PackagePrice) * l.Quantity) + DeliveryCost;
        public decimal Discount => Lines.Sum(l => l.Discount);
        public decimal Due => Price - Discount - Points / 100m;

        // An order of the user's history; the points used are listed apart from the discount.
        public object Json(bool withOrders) => new
        {
            Id,
            Status,
            CreatedAt,
            TimeWait,
            Paid,
            PaidType,
            deliveryType = DeliveryName,
            price = Price.Money(),
            discount = Discount.Money(),
            deliveryCost = DeliveryCost.Money(),
            tip = 0m.Money(),
            points = Points > 0 ? Points.ToString() : null,
            orders = withOrders ? Lines.Select(l => l.Json) : null
        };

        // The priced bill as created or confirmed; the points used count in its discount.
        public object DataJson(int availablePoints) => new
        {
            Id,
            PaidType,
            PaidTypeName,
            deliveryTypeName = DeliveryName,
            price = Price.Money(),
            discount = (Discount + Points / 100m).Money(),
            deliveryCost = DeliveryCost.Money(),
            serviceCharge = 0m.Money(),
            availablePoints,
            availablePointsValue = (availablePoints / 100m).Money(),
            orders = Lines.Select(l => l.Json)
        };
    }

    /// <summary>
    /// One ordered dish: Price per unit, Discount for all units together.
    /// </summary>
    public class Line
    {
        public long Id { get; set; }
        public Dish Dish { get; set; }
        public int Quantity { get; set; }
        public List<Addition> Additions { get; set; }
        public decimal Price { get; set; }
        public decimal Discount { get; set; }
        public decimal PackagePrice { get; set; }

        public object Json => new
        {
            Id,
            dish = new { Dish.Id, Dish.Name },
            Quantity,
            Additions,
            price = Price.Money(),
            discount = Discount.Money(),
            packagePrice = PackagePrice.Money()
        };
    }

    public class Payment
    {
        public string Token { get; set; }
        public long BillId { get; set; }
        public string Provider { get; set; }
        public string Callback { get; set; }
        public string Email { get; set; }
        public decimal Amount { get; set; }
        public bool Paid { get; set; }
    }

    public class Reservation
    {
        public long Id { get; set; }
        public string Hostname { get; set; }
        public long UserId { get; set; }
        public long TableId { get; set; }
        public DateTime Start { get; set; }
        public int PeopleNumber { get; set; }
        public string FirstName { get; set; }
        public string PhoneNumber { get; set; }
        public string Description { get; set; }
    }

    public class Notification
    {
        public long Id { get; set; }
        public string Hostname { get; set; }
        public string Target { get; set; }
        public string Number { get; set; }
        public string Type { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
    }

    public record LoginRequest(string Login, string Password);
    public record RegisterRequest(string Email, string Login, string Password, string Phone, long? RefferedUserId);
    public record PhoneRequest(string Phone);
    public record CodeRequest(string AuthCode);
    public record EmailRequest(string Email);
    public record VoucherRequest(string Voucher);
    public record IdRef(long? Id);
    public record OrderRequest(IdRef Dish, int Quantity, List<IdRef> Additions);
    public record DeliveryAddress(string Name, string Surname, string City, string PostCode, string Street, string BuildingNumber, string PhoneNumber);
    public record BillRequest(List<OrderRequest> Orders, string PaidType, bool PersonalPickup, DeliveryAddress Address, string TableNumber, string RoomDelivery, TimeSpan? DeliveryTime, string Phone, string Comment);
    public record PaymentRequest(IdRef Bill, string Email, string Typ);
    public record ReservationRequest(long TableId, string Start, int PeopleNumber, string FirstName, string PhoneNumber, string Description);
    public record NotificationRequest(string Target, string Number, string Type);

    public static class Amounts
    {
        // Amounts travel as text with two decimals, such as "12.50".
        public static string Money(this decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
