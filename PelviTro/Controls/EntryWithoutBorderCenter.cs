/*
 * Subclass of EntryWithoutBorder that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class EntryWithoutBorderCenter : EntryWithoutBorder
    {
        public EntryWithoutBorderCenter()
        {
        }
    }
}
