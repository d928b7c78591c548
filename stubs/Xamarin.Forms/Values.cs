// Stand-in for Xamarin.Forms (not served here): value types, Device, DependencyService and the
// string conversions that XAML attributes and bindings use.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public readonly record struct Color(double R, double G, double B, double A)
    {
        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static readonly Color Black = FromHex("#000000");
        public static readonly Color White = FromHex("#FFFFFF");
        public static readonly Color Red = FromHex("#FF0000");
        public static readonly Color Green = FromHex("#008000");
        public static readonly Color Blue = FromHex("#0000FF");
        public static readonly Color Gray = FromHex("#808080");
        public static readonly Color Yellow = FromHex("#FFFF00");
        public static readonly Color PaleVioletRed = FromHex("#DB7093");

        public static Color FromHex(string hex)
        {
            // Reads the low six hex digits as RGB with alpha 1, so an #AARRGGBB value loses its
            // alpha and #F00 gives R 0, G 15/255, B 0; Xamarin.Forms reads #RGB, #ARGB and
            // #AARRGGBB forms.
            var v = uint.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
            return new Color(((v >> 16) & 255) / 255.0, ((v >> 8) & 255) / 255.0, (v & 255) / 255.0, 1);
        }
    }

    public readonly record struct Thickness(double Left, double Top, double Right, double Bottom)
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public readonly record struct LayoutOptions(LayoutAlignment Alignment, bool Expands)
    {
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public readonly record struct GridLength(double Value, GridUnitType GridUnitType);

    public readonly record struct Font(double FontSize);

    [Flags]
    public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }

    public enum TextAlignment { Start, Center, End }

    public enum NamedSize { Default = 14, Micro = 10, Small = 12, Medium = 16, Large = 20 }

    public class Keyboard
    {
        public static readonly Keyboard Default = new Keyboard();
        public static readonly Keyboard Text = new Keyboard();
        public static readonly Keyboard Email = new Keyboard();
        public static readonly Keyboard Telephone = new Keyboard();
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string WinPhone = "WinPhone";
        public const string UWP = "UWP";

        // The stand-in platform is neither phone system.
        public static string RuntimePlatform { get; set; } = "Console";

        /// <summary>
        /// Only reports the address, where Xamarin.Forms hands it to the platform to open.
        /// </summary>
        public static void OpenUri(Uri uri) => Platform.Report("OPEN: " + uri);
        public static void BeginInvokeOnMainThread(Action action) => UiThread.Current.Post(_ => action(), null);
        public static void StartTimer(TimeSpan interval, Func<bool> callback) => UiThread.Current.AddTimer(interval, callback);
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor) { Implementor = implementor; }
        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly ConcurrentDictionary<Type, object> instances = new ConcurrentDictionary<Type, object>();

        public static T Get<T>() where T : class =>
            (T)instances.GetOrAdd(typeof(T), type =>
            {
                var implementor = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                    .Select(d => d.Implementor).FirstOrDefault(type.IsAssignableFrom);
                return implementor == null ? null : Activator.CreateInstance(implementor);
            });
    }

    // String conversions of XAML attributes and binding values.
    public static class XamlConvert
    {
        public static object To(object value, Type target)
        {
            if (value == null) return target.IsValueType ? Activator.CreateInstance(target) : null;
            if (target.IsInstanceOfType(value)) return value;
            if (target == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (!(value is string s)) return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            s = s.Trim();
            if (target.IsEnum) return Enum.Parse(target, s, true);
            if (target == typeof(bool)) return bool.Parse(s);
            if (target == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
            if (target == typeof(double))
                return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : (double)(int)Enum.Parse<NamedSize>(s);
            if (target == typeof(Font)) return new Font((double)To(s, typeof(double)));
            if (target == typeof(Color))
                return s.StartsWith("#") ? Color.FromHex(s) : typeof(Color).GetField(s).GetValue(null);
            if (target == typeof(LayoutOptions) || target == typeof(Keyboard))
                return target.GetField(s).GetValue(null);
            if (target == typeof(Thickness))
            {
                var n = s.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (target == typeof(GridLength))
            {
                if (s == "Auto") return new GridLength(1, GridUnitType.Auto);
                if (s.EndsWith("*")) return new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(s, CultureInfo.InvariantCulture), GridUnitType.Absolute);
            }
            if (target == typeof(ImageSource)) return ToImageSource(s);
            if (target == typeof(WebViewSource)) return (WebViewSource)s;
            if (target == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            if (target == typeof(Uri)) return new Uri(s);
            throw new InvalidOperationException($"No conversion from \"{s}\" to {target.Name}");
        }

        internal static ImageSource ToImageSource(string source) =>
            Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file"
                ? new UriImageSource { Uri = uri }
                : new FileImageSource { File = source };
    }
}
