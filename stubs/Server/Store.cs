// Stands in for the app's REST server: its state in memory and the rules of the account jobs
// (sessions, registration, SMS codes, addresses, vouchers) and of the restaurant search.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace Server
{
    /// <summary>
    /// A failed request: Status is the HTTP status, Message the text the app shows.
    /// </summary>
    public class ApiError : Exception
    {
        public int Status { get; }

        public ApiError(int status, string message) : base(message)
        {
            Status = status;
        }
    }

    /// <summary>
    /// The server's data. Requests hold Gate while they run; a test that changes the store
    /// directly goes through the methods that take it (MarkPaid).
    /// </summary>
    public partial class Store
    {
        const string EmailPattern = @"^[^@\s]+@[^@\s]+\.\w{2,}$";
        const double MaxDistance = 20000;

        readonly Dictionary<string, long> sessions = new Dictionary<string, long>();
        // New ids follow the seeded ones, which stay below 1000.
        long lastId = 1000;

        public SemaphoreSlim Gate { get; } = new SemaphoreSlim(1, 1);
        public Seed Data { get; }
        // Every SMS and e-mail sent, as printed on the console.
        public List<string> Outbox { get; } = new List<string>();

        public Store(string seedFile)
        {
            Data = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile), new JsonSerializerOptions(JsonSerializerDefaults.Web));
            foreach (var group in Data.Restaurants.SelectMany(r => r.AdditionGroups))
                group.Additions.ForEach(a => a.Type = group.Type);
        }

        // The verification code last sent to a user, or null.
        public string LastSmsCode(long userId) => FindUser(userId)?.SmsCode;

        long NextId() => ++lastId;

        static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        static bool ValidPhone(string phone) => Regex.IsMatch(phone ?? "", @"^\+?[0-9 -]{9,15}$");

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        void Send(string to, string text)
        {
            Outbox.Add($"{to}: {text}");
            Console.WriteLine($"[message to {to}] {text}");
        }

        User FindUser(long id) => Data.Users.FirstOrDefault(u => u.Id == id);

        public User UserByToken(string token) => token != null && sessions.TryGetValue(token, out var id) ? FindUser(id) : null;

        string Session(User user)
        {
            var token = NewToken();
            sessions[token] = user.Id;
            return token;
        }

        /// <summary>
        /// A known guest's login gives that guest a new session; any other login a new guest.
        /// </summary>
        public (string Token, User User) Guest(string login)
        {
            var user = Data.Users.FirstOrDefault(u => u.IsGuest && u.Login == login);
            if (user == null)
            {
                var id = NextId();
                user = new User { Id = id, Login = "guest" + id, Email = $"guest{id}@guest.invalid", IsGuest = true };
                Data.Users.Add(user);
            }
            return (Session(user), user);
        }

        public (string Token, User User) Login(string login, string password)
        {
            var user = Data.Users.FirstOrDefault(u => !u.IsGuest && (Same(u.Login, login) || Same(u.Email, login)) && u.Password == password)
                ?? throw new ApiError(401, "Nieprawidłowy login lub hasło");
            return (Session(user), user);
        }

        public User Register(RegisterRequest request)
        {
            if (!Regex.IsMatch(request.Email ?? "", EmailPattern))
                throw new ApiError(400, "Nieprawidłowy adres e-mail");
            if (string.IsNullOrWhiteSpace(request.Login))
                throw new ApiError(400, "Podaj login");
            if ((request.Password ?? "").Length < 6)
                throw new ApiError(400, "Hasło musi mieć co najmniej 6 znaków");
            if (!ValidPhone(request.Phone))
                throw new ApiError(400, "Nieprawidłowy numer telefonu");
            if (Data.Users.Any(u => Same(u.Login, request.Login)))
                throw new ApiError(400, "Login jest zajęty");
            if (Data.Users.Any(u => Same(u.Email, request.Email)))
                throw new ApiError(400, "Adres e-mail jest zajęty");
            if (request.RefferedUserId != null && FindUser(request.RefferedUserId.Value)?.IsGuest != false)
                throw new ApiError(400, "Nie znamy osoby polecającej");

            var user = new User { Id = NextId(), Login = request.Login.Trim(), Email = request.Email.Trim(), Password = request.Password, Phone = request.Phone, RefferedUserId = request.RefferedUserId };
            Data.Users.Add(user);
            SendCode(user);
            return user;
        }

        void SendCode(User user)
        {
            user.SmsCode = RandomNumberGenerator.GetInt32(1000, 10000).ToString();
            Send(user.Phone, "Twój kod weryfikacyjny: " + user.SmsCode);
        }

        public string Verify(long id, string code)
        {
            var user = FindUser(id) ?? throw new ApiError(404, "Nie znaleziono konta");
            if (user.Activated == 1)
                return "Konto jest już zweryfikowane";
            if (code?.Trim() != user.SmsCode)
                throw new ApiError(400, "Nieprawidłowy kod");
            user.Activated = 1;
            return "Konto zostało zweryfikowane";
        }

        public string ResendCode(long id)
        {
            var user = FindUser(id) ?? throw new ApiError(404, "Nie znaleziono konta");
            if (user.Activated == 1)
                throw new ApiError(400, "Konto jest już zweryfikowane");
            SendCode(user);
            return "Wysłaliśmy nowy kod SMS";
        }

        /// <summary>
        /// Sets a new password and mails it to the user.
        /// </summary>
        public string Remind(string email)
        {
            var user = Data.Users.FirstOrDefault(u => !u.IsGuest && Same(u.Email, email)) ?? throw new ApiError(404, "Nie znamy tego adresu e-mail");
            user.Password = NewToken().Substring(0, 8);
            Send(user.Email, $"Nowe hasło do konta {user.Login}: {user.Password}");
            return "Wysłaliśmy nowe hasło na adres " + user.Email;
        }

        public User Account(User caller, long id) => caller.Id == id ? caller : throw new ApiError(403, "Brak dostępu");

        public void SetPhone(User user, string phone)
        {
            if (!ValidPhone(phone))
                throw new ApiError(400, "Nieprawidłowy numer telefonu");
            user.Phone = phone;
        }

        /// <summary>
        /// Adds the address (id null) or replaces the user's address with that id.
        /// </summary>
        public Address SaveAddress(User user, long? id, Address address)
        {
            if (new[] { address.Name, address.City, address.Postcode, address.Street, address.BuildingNumber }.Any(string.IsNullOrWhiteSpace))
                throw new ApiError(400, "Uzupełnij imię i adres");
            var index = id == null ? user.Addresses.Count : user.Addresses.FindIndex(a => a.Id == id);
            if (index < 0)
                throw new ApiError(404, "Nie znaleziono adresu");
            address.Id = id ?? NextId();
            if (id == null)
                user.Addresses.Add(address);
            else
                user.Addresses[index] = address;
            return address;
        }

        public Address DeleteAddress(User user, long id)
        {
            var address = user.Addresses.FirstOrDefault(a => a.Id == id) ?? throw new ApiError(404, "Nie znaleziono adresu");
            user.Addresses.Remove(address);
            return address;
        }

        /// <summary>
        /// Each voucher adds its points once, to the first user who redeems it.
        /// </summary>
        public string Redeem(User user, string code)
        {
            var voucher = Data.Vouchers.FirstOrDefault(v => Same(v.Code, code)) ?? throw new ApiError(400, "Nieprawidłowy kod vouchera");
            if (voucher.RedeemedBy != null)
                throw new ApiError(400, "Ten voucher został już wykorzystany");
            voucher.RedeemedBy = user.Id;
            user.Points += voucher.Points;
            return $"Dodano {voucher.Points} pkt.";
        }

        /// <summary>
        /// Restaurants in the given city within MaxDistance of the position, nearest first (on the
        /// searched street first when there is no position); with onlyDelivery, only those that
        /// deliver.
        /// </summary>
        public IEnumerable<(Restaurant Restaurant, double? Distance)> Near(double? lat, double? lng, string city, string street, bool onlyDelivery)
        {
            return Data.Restaurants
                .Select(r => (Restaurant: r, Distance: lat == null || lng == null ? (double?)null : Metres(lat.Value, lng.Value, r.Address.Lat, r.Address.Lng)))
                .Where(x => (string.IsNullOrWhiteSpace(city) || Same(x.Restaurant.Address.City, city)) && (x.Distance ?? 0) <= MaxDistance && (!onlyDelivery || x.Restaurant.DeliveryActive))
                .OrderBy(x => x.Distance)
                .ThenBy(x => !Same(x.Restaurant.Address.Street, street));
        }

        static double Metres(double lat1, double lng1, double lat2, double lng2)
        {
            double Rad(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lng2 - lng1) / 2), 2);
            return 6371000 * 2 * Math.Asin(Math.Sqrt(a));
        }
    }
}
