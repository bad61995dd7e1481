using System.Collections.Generic;
using Newtonsoft.Json;

namespace VirtualWaiter.Models.QuickType
{
    public partial class GetDishesResponse
    {
        [JsonProperty("data")]
        public List<Dish> Data { get; set; }

        public static GetDishesResponse FromJson(string json) => JsonConvert.DeserializeObject<GetDishesResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// A dish of the menu; also sent back in a bill's orders, where only Id is filled.
    /// </summary>
    public partial class Dish
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }

        [JsonProperty("promotionPrice")]
        public decimal PromotionPrice { get; set; }

        [JsonProperty("timeWait")]
        public long? TimeWait { get; set; }

        [JsonProperty("delivery")]
        public bool Delivery { get; set; }

        [JsonProperty("photos")]
        public List<Photo> Photos { get; set; }

        [JsonProperty("tags")]
        public Tags? Tags { get; set; }

        [JsonProperty("category")]
        public Category Category { get; set; }

        [JsonProperty("additionsGroupsList")]
        public List<AdditionsGroup> AdditionsGroupsList { get; set; }
    }

    /// <summary>
    /// The dish's tags, keyed by tag id, with the tag names as values.
    /// </summary>
    public partial struct Tags
    {
        [JsonProperty("dictionary")]
        public Dictionary<string, string> Dictionary { get; set; }
    }

    public partial class Category
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public partial class AdditionsGroup
    {
        [JsonProperty("additionGroupId")]
        public long? AdditionGroupId { get; set; }

        [JsonProperty("additionGroup")]
        public AdditionGroup AdditionGroup { get; set; }
    }

    /// <summary>
    /// Type is an AdditionGroupType value: 0 for a configuration, 1 for a selection of additions.
    /// </summary>
    public partial class AdditionGroup
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public long Type { get; set; }

        [JsonProperty("additions")]
        public List<Addition> Additions { get; set; }
    }

    /// <summary>
    /// An addition of a dish; in a bill request only Id and Type (0 configuration, 1 selection)
    /// are filled.
    /// </summary>
    public partial class Addition
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("price")]
        public decimal? Price { get; set; }

        [JsonProperty("type")]
        public long Type { get; set; }
    }

    public partial class GetAdditionsResponse
    {
        public static GetAdditionsResponse FromJson(string json) => JsonConvert.DeserializeObject<GetAdditionsResponse>(json, Converter.Settings);
    }

    public partial class GetFoodCategoriesResponse
    {
        [JsonProperty("data")]
        public List<FoodCategory> Data { get; set; }

        public static GetFoodCategoriesResponse FromJson(string json) => JsonConvert.DeserializeObject<GetFoodCategoriesResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// A menu category; DescendantsNode holds the ids of all its subcategories. IsSelected is set
    /// by the app and raises change notification for the tab bound to it.
    /// </summary>
    public partial class FoodCategory : ObservableObject
    {
        bool isSelected;

        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("descendantsNode")]
        public List<long> DescendantsNode { get; set; }

        [JsonProperty("isSelected")]
        public bool IsSelected
        {
            get => isSelected;
            set => Set(ref isSelected, value);
        }
    }

    public partial class GetPromotionsResponse
    {
        [JsonProperty("data")]
        public List<Promotion> Data { get; set; }

        public static GetPromotionsResponse FromJson(string json) => JsonConvert.DeserializeObject<GetPromotionsResponse>(json, Converter.Settings);
    }

    /// <summary>
    /// Type is a PromotionTypes value and TypeValue a PromotionValueType value; Value is the
    /// percentage or the amount by which BundlePrice is below the price without the promotion.
    /// </summary>
    public partial class Promotion
    {
        [JsonProperty("type")]
        public long Type { get; set; }

        [JsonProperty("typeValue")]
        public long TypeValue { get; set; }

        [JsonProperty("value")]
        public decimal Value { get; set; }

        [JsonProperty("bundlePrice")]
        public decimal? BundlePrice { get; set; }

        [JsonProperty("photo")]
        public Photo Photo { get; set; }

        [JsonProperty("bundle")]
        public List<Bundle> Bundle { get; set; }
    }

    public partial class Bundle
    {
        [JsonProperty("dish")]
        public Dish Dish { get; set; }
    }
}
