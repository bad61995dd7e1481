/*
 * Entry subclass whose only addition is AddMask, which attaches a new MaskedBehavior carrying the
 * given mask.
 */
using Xamarin.Forms;
using PelviTro.Behaviors;

namespace PelviTro.Controls
{
    public class EntryWithoutBorder : Entry
    {
        public EntryWithoutBorder()
        {
        }

        public void AddMask(string mask)
        {
            Behaviors.Add(new MaskedBehavior { Mask = mask });
        }
    }
}
