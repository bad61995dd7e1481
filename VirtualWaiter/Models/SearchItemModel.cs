using Xamarin.Essentials;

namespace VirtualWaiter.Models
{
    /// <summary>
    /// A place offered on the search page, with the flags that pick its icons.
    /// </summary>
    public class SearchItemModel
    {
        public string Name { get; set; }
        public Placemark Placemark { get; set; }
        public bool IsRecent { get; set; }
        public bool IsSearched { get; set; }
        public bool IsTrashVisible { get; set; }
    }
}
