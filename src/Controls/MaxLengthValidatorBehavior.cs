/*
 * Trims an entry's text to MaxLength characters after each change, so longer input is cut at its
 * end.
 */
using Xamarin.Forms;

namespace SelneRix
{
    public class MaxLengthValidatorBehavior : Behavior<Entry>
    {
        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(bindable);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (entry.Text != null && entry.Text.Length > MaxLength)
            {
                // Setting Text raises TextChanged again, and that pass leaves the trimmed text
                // alone.
                entry.Text = entry.Text.Substring(0, MaxLength);
            }
        }
    }
}
