using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace SelneRix
{
    // Colours the entry red while its text is not a valid address of the kind the pattern describes.
    public abstract class AddressValidatorBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Matched case-insensitively against the whole text, so each pattern must carry its own ^
        /// and $ anchors.
        /// </summary>
        protected abstract string Pattern { get; }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(bindable);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            // Null text is tested as empty; both patterns reject empty, so a cleared entry turns
            // red.
            bool isValid = Regex.IsMatch(e.NewTextValue ?? "", Pattern, RegexOptions.IgnoreCase);
            ((Entry)sender).TextColor = isValid ? Color.Default : Color.Red;
        }
    }
}
