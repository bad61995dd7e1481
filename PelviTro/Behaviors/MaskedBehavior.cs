/*
 * Formats an Entry's text as the user types by inserting the Mask's literal characters (every mask
 * character other than 'X') at their positions. The handler is hooked to TextChanged when the
 * behavior is attached and unhooked when it is detached.
 */
using System;
using Xamarin.Forms;

namespace PelviTro.Behaviors
{
    public class MaskedBehavior : Behavior<Entry>
    {
        public string Mask { get; set; } = "";
        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = sender as Entry;
            var text = entry.Text;
            // Cleared or reset text (null or empty) has no typed character to mask.
            if (String.IsNullOrEmpty(text))
                return;
            // Once the text fills the whole mask, MaxLength stops further typing; nothing here
            // resets it later.
            if (!String.IsNullOrWhiteSpace(Mask))
                if (text.Length == Mask.Length)
                    entry.MaxLength = Mask.Length;
            // Deletions insert nothing, so backspacing over a separator leaves it removed.
            if (args.OldTextValue != null && args.OldTextValue.Length > args.NewTextValue.Length) {
            }
            else
            {
                // Checks the mask at the position of the last typed character: with mask "XX/XX"
                // and text "123", Mask[2] is '/', giving "12/3"; Mask[3] is then 'X', so nothing
                // more is inserted.
                for (int i = Mask.Length; i >= text.Length; i--)
                {
                    if (Mask[text.Length - 1] == 'X')
                    {
                        continue;
                    }
                    text = text.Insert(text.Length - 1, Mask[text.Length - 1].ToString());
                }
            }
            entry.Text = text;
        }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }
    }
}
