/*
 * Wraps the app's REST calls in one HttpClient subclass. It builds each URL from one of three
 * host-prefixed base addresses, sends JSON, and turns each response body into a model through that
 * model's FromJson. Dish, category, bill, reservation, payment and work-time calls use
 * CurrentApiUrl, which SetCurrentApiUrl must set first. Account, address, language, translation,
 * restaurant, voucher and login calls use MainApiUrl, and the full bill history uses PanelApiUrl.
 * SetAuthorizationToken stores a bearer header that later requests carry. GET and DELETE calls
 * have no timeout token or catch, while every POST and PUT cancels its send after requestTime and
 * returns an empty model or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VirtualWaiter.Models.QuickType;
using VirtualWaiter.ViewModels;
using Xamarin.Essentials;

namespace VirtualWaiter.Helpers
{
    public class HttpConnection : HttpClient
    {
        /// <summary>
        /// Null until SetCurrentApiUrl runs, so each method that builds its URL from it needs that
        /// call first; calling it again sends later requests to the new host.
        /// </summary>
        public  string CurrentApiUrl { get; protected set; }
        public  string PanelApiUrl { get; protected set; } = WithHostName("panel");
        /// <summary>
        /// Built from the same "panel" host as PanelApiUrl; the protected setter lets only this
        /// class or a subclass change it.
        /// </summary>
        public  string MainApiUrl { get; protected set; } = WithHostName("panel");

        /// <summary>
        /// Milliseconds for CancelAfter, so each POST or PUT send is cancelled after 30 seconds;
        /// reading the response body gets no token and is not covered by this limit.
        /// </summary>
        readonly int requestTime = 30000;
        /// <summary>
        /// Looked up once when the instance is built; PostLoginAsGuestAsync puts it into
        /// ErrorMessage for a non-2xx reply.
        /// </summary>
        readonly string badResponseMessage = ShellNavigationViewModel.GetResource("oops");
        /// <summary>
        /// The VIRTUALWAITER_BASE_URL setting replaces the base address when it is set.
        /// </summary>
        static readonly string baseApiUrl = Environment.GetEnvironmentVariable("VIRTUALWAITER_BASE_URL") ?? @"https://dine-app.example";
        /// <summary>
        /// Set on DefaultRequestHeaders, so the header goes with every later request from this
        /// instance, to any of the three hosts; a new call replaces the previous token.
        /// </summary>
        public void SetAuthorizationToken(string token)
        {
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        /// <summary>
        /// Accepts only the 2xx range: 200 or 204 give true, while 302 or 404 give false.
        /// PostLoginAsGuestAsync is the only caller here.
        /// </summary>
        bool IsStatusOK(HttpStatusCode statusCode)
        {
            var code = (int)statusCode;
            return code >= 200 && code < 300;
        }

        public void SetCurrentApiUrl(string hostName)
        {
            CurrentApiUrl = WithHostName(hostName);
        }

        /// <summary>
        /// Puts the host name in front of the base address's host, after its "://".
        /// </summary>
        static string WithHostName(string hostName) => baseApiUrl.Insert(baseApiUrl.IndexOf("://") + 3, hostName + ".");

        /// <summary>
        /// No status check: any body, error replies included, goes straight to FromJson, and
        /// network or parse exceptions reach the caller.
        /// </summary>
        public async Task<GetDishesResponse> GetDishesAsync(int onlyWithDelivery)
        {
            // The locale comes from GetLanguage, so text follows the Language preference at the
            // moment of the call.
            var requestUri = CurrentApiUrl + $"/api/dishes?custom_locale={GetLanguage()}&noLimit=true&withAdditions=1&withPromotions=1&delivery={onlyWithDelivery}";

            var response = await GetAsync(requestUri);
            return GetDishesResponse.FromJson(await response.Content.ReadAsStringAsync());
        }

        public async Task<GetDishesResponse> GetAllDishesAsync(int onlyWithDelivery)
        {
            var requestUri = CurrentApiUrl + $"/api/dishes?custom_locale={GetLanguage()}&noLimit=true&&withAdditions=1&withPromotions=1&delivery={onlyWithDelivery}";

            var response = await GetAsync(requestUri);
            return GetDishesResponse.FromJson(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Same query as GetDishesAsync(int) with a category[] parameter that carries categoryId.
        /// </summary>
        public async Task<GetDishesResponse> GetDishesAsync(long categoryId, int onlyWithDelivery)
        {
            var requestUri = CurrentApiUrl + $"/api/dishes?custom_locale={GetLanguage()}&noLimit=true&category[]={categoryId}&withAdditions=1&withPromotions=1&delivery={onlyWithDelivery}";

            var response = await GetAsync(requestUri);
            return GetDishesResponse.FromJson(await response.Content.ReadAsStringAsync());
        }
        
        /// <summary>
        /// Same dish query with onlyWithPromotions=1 added.
        /// </summary>
        public async Task<GetDishesResponse> GetDishesOnPromotionAsync(int onlyWithDelivery)
        {
            var requestUri = CurrentApiUrl + $"/api/dishes?custom_locale={GetLanguage()}&noLimit=true&withAdditions=1&withPromotions=1&onlyWithPromotions=1&delivery={onlyWithDelivery}";

            var response = await GetAsync(requestUri);
            return GetDishesResponse.FromJson(await response.Content.ReadAsStringAsync());
        }

        public async Task<GetFoodCategoriesResponse> GetFoodCategoriesAsync(int onlyWithDelivery)
        {
            // Adds visibility=1 and the delivery flag to the category query, with the saved
            // locale.
            var requestUri = CurrentApiUrl + $"/api/food-categories?custom_locale={GetLanguage()}&visibility=1&delivery={onlyWithDelivery}";

            var response = await GetAsync(requestUri);
            return GetFoodCategoriesResponse.FromJson(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Uses MainApiUrl and sends no locale, so it does not depend on SetCurrentApiUrl having
        /// run.
        /// </summary>
        public async Task<List<string>>  GetLanguagesListAsync()
        {
            var requestUri = MainApiUrl + $"/api/localization/locales/get";

            var response = await GetAsync(requestUri);
            // The result comes straight from FromJson as a list of strings.
            return GetLanguagesListResposne.FromJson(await response.Content.ReadAsStringAsync());
        }

        public async Task<GetPromotionsResponse> GetBundlePromotionsAsync()
        {
            var requestUri = CurrentApiUrl + "/api/promotions?type=3";

            var response = await GetAsync(requestUri);
            return GetPromotionsResponse.FromJson(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The key is appended as given, without encoding, so the caller must pass query-safe text.
        /// </summary>
        public async Task<GetSettingsResponse> GetSettingsAsync(string key)
        {
            var requestUri = CurrentApiUrl + "/api/settings?key=" + key + "&custom_locale=" + GetLanguage();

            var response = await GetAsync(requestUri);
            return GetSettingsResponse.FromJson(await response.Content.ReadAsStringAsync());
        }
        /// <summary>
        /// Same query as GetSettingsAsync but sent to MainApiUrl, so it does not need a current
        /// host.
        /// </summary>
        public async Task<GetSettingsResponse> GetMainSettingsAsync(string key)
        {
            var requestUri = MainApiUrl + "/api/settings?key=" + key + "&custom_locale=" + GetLanguage();

            var response = await GetAsync(requestUri);
            return GetSettingsResponse.FromJson(await response.Content.ReadAsStringAsync());
        }

        public async Task<GetAdditionsResponse> GetAdditionsAsync()
        {
            var requestUri = CurrentApiUrl + "/api/additions";

            var response = await GetAsync(requestUri);
            return GetAdditionsResponse.FromJson(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The only call to PanelApiUrl; it asks for all bills with orders, sorted by
        /// order[createdAt]=desc, and sends no locale.
        /// </summary>
        public async Task<GetBillCollectionResponse> GetAllBillsCollectionAsync()
        {
            var requestUri = PanelApiUrl + $"/api/bills?noLimit=1&withOrders=1&order[createdAt]=desc";

            var response = await GetAsync(requestUri);
            return GetBillCollectionResponse.FromJson(await response.Content.ReadAsStringAsync());
        }
        /// <summary>
        /// Unlike GetAllBillsCollectionAsync, this uses the current host, pages at 50 items and
        /// adds the locale.
        /// </summary>
        public async Task<GetBillCollectionResponse> GetBillCollectionAsync()
        {
            var requestUri = CurrentApiUrl + "/api/bills?itemsPerPage=50&withOrders=1&custom_locale=" + GetLanguage();

            var response = await GetAsync(requestUri);
            return GetBillCollectionResponse.FromJson(await response.Content.ReadAsStringAsync());
        }

        public async Task<GetRestaurantsResponse> GetRestaurantsAsync(GetRestaurantsRequest filter)
        {
            // The address values are URL-encoded; the coordinates come as invariant-culture text.
            // Results come sorted by distance from the given coordinates, nearest first.
            var requestUri = MainApiUrl + $"/api/restaurants?withAddress=1&visibility=1&city={WebUtility.UrlEncode(filter.City)}&lat={filter.Latitude}&lng={filter.Longitude}&postcode={WebUtility.UrlEncode(filter.PostCode)}&street={WebUtility.UrlEncode(filter.Street)}&search[delivery_address]={filter.OnlyWithDelivery}&withRatings=1&order[distance]=asc&noLimit=1";

            // Like the other GETs, no timeout token or status check is applied here.
            var response = await GetAsync(requestUri);
            return GetRestaurantsResponse.FromJson(await response.Content.ReadAsStringAsync());
        }

        public async Task<GetWorkTimesResponse> GetWorkTimesAsync(DateTime date)
        {
            // The format keeps only year, month and day, so two DateTime values on the same day
            // produce the same request.
            var requestUri = CurrentApiUrl + $"/api/worktimes?date={date:yyyy-MM-dd}";
            var response = await GetAsync(requestUri);
            return GetWorkTimesResponse.FromJson(await response.Content.ReadAsStringAsync());
        }

        public async Task<List<GetTranslationCollectionResponse>> GetTranslationCollectionAsync()
        {
            // Uses MainApiUrl with the saved locale, so translations can load before a current
            // host is chosen.
            var requestUri = MainApiUrl + $"/api/translations?group=mobile_translations&simple=1&locale=" + GetLanguage();
            var response = await GetAsync(requestUri);
            return GetTranslationCollectionResponse.FromJson(await response.Content.ReadAsStringAsync());
        }

        string GetLanguage()
        {
            // Falls back to "PL" when no Language preference is stored, and lowercases either way,
            // so a stored "EN" is sent as "en".
            return Preferences.Get("Language", "PL").ToLower();
        }



        /// <summary>
        /// POST /api/users_auth_code/{id}
        /// </summary>
        public async Task<ResponseSmsVerificationModel> PostSMSAuthAsync(int id, string authCode)
        {
            // The source exists only for this call and is disposed when the using block ends,
            // after the request has finished or failed.
            using (var cts = new CancellationTokenSource())
            {
                cts.CancelAfter(requestTime);

                // Both catches return an empty model, so the caller sees a timeout and any other
                // failure the same way: as a model with default fields.
                try
                {
                    var request = new SmsVerificationModel
                    {
                        AuthCode = authCode
                    };
                    // Serialized with JsonConvert and Converter.Settings, where the other POST
                    // methods use Serialize.ToJson.
                    string json = JsonConvert.SerializeObject(request, Converter.Settings);
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await PostAsync(MainApiUrl + $"/api/users_auth_code/{id}", content, cts.Token);
                    return ResponseSmsVerificationModel.FromJson(await response.Content.ReadAsStringAsync());
                }
                catch (OperationCanceledException)
                {
                    return new ResponseSmsVerificationModel();
                }
                catch (Exception)
                {
                    return new ResponseSmsVerificationModel();
                }
            }

        }

        public async Task<ResponseSmsVerificationModel> PostSMSAuthAgainAsync(int id)
        {
            using (var cts = new CancellationTokenSource())
            {
                cts.CancelAfter(requestTime);

                try
                {
                    // The body is an empty string labelled application/json; only the id in the
                    // path identifies the record.
                    StringContent content = new StringContent("", Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await PostAsync(MainApiUrl + $"/api/users_auth_code_again/{id}", content, cts.Token);
                    return ResponseSmsVerificationModel.FromJson(await response.Content.ReadAsStringAsync());
                }
                catch (OperationCanceledException)
                {
                    return new ResponseSmsVerificationModel();
                }
                catch (Exception)
                {
                    return new ResponseSmsVerificationModel();
                }
            }

        }

        /// <summary>
        ///  POST /api/bills
        /// </summary>
        public async Task<BillResponse> PostCreateBillAsync(PostBillRequest postBillRequest)
        {
            // The JSON is built before the token source exists, so serialization time does not
            // count toward the 30-second limit.
            string json = Serialize.ToJson(postBillRequest);
            using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(requestTime);

                    try
                    {
                        var response = await PostAsync(CurrentApiUrl + "/api/bills", content, cts.Token);

                        return BillResponse.FromJson(await response.Content.ReadAsStringAsync());
                    }
                    catch (OperationCanceledException)
                    {
                        return new BillResponse();
                    }
                    catch (Exception)
                    {
                        return new BillResponse();
                    }
                }
            }
        }

        public async Task<PostPaymentResponse> PostCreatePaymentAsync(PostPaymentRequest postPaymentRequest)
        {
            string json = Serialize.ToJson(postPaymentRequest);
            using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(requestTime);

                    // Only cancellation is caught; any other exception from the send or from
                    // FromJson reaches the caller.
                    try
                    {
                        var response = await PostAsync(CurrentApiUrl + "/api/payments", content, cts.Token);

                        return PostPaymentResponse.FromJson(await response.Content.ReadAsStringAsync());
                    }
                    catch (OperationCanceledException)
                    {
                        return new PostPaymentResponse();
                    }
                }
            }
        }




        /// <summary>
        /// POST /api/auth
        /// </summary>
        public async Task<PostLoginResponse> PostLoginAsync(PostLoginRequest request)
        {
            string json = Serialize.ToJson(request);
            using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(requestTime);

                    try
                    {
                        // A rejected login still has its reply body parsed by FromJson; only a
                        // timeout gives an empty PostLoginResponse.
                        var response = await PostAsync(MainApiUrl + "/api/auth?custom_locale=" + GetLanguage(), content, cts.Token);

                        return PostLoginResponse.FromJson(await response.Content.ReadAsStringAsync());
                    }
                    catch (OperationCanceledException)
                    {
                        return new PostLoginResponse();
                    }
                }
            }
        }

        public async Task<PostResetPasswordResponse> PostResetPasswordAsync(PostResetPasswordRequest request)
        {
            string json = Serialize.ToJson(request);
            using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(requestTime);

                    try
                    {
                        var response = await PostAsync(MainApiUrl + "/api/remind-password", content, cts.Token);

                        return PostResetPasswordResponse.FromJson(await response.Content.ReadAsStringAsync());
                    }
                    catch (OperationCanceledException)
                    {
                        return new PostResetPasswordResponse();
                    }
                }
            }
        }

        public async Task<PostAuthGuestResponse> PostLoginAsGuestAsync(PostAuthGuestRequest request)
        {
            string json = Serialize.ToJson(request);
            using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(requestTime);

                    try
                    {
                        var response = await PostAsync(MainApiUrl + "/api/auth_guest", content, cts.Token);
                        // A non-2xx reply skips parsing: a 500, for example, returns a model with
                        // only ErrorMessage set to badResponseMessage.
                        if (!IsStatusOK(response.StatusCode))
                        {
                            return new PostAuthGuestResponse { ErrorMessage = badResponseMessage }; 
                        }

                        return PostAuthGuestResponse.FromJson(await response.Content.ReadAsStringAsync());
                    }
                    catch (OperationCanceledException)
                    {
                        // A timeout gives an empty response without ErrorMessage, unlike the
                        // status failure above.
                        return new PostAuthGuestResponse();
                    }
                }
            }
        }

        public async Task<PostNotificationResponse> PostNotificationAsync(PostNotificationRequest request)
        {
            string json = Serialize.ToJson(request);
            using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(requestTime);

                    try
                    {
                        // Posts to the current host, so SetCurrentApiUrl must have run first.
                        var response = await PostAsync(CurrentApiUrl + "/api/notifications", content, cts.Token);
                        return PostNotificationResponse.FromJson(await response.Content.ReadAsStringAsync());
                    }
                    catch (OperationCanceledException)
                    {
                        return new PostNotificationResponse();
                    }
                }
            }
        }
        /// <summary>
        /// Rejestracja
        /// </summary>
        public async Task<PostCreateUserResponse> PostCreateUserAsync(PostCreateUserRequest request)
        {
            string json = Serialize.ToJson(request);
            using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(requestTime);

                    try
                    {
                        var response = await PostAsync(MainApiUrl + "/api/users?custom_locale=" + GetLanguage(), content, cts.Token);
                        return PostCreateUserResponse.FromJson(await response.Content.ReadAsStringAsync());
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation gives null here rather than an empty model, so callers must
                        // check for null.
                        return null;
                    }
                }
            }
        }


        public async Task<PostAddressesResponse> PostAddAddressAsync(PostAddressesRequest postAddressRequest)
        {
            string json = Serialize.ToJson(postAddressRequest);
            using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(requestTime);

                    try
                    {
                        var response = await PostAsync(MainApiUrl + "/api/addresses", content, cts.Token);

                        return PostAddressesResponse.FromJson(await response.Content.ReadAsStringAsync());
                    }
                    catch (OperationCanceledException)
                    {
                        // A timeout returns an empty PostAddressesResponse.
                        return new PostAddressesResponse();
                    }
                }
            }
        }


        /// <summary>
        /// Sends the same request model as PostAddAddressAsync as a PUT to the address id; a
        /// timeout returns null instead of an empty model.
        /// </summary>
        public async Task<PostAddressesResponse> UpdateAddressAsync(PostAddressesRequest postAddressRequest, long idAddress)
        {
            string json = Serialize.ToJson(postAddressRequest);
            using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(requestTime);

                    try
                    {
                        var response = await PutAsync(MainApiUrl + $"/api/addresses/{idAddress}", content, cts.Token);

                        return PostAddressesResponse.FromJson(await response.Content.ReadAsStringAsync());
                    }
                    catch (OperationCanceledException)
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// DELETE has no timeout token or catch; the reply body is parsed as PostAddressesResponse
        /// whatever the status.
        /// </summary>
        public async Task<PostAddressesResponse> DeleteAddressAsync(long idAddress)
        {
            var requestUri = MainApiUrl + $"/api/addresses/{idAddress}";

            var response = await DeleteAsync(requestUri);
            return PostAddressesResponse.FromJson(await response.Content.ReadAsStringAsync());
        }

        public async Task<GetAddressesResponse> GetAdressessAsync()
        {
            var requestUri = MainApiUrl + $"/api/addresses";

            var response = await GetAsync(requestUri);
            return GetAddressesResponse.FromJson(await response.Content.ReadAsStringAsync());
        }


        /// <summary>
        /// Goes to MainApiUrl with whatever bearer header SetAuthorizationToken last stored.
        /// </summary>
        public async Task<GetUserInfoResponse> GetUserInfoAsync(long userId)
        {
            var requestUri = MainApiUrl + $"/api/users/{userId}";

            var response = await GetAsync(requestUri);
            return GetUserInfoResponse.FromJson(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The reply is parsed as PostCreateUserResponse, the same model registration returns; a
        /// timeout gives null.
        /// </summary>
        public async Task<PostCreateUserResponse> UpdateUserAsync(PutUserRequest request, long Id)
        {
            string json = Serialize.ToJson(request);
            using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            {

                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(requestTime);

                    try
                    {
                        var response = await PutAsync(MainApiUrl + $"/api/users/{Id}?custom_locale={GetLanguage()}", content, cts.Token);

                        return PostCreateUserResponse.FromJson(await response.Content.ReadAsStringAsync());
                    }
                    catch (OperationCanceledException)
                    {
                        return null;
                    }

                }
            }
        }

        /// <summary>
        /// The body is empty and the data travels in the URL: id 12 with 50 points and locale "pl"
        /// gives /api/bills/12?points=50&amp;custom_locale=pl. A timeout gives null.
        /// </summary>
        public async Task<BillResponse> ConfirmBillAsync(long id, int points)
        {
            using (StringContent content = new StringContent("", Encoding.UTF8, "application/json"))
            {

                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(requestTime);

                    try
                    {
                        var response = await PutAsync(CurrentApiUrl + $"/api/bills/{id}?points={points}&custom_locale={GetLanguage()}", content, cts.Token);

                        return BillResponse.FromJson(await response.Content.ReadAsStringAsync());
                    }
                    catch (OperationCanceledException)
                    {
                        return null;
                    }
                }

            }
        }


        public async Task<GetReservationFreeResponse> GetReservationFree(string date)
        {
            // date is concatenated without encoding, so the caller must pass it already in the
            // text form the query needs; results page at 50.
            var requestUri = CurrentApiUrl + "/api/reservation/free?date=" + date + "&itemsPerPage=50&custom_locale=" + GetLanguage();

            var response = await GetAsync(requestUri);
            return GetReservationFreeResponse.FromJson(await response.Content.ReadAsStringAsync());
        }


        public async Task<PostCreateReservationResponse> PostCreateReservationAsync(PostCreateReservationRequest request)
        {
            string json = Serialize.ToJson(request);
            using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(requestTime);

                    try
                    {
                        // Posts to the current host; a timeout gives an empty
                        // PostCreateReservationResponse.
                        var response = await PostAsync(CurrentApiUrl + "/api/reservations", content, cts.Token);

                        return PostCreateReservationResponse.FromJson(await response.Content.ReadAsStringAsync());
                    }
                    catch (OperationCanceledException)
                    {
                        return new PostCreateReservationResponse();
                    }
                }
            }
        }


        //POST /api/vouchers/redeem
        public async Task<PostVoucherResponse> RedeemVoucherAsync(PostVoucherRequest request)
        {
            string json = Serialize.ToJson(request);
            using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                using (var cts = new CancellationTokenSource())
                {
                    cts.CancelAfter(requestTime);

                    try
                    {
                        // Sent to MainApiUrl with the locale, so redemption does not depend on
                        // SetCurrentApiUrl.
                        var response = await PostAsync(MainApiUrl + "/api/vouchers/redeem?custom_locale=" + GetLanguage(), content, cts.Token);

                        return PostVoucherResponse.FromJson(await response.Content.ReadAsStringAsync());
                    }
                    catch (OperationCanceledException)
                    {
                        return new PostVoucherResponse();
                    }
                }
            }
        }
    }
}
