using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace SelneRix
{
    public class EmailValidatorBehavior : Behavior<Entry>
    {
        const string emailRegex = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            bool isValid = Regex.IsMatch(e.NewTextValue ?? "", emailRegex, RegexOptions.IgnoreCase);
            ((Entry)sender).TextColor = isValid ? Color.Default : Color.Red;
        }
    }
}
