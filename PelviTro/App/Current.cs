/*
 * Shares one ResourceDictionary, which stays empty until Init replaces it; other code, such as the
 * time picker, reads keys like ErrorBackgroundColor from it.
 */
using Xamarin.Forms;

namespace PelviTro.App
{
    public static class Current
    {
        internal static ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public static void Init(ResourceDictionary resourceDictionary)
        {
            Resources = resourceDictionary;
        }
    }
}
