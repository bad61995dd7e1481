/*
 * Data holder for one dish: current and old price, promotion flag, description, image, count and
 * delivery flag, plus lists of addition groups, configurations and bundle ids.
 */
using System.Collections.Generic;

namespace VirtualWaiter.Models
{
    public class DishModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public decimal OldPrice { get; set; }
        public bool ActivePromotion { get; set; }
        public string Currency { get; set; }
        public string Description { get; set; }
        public string WaitTime { get; set; }
        public string ImageSource { get; set; }
        /// <summary>
        /// Starts as an empty list, as do DishConfigurations and BundleIds, so a new instance's
        /// three lists can be iterated or appended to without a null check.
        /// </summary>
        public List<AdditionGroupModel> AdditionsGroup { get; set; } = new List<AdditionGroupModel>();
        public int Count { get; set; }
        public bool Delivery { get; set; }
        public List<ConfigurationOfDishModel> DishConfigurations { get; set; } = new List<ConfigurationOfDishModel>();
        public List<long> BundleIds { get; set; } = new List<long>();
        public string TagsLabel { get; set; }
        public string AdditionsLabel { get; set; }
        public string BundleLabel { get; set; }

        public string AdditionsIds { get; set; }

        public string ConfigurationIds { get; set; }
    }
}
