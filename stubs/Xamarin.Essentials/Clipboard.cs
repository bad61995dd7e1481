// Stand-in for the Xamarin.Essentials package: the clipboard, which shows what is copied on standard output.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            Console.WriteLine("clipboard: " + text);
            return Task.CompletedTask;
        }
    }
}
