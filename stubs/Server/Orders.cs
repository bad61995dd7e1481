// Stands in for the app's REST server: the rules of the restaurant jobs (bills priced on the
// server, points, payments, reservations and waiter calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Server
{
    public partial class Store
    {
        public List<Bill> Bills { get; } = new List<Bill>();
        public List<Payment> Payments { get; } = new List<Payment>();
        public List<Reservation> Reservations { get; } = new List<Reservation>();
        public List<Notification> Notifications { get; } = new List<Notification>();

        public Bill CreateBill(Restaurant restaurant, User user, BillRequest request)
        {
            if (restaurant.Periods(DateTime.Today).Count == 0)
                throw new ApiError(400, "Restauracja jest dziś nieczynna");
            if (request.Orders == null || request.Orders.Count == 0)
                throw new ApiError(400, "Zamówienie jest puste");
            // The app tells the delivery by the fields it fills; a room delivery fills none of
            // these.
            var delivery = request.Address != null ? "delivery_address" : request.PersonalPickup ? "delivery_personal_pickup"
                : !string.IsNullOrEmpty(request.TableNumber) ? "delivery_table" : "delivery_room";
            var deliveries = restaurant.Setting("rodzaje_dostawy");
            var payments = restaurant.Setting("sposoby_platnosci");
            if (deliveries?.IsActive(delivery) != true)
                throw new ApiError(400, "Ten sposób dostawy jest niedostępny");
            if (payments?.IsActive(request.PaidType) != true)
                throw new ApiError(400, "Ten sposób płatności jest niedostępny");
            var address = request.Address;
            if (address != null && new[] { address.Name, address.City, address.PostCode, address.Street, address.BuildingNumber }.Any(string.IsNullOrWhiteSpace))
                throw new ApiError(400, "Uzupełnij adres dostawy");
            if (delivery == "delivery_table" && !restaurant.Tables.Any(t => t.Number == request.TableNumber))
                throw new ApiError(400, "Nie znamy tego stolika");

            // Packaging is paid for food taken away.
            var takeAway = address != null || request.PersonalPickup;
            var lines = request.Orders.Select(o => NewLine(restaurant, o, address != null, takeAway)).ToList();
            ApplyBundles(restaurant, lines);
            var bill = new Bill
            {
                Id = NextId(),
                Hostname = restaurant.Hostname,
                UserId = user.Id,
                CreatedAt = DateTimeOffset.Now,
                PaidType = request.PaidType,
                PaidTypeName = payments.Dictionary[request.PaidType],
                DeliveryName = deliveries.Dictionary[delivery],
                Request = request,
                Lines = lines,
                DeliveryCost = address != null ? restaurant.DeliveryCost : 0
            };
            if (address != null && bill.Price - bill.DeliveryCost < restaurant.MinimalPrice)
                throw new ApiError(400, $"Minimalna wartość zamówienia z dostawą to {restaurant.MinimalPrice.Money()} PLN");
            Bills.Add(bill);
            return bill;
        }

        // A dish at its own price; the discount brings it to its promotion price.
        Line NewLine(Restaurant restaurant, OrderRequest order, bool delivered, bool takeAway)
        {
            var dish = restaurant.Dish(order.Dish?.Id) ?? throw new ApiError(400, "Nie znamy tego dania");
            if (order.Quantity < 1)
                throw new ApiError(400, "Nieprawidłowa ilość");
            if (delivered && !dish.Delivery)
                throw new ApiError(400, $"Danie {dish.Name} nie jest dostępne w dostawie");
            var allowed = dish.AdditionGroupIds.SelectMany(id => restaurant.Group(id).Additions).ToList();
            var additions = (order.Additions ?? new List<IdRef>())
                .Select(a => allowed.FirstOrDefault(x => x.Id == a.Id) ?? throw new ApiError(400, $"Nieprawidłowy dodatek do dania {dish.Name}"))
                .ToList();
            return new Line
            {
                Id = NextId(),
                Dish = dish,
                Quantity = order.Quantity,
                Additions = additions,
                Price = dish.Price,
                Discount = (dish.Price - dish.Promo) * order.Quantity,
                PackagePrice = takeAway ? dish.PackagePrice : 0
            };
        }

        // The dishes of a bundle arrive as separate orders without additions: each whole set of
        // them is priced at the bundle price instead of the dishes' own promotions.
        static void ApplyBundles(Restaurant restaurant, List<Line> lines)
        {
            var free = lines.Select(l => l.Additions.Count == 0 ? l.Quantity : 0).ToArray();
            int Next(long dishId) => Enumerable.Range(0, lines.Count).FirstOrDefault(i => free[i] > 0 && lines[i].Dish.Id == dishId, -1);
            foreach (var promotion in restaurant.Promotions)
            {
                var shares = promotion.Shares(restaurant);
                while (promotion.DishIds.All(id => Next(id) >= 0))
                {
                    for (int k = 0; k < shares.Length; k++)
                    {
                        var i = Next(promotion.DishIds[k]);
                        free[i]--;
                        lines[i].Discount += shares[k] - (lines[i].Price - lines[i].Dish.Promo);
                    }
                }
            }
        }

        // The points a user may still put towards a bill: no more than it costs.
        public int UsablePoints(Bill bill, User user) => bill.Confirmed ? 0 : (int)Math.Min(user.Points, Math.Floor(bill.Due * 100));

        Bill OwnBill(Restaurant restaurant, User user, long id)
        {
            var bill = Bills.FirstOrDefault(b => b.Id == id && b.Hostname == restaurant.Hostname) ?? throw new ApiError(404, "Nie znaleziono zamówienia");
            return bill.UserId == user.Id ? bill : throw new ApiError(403, "Brak dostępu");
        }

        /// <summary>
        /// Confirms the bill, taking the given points from the user's wallet (100 points = 1 PLN).
        /// </summary>
        public Bill ConfirmBill(Restaurant restaurant, User user, long id, int points)
        {
            var bill = OwnBill(restaurant, user, id);
            if (bill.Confirmed)
                throw new ApiError(400, "Zamówienie zostało już potwierdzone");
            if (points < 0 || points > UsablePoints(bill, user))
                throw new ApiError(400, "Nie możesz wykorzystać tylu punktów");
            user.Points -= points;
            bill.Points = points;
            bill.Confirmed = true;
            Console.WriteLine($"[order] {restaurant.Name}: bill {bill.Id}, {bill.Due.Money()} PLN, {bill.PaidType}, {bill.DeliveryName}");
            return bill;
        }

        public IEnumerable<Bill> BillsOf(User user, Restaurant restaurant) => Bills.Where(b => b.Confirmed && b.UserId == user.Id && (restaurant == null || b.Hostname == restaurant.Hostname));

        /// <summary>
        /// Starts an online payment; the provider's page sends the browser back to callback.
        /// </summary>
        public Payment Pay(Restaurant restaurant, User user, PaymentRequest request, string callback)
        {
            var bill = OwnBill(restaurant, user, request.Bill?.Id ?? 0);
            if (!bill.Confirmed || bill.PaidType is not ("card" or "card_p24" or "card_tpay"))
                throw new ApiError(400, "Tego zamówienia nie płaci się online");
            if (bill.Paid)
                throw new ApiError(400, "Zamówienie jest już opłacone");
            if (!Regex.IsMatch(request.Email ?? "", EmailPattern))
                throw new ApiError(400, "Nieprawidłowy adres e-mail");
            var payment = new Payment
            {
                Token = NewToken(),
                BillId = bill.Id,
                Provider = request.Typ ?? (bill.PaidType == "card_tpay" ? "tpay" : "p24"),
                Callback = callback,
                Email = request.Email,
                Amount = bill.Due
            };
            Payments.Add(payment);
            Console.WriteLine($"[payment] {payment.Provider} {payment.Token}: {payment.Amount.Money()} PLN for bill {bill.Id}");
            return payment;
        }

        public Payment FindPayment(string token) => Payments.FirstOrDefault(p => p.Token == token);

        /// <summary>
        /// For tests only: the provider reports the payment as made. No request can do this.
        /// </summary>
        public void MarkPaid(string token)
        {
            Gate.Wait();
            try
            {
                var payment = FindPayment(token) ?? throw new ArgumentException("No payment " + token);
                payment.Paid = true;
                Bills.First(b => b.Id == payment.BillId).Paid = true;
            }
            finally
            {
                Gate.Release();
            }
        }

        // A table is free on a date when it has no reservation that day.
        public IEnumerable<Table> FreeTables(Restaurant restaurant, DateTime date) => restaurant.Tables.Where(t => !Reservations.Any(r => r.TableId == t.Id && r.Start.Date == date.Date));

        public Reservation Reserve(Restaurant restaurant, User user, ReservationRequest request)
        {
            if (!DateTime.TryParseExact(request.Start, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var start))
                throw new ApiError(400, "Nieprawidłowy termin");
            var table = restaurant.Tables.FirstOrDefault(t => t.Id == request.TableId) ?? throw new ApiError(404, "Nie znamy tego stolika");
            if (request.PeopleNumber > table.PeopleNumber)
                throw new ApiError(400, $"Liczba miejsc przy tym stoliku: {table.PeopleNumber}");
            if (!FreeTables(restaurant, start).Contains(table))
                throw new ApiError(400, "Ten stolik jest już zarezerwowany tego dnia");
            var reservation = new Reservation
            {
                Id = NextId(),
                Hostname = restaurant.Hostname,
                UserId = user.Id,
                TableId = table.Id,
                Start = start,
                PeopleNumber = request.PeopleNumber,
                FirstName = request.FirstName,
                PhoneNumber = request.PhoneNumber,
                Description = request.Description
            };
            Reservations.Add(reservation);
            Console.WriteLine($"[reservation] {restaurant.Name}: {table.Name}, {start:yyyy-MM-dd HH:mm}, {request.PeopleNumber} people, {request.FirstName} {request.PhoneNumber}");
            return reservation;
        }

        /// <summary>
        /// Calls the staff to a table of the restaurant or to a room.
        /// </summary>
        public Notification Call(Restaurant restaurant, NotificationRequest request)
        {
            var known = request.Target == "table" ? restaurant.Tables.Any(t => t.Number == request.Number) : request.Target == "room" && !string.IsNullOrWhiteSpace(request.Number);
            if (!known || string.IsNullOrWhiteSpace(request.Type))
                throw new ApiError(400, "Nieprawidłowy kod stolika lub pokoju");
            var notification = new Notification { Id = NextId(), Hostname = restaurant.Hostname, Target = request.Target, Number = request.Number, Type = request.Type, CreatedAt = DateTimeOffset.Now };
            Notifications.Add(notification);
            Console.WriteLine($"[{request.Type}] {restaurant.Name}: {request.Target} {request.Number}");
            return notification;
        }
    }
}
