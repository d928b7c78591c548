using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace SelneRix
{
    public class WebsiteValidatorBehavior : Behavior<Entry>
    {
        const string websiteRegex = @"^(https?://)?([\w-]+\.)+[\w-]+(/\S*)?$";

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
            bool isValid = Regex.IsMatch(e.NewTextValue ?? "", websiteRegex, RegexOptions.IgnoreCase);
            ((Entry)sender).TextColor = isValid ? Color.Default : Color.Red;
        }
    }
}
