// Stands in for the app's REST server: one process answers for the panel (panel.<domain>), each
// restaurant (<hostname>.<domain>) and the payment providers, told apart by the request's Host.
// The app reaches it through an HTTP proxy, so requests arrive in absolute form.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        /// <summary>
        /// Builds the server with a new store seeded from seed.json (get it with
        /// app.Services.GetRequiredService&lt;Store&gt;()). It listens on http://127.0.0.1:5080
        /// unless --urls says otherwise.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            // In an absolute-form request the address in the request line gives the Host.
            builder.WebHost.ConfigureKestrel(k => k.AllowHostHeaderOverride = true);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping);
            builder.Services.AddSingleton(new Store(Path.Combine(AppContext.BaseDirectory, "seed.json")));

            var app = builder.Build();
            var store = app.Services.GetRequiredService<Store>();
            // One request at a time; a refused one answers in the shape the app reads.
            app.Use(async (c, next) =>
            {
                await store.Gate.WaitAsync();
                try
                {
                    await next();
                }
                catch (ApiError e)
                {
                    await Results.Json(new { error = e.Message, details = e.Message, status = e.Status }, statusCode: e.Status).ExecuteAsync(c);
                }
                finally
                {
                    store.Gate.Release();
                }
            });
            MapPanel(app, store);
            MapRestaurants(app, store);
            MapProviders(app, store);
            return app;
        }

        static string Query(HttpContext c, string key) => c.Request.Query[key].FirstOrDefault();

        static bool Flag(HttpContext c, string key) => Query(c, key) is "1" or "true";

        // The first label of the host names the site: "panel" or a restaurant's hostname.
        static string Site(HttpContext c) => c.Request.Host.Host.Split('.')[0].ToLowerInvariant();

        static void Panel(HttpContext c)
        {
            if (Site(c) != "panel")
                throw new ApiError(404, "Nie znaleziono");
        }

        static Restaurant Restaurant(Store store, HttpContext c) => store.Data.Restaurants.FirstOrDefault(r => r.Hostname == Site(c)) ?? throw new ApiError(404, "Nie znamy tej restauracji");

        // The user of the bearer token; sessions are valid on every host.
        static User Auth(Store store, HttpContext c)
        {
            var header = c.Request.Headers.Authorization.ToString();
            return (header.StartsWith("Bearer ") ? store.UserByToken(header.Substring(7)) : null) ?? throw new ApiError(401, "Zaloguj się ponownie");
        }

        static DateTime Date(HttpContext c) => DateTime.TryParseExact(Query(c, "date"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : throw new ApiError(400, "Nieprawidłowa data");

        static double? Number(HttpContext c, string key) => double.TryParse(Query(c, key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : null;

        // Lists come 30 to a page unless itemsPerPage or noLimit says otherwise.
        static IEnumerable<T> Page<T>(HttpContext c, IEnumerable<T> items) => Flag(c, "noLimit") ? items : items.Take(int.TryParse(Query(c, "itemsPerPage"), out var n) ? n : 30);

        static IResult Data(object data, int status = 200) => Results.Json(new { data }, statusCode: status);

        // Replies the app reads as {status, data}: the message goes in data, success or not.
        static IResult Message(Func<string> job)
        {
            try
            {
                return Results.Json(new { status = 200, data = job() });
            }
            catch (ApiError e)
            {
                return Results.Json(new { status = e.Status, data = e.Message }, statusCode: e.Status);
            }
        }

        static void MapPanel(WebApplication app, Store store)
        {
            var panel = app.MapGroup("").AddEndpointFilter((context, next) =>
            {
                Panel(context.HttpContext);
                return next(context);
            });

            panel.MapGet("/api/translations", (HttpContext c) =>
            {
                var texts = Query(c, "group") == "mobile_translations" ? store.Data.Translations.GetValueOrDefault(Query(c, "locale") ?? "pl") : null;
                return Results.Json((texts ?? new Dictionary<string, string>()).Select(t => new { key = t.Key, value = t.Value }));
            });
            panel.MapGet("/api/localization/locales/get", () => Results.Json(store.Data.Translations.Keys));
            panel.MapGet("/api/restaurants", (HttpContext c) =>
            {
                var found = store.Near(Number(c, "lat"), Number(c, "lng"), Query(c, "city"), Query(c, "street"), Flag(c, "search[delivery_address]"));
                return Data(Page(c, found.Select(x => x.Restaurant.Json(x.Distance, Flag(c, "withAddress"), Flag(c, "withRatings")))));
            });

            panel.MapPost("/api/auth_guest", (LoginRequest request) =>
            {
                var (token, user) = store.Guest(request.Login);
                return Results.Json(new { accessToken = token, user = user.AuthJson });
            });
            panel.MapPost("/api/auth", (HttpContext c, LoginRequest request) =>
            {
                var (token, user) = store.Login(request.Login, request.Password);
                return Results.Json(new { accessToken = token, locale = Query(c, "custom_locale") ?? "pl", user = user.AuthJson });
            });
            panel.MapPost("/api/users", (RegisterRequest request) => Data(new { store.Register(request).Id }, 201));
            panel.MapPost("/api/users_auth_code/{id}", (long id, CodeRequest request) => Message(() => store.Verify(id, request.AuthCode)));
            panel.MapPost("/api/users_auth_code_again/{id}", (long id) => Message(() => store.ResendCode(id)));
            panel.MapPost("/api/remind-password", (EmailRequest request) => Data(store.Remind(request.Email)));

            panel.MapGet("/api/users/{id}", (HttpContext c, long id) => Results.Json(new { userData = store.Account(Auth(store, c), id).DataJson }));
            panel.MapPut("/api/users/{id}", (HttpContext c, long id, PhoneRequest request) =>
            {
                var user = store.Account(Auth(store, c), id);
                store.SetPhone(user, request.Phone);
                return Data(new { user.Id });
            });
            panel.MapGet("/api/addresses", (HttpContext c) => Data(Auth(store, c).Addresses));
            panel.MapPost("/api/addresses", (HttpContext c, Address address) => Data(store.SaveAddress(Auth(store, c), null, address), 201));
            panel.MapPut("/api/addresses/{id}", (HttpContext c, long id, Address address) => Data(store.SaveAddress(Auth(store, c), id, address)));
            panel.MapDelete("/api/addresses/{id}", (HttpContext c, long id) => Data(store.DeleteAddress(Auth(store, c), id)));
            panel.MapPost("/api/vouchers/redeem", (HttpContext c, VoucherRequest request) => Message(() => store.Redeem(Auth(store, c), request.Voucher)));
        }

        static void MapRestaurants(WebApplication app, Store store)
        {
            // The panel lists the user's bills of every restaurant, a restaurant its own.
            app.MapGet("/api/bills", (HttpContext c) =>
            {
                var restaurant = Site(c) == "panel" ? null : Restaurant(store, c);
                var bills = store.BillsOf(Auth(store, c), restaurant);
                bills = Query(c, "order[createdAt]") == "desc" ? bills.OrderByDescending(b => b.CreatedAt) : bills.OrderBy(b => b.CreatedAt);
                return Data(Page(c, bills.Select(b => b.Json(Flag(c, "withOrders")))));
            });
            // The panel has the app's own settings, each restaurant its settings.
            app.MapGet("/api/settings", (HttpContext c) =>
            {
                var settings = Site(c) == "panel" ? store.Data.MainSettings : Restaurant(store, c).Settings;
                return Data(settings.Where(s => Query(c, "key") == null || s.Key == Query(c, "key")));
            });

            app.MapGet("/api/food-categories", (HttpContext c) =>
            {
                var r = Restaurant(store, c);
                // For delivery only the categories that hold a dish for delivery.
                var categories = r.Categories.Where(x => !Flag(c, "delivery") || r.Dishes.Any(d => d.Delivery && r.InCategory(d, x.Id)));
                return Data(Page(c, categories.Select(r.CategoryJson)));
            });
            app.MapGet("/api/dishes", (HttpContext c) =>
            {
                var r = Restaurant(store, c);
                var categories = c.Request.Query["category[]"].Select(long.Parse).ToList();
                var dishes = r.Dishes.Where(d => (!Flag(c, "delivery") || d.Delivery)
                    && (!Flag(c, "onlyWithPromotions") || d.Promo < d.Price)
                    && (categories.Count == 0 || categories.Any(id => r.InCategory(d, id))));
                return Data(Page(c, dishes.Select(d => r.DishJson(d, Flag(c, "withAdditions"), Flag(c, "withPromotions")))));
            });
            // All promotions are bundles (type 3).
            app.MapGet("/api/promotions", (HttpContext c) =>
            {
                var r = Restaurant(store, c);
                return Data(Query(c, "type") is null or "3" ? r.Promotions.Select(r.PromotionJson) : new object[0]);
            });
            app.MapGet("/api/additions", (HttpContext c) => Data(Restaurant(store, c).AdditionGroups.SelectMany(g => g.Additions)));
            app.MapGet("/api/worktimes", (HttpContext c) =>
            {
                var r = Restaurant(store, c);
                var days = r.Periods(Date(c)).Select(p => new { start = p.Start, end = p.End });
                return Data(new { days, deliveryTimeMargin = r.DeliveryTimeMargin });
            });

            app.MapGet("/api/reservation/free", (HttpContext c) =>
            {
                var r = Restaurant(store, c);
                return Data(Page(c, store.FreeTables(r, Date(c)).Select(t => new { t.Id, t.Name, t.PeopleNumber })));
            });
            app.MapPost("/api/reservations", (HttpContext c, ReservationRequest request) => Data(store.Reserve(Restaurant(store, c), Auth(store, c), request), 201));
            app.MapPost("/api/notifications", (HttpContext c, NotificationRequest request) => Data(store.Call(Restaurant(store, c), request), 201));

            app.MapPost("/api/bills", (HttpContext c, BillRequest request) =>
            {
                var r = Restaurant(store, c);
                var user = Auth(store, c);
                var bill = store.CreateBill(r, user, request);
                return Data(bill.DataJson(store.UsablePoints(bill, user)), 201);
            });
            app.MapPut("/api/bills/{id}", (HttpContext c, long id) =>
            {
                var r = Restaurant(store, c);
                var user = Auth(store, c);
                var bill = store.ConfirmBill(r, user, id, int.TryParse(Query(c, "points"), out var points) ? points : 0);
                return Data(bill.DataJson(store.UsablePoints(bill, user)));
            });

            // The provider sends the browser back to the address the payment was made on.
            app.MapPost("/api/payments", (HttpContext c, PaymentRequest request) =>
            {
                var r = Restaurant(store, c);
                var payment = store.Pay(r, Auth(store, c), request, $"{c.Request.Scheme}://{c.Request.Host}");
                return Data(new { p24Token = payment.Token }, 201);
            });
            // The body tells whether the payment was made.
            app.MapGet("/payments/callback", (HttpContext c) =>
            {
                Restaurant(store, c);
                return Results.Text(store.FindPayment(Query(c, "token"))?.Paid == true ? "true" : "false");
            });
        }

        // The payment providers' pages: a billing service that always answers unpaid, so they only
        // send the browser back to the restaurant's callback.
        static void MapProviders(WebApplication app, Store store)
        {
            IResult Back(string token)
            {
                var payment = store.FindPayment(token) ?? throw new ApiError(404, "Nieznana transakcja");
                return Results.Redirect($"{payment.Callback}/payments/callback?token={payment.Token}");
            }

            app.MapGet("/trnRequest/{token}", (HttpContext c, string token) => c.Request.Host.Host == "secure.przelewy24.pl" ? Back(token) : Results.NotFound());
            app.MapGet("/", (HttpContext c) => c.Request.Host.Host == "secure.tpay.com" ? Back(Query(c, "gtitle")) : Results.NotFound());
        }
    }
}
