using System;
using Newtonsoft.Json;
using VirtualWaiter.Models.QuickType;

namespace VirtualWaiter.Helpers
{
    /// <summary>
    /// A table or room code, read from QR text such as {"type":"table","number":"5"}.
    /// </summary>
    public class QrCode
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        /// <summary>
        /// Text that is not such JSON gives a code with no Type and no Number, which callers treat
        /// as an invalid code.
        /// </summary>
        public static QrCode Read(string text)
        {
            try
            {
                return JsonConvert.DeserializeObject<QrCode>(text, Converter.Settings) ?? new QrCode();
            }
            catch (Exception)
            {
                return new QrCode();
            }
        }
    }
}
