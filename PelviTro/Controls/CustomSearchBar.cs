/*
 * A SearchBar with a Compare method for filtering strings against its text.
 */
using System;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class CustomSearchBar : SearchBar
    {
        /// <summary>
        /// Blank or whitespace Text matches every source. Otherwise this is a case-sensitive
        /// substring test, so "ab" matches "cab" but not "CAB".
        /// </summary>
        public bool Compare(string source) => string.IsNullOrWhiteSpace(Text) || source.Contains(Text);

        public CustomSearchBar() : base()
        {

        }
    }
}
