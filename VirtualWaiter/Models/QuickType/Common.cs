using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VirtualWaiter.Models.QuickType
{
    /// <summary>
    /// A photo as the server lists it; Path is an absolute URL, of which callers use the path part.
    /// </summary>
    public partial class Photo
    {
        [JsonProperty("path")]
        public Uri Path { get; set; }
    }

    /// <summary>
    /// Writes the request bodies with Converter.Settings.
    /// </summary>
    public static class Serialize
    {
        public static string ToJson(this PostBillRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
        public static string ToJson(this PostPaymentRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
        public static string ToJson(this PostLoginRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
        public static string ToJson(this PostResetPasswordRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
        public static string ToJson(this PostAuthGuestRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
        public static string ToJson(this PostNotificationRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
        public static string ToJson(this PostCreateUserRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
        public static string ToJson(this PostAddressesRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
        public static string ToJson(this PutUserRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
        public static string ToJson(this PostCreateReservationRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
        public static string ToJson(this PostVoucherRequest self) => JsonConvert.SerializeObject(self, Converter.Settings);
        public static string ToJson(this UserQrCodeModel self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    /// <summary>
    /// Shared JSON settings: dates are read as ISO 8601 text, and a time without an offset is taken
    /// as UTC.
    /// </summary>
    public static class Converter
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
