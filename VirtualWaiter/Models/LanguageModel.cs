/*
 * Data holder for a language option: short name, URL and checked flag.
 */
namespace VirtualWaiter.Models
{
    public class LanguageModel
    {
        public string ShortName { get; set; }
        public string Url { get; set; }
        public bool IsChecked { get; set; }
    }

}
