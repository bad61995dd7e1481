using System.Collections.Generic;
using Newtonsoft.Json;

namespace VirtualWaiter.Models.QuickType
{
    public partial class GetSettingsResponse
    {
        [JsonProperty("data")]
        public List<Settings> Data { get; set; }

        public static GetSettingsResponse FromJson(string json) => JsonConvert.DeserializeObject<GetSettingsResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// One settings entry, e.g. "restauracja"; Dictionary_IsActive marks each Dictionary key as
    /// active (1) or not.
    /// </summary>
    public partial class Settings
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("dictionary")]
        public Dictionary<string, string> Dictionary { get; set; }

        [JsonProperty("dictionary_IsActive")]
        public Dictionary<string, long> Dictionary_IsActive { get; set; }
    }

    /// <summary>
    /// One translated text; the reply is a plain list of these.
    /// </summary>
    public partial class GetTranslationCollectionResponse
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        public static List<GetTranslationCollectionResponse> FromJson(string json) => JsonConvert.DeserializeObject<List<GetTranslationCollectionResponse>>(json, Converter.Settings);
    }

    /// <summary>
    /// The reply is a plain list of language codes, e.g. ["pl","en"].
    /// </summary>
    public partial class GetLanguagesListResposne
    {
        public static List<string> FromJson(string json) => JsonConvert.DeserializeObject<List<string>>(json, Converter.Settings);
    }
}
