using System.Collections.Generic;
using Newtonsoft.Json;

namespace VirtualWaiter.Models.QuickType
{
    public partial class PostLoginRequest
    {
        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }

    /// <summary>
    /// A signed-in session: AccessToken, the user and the user's Locale; Error with the server's
    /// message when the login fails.
    /// </summary>
    public partial class PostLoginResponse
    {
        [JsonProperty("accessToken")]
        public string AccessToken { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }

        [JsonProperty("user")]
        public AuthUser User { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        public static PostLoginResponse FromJson(string json) => JsonConvert.DeserializeObject<PostLoginResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// The user a session belongs to.
    /// </summary>
    public partial class AuthUser
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
    }

    /// <summary>
    /// Login is the previous guest's login, or null for a new guest.
    /// </summary>
    public partial class PostAuthGuestRequest
    {
        [JsonProperty("login")]
        public string Login { get; set; }
    }

    /// <summary>
    /// A guest session; ErrorMessage is set by the app when the server does not answer 2xx.
    /// </summary>
    public partial class PostAuthGuestResponse
    {
        [JsonProperty("accessToken")]
        public string AccessToken { get; set; }

        [JsonProperty("user")]
        public AuthUser User { get; set; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }

        public static PostAuthGuestResponse FromJson(string json) => JsonConvert.DeserializeObject<PostAuthGuestResponse>(json, Converter.Settings);
    }

    public partial class PostResetPasswordRequest
    {
        [JsonProperty("email")]
        public string Email { get; set; }
    }

    /// <summary>
    /// Data is the message that the mail was sent; Error the server's reason otherwise.
    /// </summary>
    public partial class PostResetPasswordResponse
    {
        [JsonProperty("data")]
        public string Data { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        public static PostResetPasswordResponse FromJson(string json) => JsonConvert.DeserializeObject<PostResetPasswordResponse>(json, Converter.Settings);
    }

    public partial class SmsVerificationModel
    {
        [JsonProperty("authCode")]
        public string AuthCode { get; set; }
    }

    /// <summary>
    /// Status is the HTTP-like result code (200 on success) and Data the message to show.
    /// </summary>
    public partial class ResponseSmsVerificationModel
    {
        [JsonProperty("status")]
        public long Status { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }

        public static ResponseSmsVerificationModel FromJson(string json) => JsonConvert.DeserializeObject<ResponseSmsVerificationModel>(json, Converter.Settings);
    }

    /// <summary>
    /// RefferedUserId is the id of the user whose QR code was scanned, or null.
    /// </summary>
    public partial class PostCreateUserRequest
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("refferedUserId")]
        public long? RefferedUserId { get; set; }
    }

    /// <summary>
    /// Reply to creating or updating a user: Data on success, Details with the server's message
    /// otherwise.
    /// </summary>
    public partial class PostCreateUserResponse
    {
        [JsonProperty("data")]
        public CreatedUser Data { get; set; }

        [JsonProperty("details")]
        public string Details { get; set; }

        public static PostCreateUserResponse FromJson(string json) => JsonConvert.DeserializeObject<PostCreateUserResponse>(json, Converter.Settings);
    }

    public partial class CreatedUser
    {
        [JsonProperty("id")]
        public long? Id { get; set; }
    }

    public partial class PutUserRequest
    {
        [JsonProperty("phone")]
        public string Phone { get; set; }
    }

    public partial class GetUserInfoResponse
    {
        [JsonProperty("userData")]
        public UserData UserData { get; set; }

        public static GetUserInfoResponse FromJson(string json) => JsonConvert.DeserializeObject<GetUserInfoResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// A user's account: Activated is 0 until the phone is verified, WalletBalance the points as
    /// decimal text.
    /// </summary>
    public partial class UserData
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("activated")]
        public long Activated { get; set; }

        [JsonProperty("walletBalance")]
        public string WalletBalance { get; set; }

        [JsonProperty("addresses")]
        public List<UserAddress> Addresses { get; set; }
    }

    public partial class UserAddress
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("surname")]
        public string Surname { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("postcode")]
        public string Postcode { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("buildingNumber")]
        public string BuildingNumber { get; set; }

        [JsonProperty("floor")]
        public string Floor { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }
    }

    /// <summary>
    /// A new or changed address of the signed-in user, with the fields of UserAddress.
    /// </summary>
    public partial class PostAddressesRequest
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("surname")]
        public string Surname { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("postcode")]
        public string Postcode { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("buildingNumber")]
        public string BuildingNumber { get; set; }

        [JsonProperty("floor")]
        public string Floor { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }
    }

    /// <summary>
    /// Reply to adding, changing or deleting an address: Data is the address on success, Details
    /// the server's message otherwise.
    /// </summary>
    public partial class PostAddressesResponse
    {
        [JsonProperty("data")]
        public UserAddress Data { get; set; }

        [JsonProperty("details")]
        public string Details { get; set; }

        public static PostAddressesResponse FromJson(string json) => JsonConvert.DeserializeObject<PostAddressesResponse>(json, Converter.Settings);
    }

    public partial class GetAddressesResponse
    {
        public static GetAddressesResponse FromJson(string json) => JsonConvert.DeserializeObject<GetAddressesResponse>(json, Converter.Settings);
    }

    public partial class PostVoucherRequest
    {
        [JsonProperty("voucher")]
        public string Voucher { get; set; }
    }

    /// <summary>
    /// Status is 200 when the voucher was redeemed and 400 when it was refused; Data is the
    /// message to show in both cases.
    /// </summary>
    public partial class PostVoucherResponse
    {
        [JsonProperty("status")]
        public long Status { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }

        public static PostVoucherResponse FromJson(string json) => JsonConvert.DeserializeObject<PostVoucherResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// The payload of a user's registration QR code, as JSON such as {"id":42,"systemName":"ewaiter"}.
    /// </summary>
    public partial class UserQrCodeModel
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("systemName")]
        public string SystemName { get; set; }

        public static UserQrCodeModel FromJson(string json) => JsonConvert.DeserializeObject<UserQrCodeModel>(json, Converter.Settings);
    }
}
