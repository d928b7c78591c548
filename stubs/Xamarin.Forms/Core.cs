// Stand-in for Xamarin.Forms (not served here): the element tree, its values, bindings, events and pages
// that the app calls. Nothing is drawn; the stand-in platform (Platform.cs) shows the tree as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public abstract class BindingBase { }

    public class Binding : BindingBase
    {
        public Binding(string path = ".") { Path = string.IsNullOrWhiteSpace(path) ? "." : path.Trim(); }
        public string Path { get; }

        internal object Evaluate(object source)
        {
            if (Path == ".") return source;
            foreach (var part in Path.Split('.'))
            {
                if (source == null) return null;
                source = source.GetType().GetProperty(part)?.GetValue(source);
            }
            return source;
        }
    }

    public class BindableObject
    {
        object bindingContext;
        readonly Dictionary<string, Binding> bindings = new Dictionary<string, Binding>();
        internal readonly Dictionary<string, object> Attached = new Dictionary<string, object>();

        public object BindingContext
        {
            get => bindingContext ?? (this as Element)?.Parent?.BindingContext;
            set { bindingContext = value; ApplyBindingsDeep(); }
        }

        internal bool HasOwnContext => bindingContext != null;

        /// <summary>
        /// Takes a CLR property name and sets that property by reflection, where Xamarin.Forms
        /// takes a BindableProperty; values are copied only when a binding is set or the context or
        /// parent changes, because nothing here listens to the source's PropertyChanged as
        /// Xamarin.Forms does.
        /// </summary>
        public void SetBinding(string property, Binding binding)
        {
            bindings[property] = binding;
            ApplyBindings();
        }

        void ApplyBindings()
        {
            var context = BindingContext;
            if (context == null) return;
            foreach (var pair in bindings)
            {
                var property = GetType().GetProperty(pair.Key);
                property.SetValue(this, XamlConvert.To(pair.Value.Evaluate(context), property.PropertyType));
            }
        }

        internal void ApplyBindingsDeep()
        {
            ApplyBindings();
            if (this is Element element)
                foreach (var child in element.Kids.ToList())
                    if (child != null && !child.HasOwnContext) child.ApplyBindingsDeep();
        }
    }

    public class Element : BindableObject
    {
        Element parent;
        public Element Parent
        {
            get => parent;
            set { parent = value; ApplyBindingsDeep(); }
        }

        public string StyleId { get; set; }

        internal virtual IEnumerable<Element> Kids => Enumerable.Empty<Element>();

        // Makes this element the parent of a child it now holds, and answers the child.
        protected T Adopt<T>(T child) where T : Element
        {
            if (child != null) child.Parent = this;
            return child;
        }

        internal Dictionary<string, object> NameScope;

        public T FindByName<T>(string name) where T : class
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.NameScope != null && e.NameScope.TryGetValue(name, out var found)) return found as T;
            return null;
        }
    }

    // A collection whose items get the owner as their parent when added.
    public class ElementCollection<T> : Collection<T> where T : Element
    {
        readonly Element owner;
        internal event Action Changed;
        public ElementCollection(Element owner) { this.owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); item.Parent = owner; Changed?.Invoke(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(); }
    }

    public class VisualElement : Element
    {
        public VisualElement() { Behaviors = new BehaviorCollection(this); }
        public bool IsVisible { get; set; } = true;
        public double HeightRequest { get; set; } = -1;
        public double WidthRequest { get; set; } = -1;
        public double Scale { get; set; } = 1;
        public Color BackgroundColor { get; set; } = Color.Default;
        public IList<Behavior> Behaviors { get; }
        /// <summary>
        /// Always answers true and moves no focus; Xamarin.Forms asks the platform and answers
        /// whether focus was taken.
        /// </summary>
        public bool Focus() => true;
    }

    public class View : VisualElement
    {
        public View() { GestureRecognizers = new ElementCollection<GestureRecognizer>(this); }
        public IList<GestureRecognizer> GestureRecognizers { get; }
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
        public Thickness Margin { get; set; }
    }

    public abstract class Layout : View
    {
        public Thickness Padding { get; set; }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout() { Children = new ElementCollection<T>(this); }
        public IList<T> Children { get; }
        internal override IEnumerable<Element> Kids => Children;
    }

    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public class Grid : Layout<View>
    {
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public double RowSpacing { get; set; } = 6;
        public double ColumnSpacing { get; set; } = 6;
        public static void SetRow(BindableObject view, int value) => view.Attached["Row"] = value;
        public static void SetColumn(BindableObject view, int value) => view.Attached["Column"] = value;
        public static void SetRowSpan(BindableObject view, int value) => view.Attached["RowSpan"] = value;
    }

    public class RowDefinition { public GridLength Height { get; set; } }
    public class ColumnDefinition { public GridLength Width { get; set; } }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        View content;
        public View Content
        {
            get => content;
            set => content = Adopt(value);
        }
        internal override IEnumerable<Element> Kids => new Element[] { content };
    }

    public class ScrollView : ContentView
    {
        public ScrollOrientation Orientation { get; set; }
    }

    public class Frame : ContentView { }

    public class BoxView : View
    {
        public Color Color { get; set; }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }
    }

    public class Label : View
    {
        public string Text { get; set; }
        public double FontSize { get; set; } = 14;
        public FontAttributes FontAttributes { get; set; }
        public string FontFamily { get; set; }
        public Font Font { get; set; }
        public Color TextColor { get; set; } = Color.Default;
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
        public TextAlignment XAlign { get => HorizontalTextAlignment; set => HorizontalTextAlignment = value; }
        public TextAlignment YAlign { get => VerticalTextAlignment; set => VerticalTextAlignment = value; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public abstract class InputView : View
    {
        string text;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public string Text
        {
            get => text;
            set
            {
                if (text == value) return;
                var old = text;
                text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs(old, value));
            }
        }
        public string Placeholder { get; set; }
        public Keyboard Keyboard { get; set; } = Keyboard.Default;
        public Color TextColor { get; set; } = Color.Default;
        public string FontFamily { get; set; }
        public double FontSize { get; set; } = 14;
    }

    public class Entry : InputView { }

    public class SearchBar : InputView
    {
        public event EventHandler SearchButtonPressed;
        public void OnSearchButtonPressed() => SearchButtonPressed?.Invoke(this, EventArgs.Empty);
    }

    public class Button : View
    {
        public string Text { get; set; }
        public string FontFamily { get; set; }
        public double FontSize { get; set; } = 14;
        public event EventHandler Clicked;
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public enum Aspect { AspectFit, AspectFill, Fill }

    public class Image : View
    {
        ImageSource source;
        public ImageSource Source
        {
            get => source;
            set => source = Adopt(value);
        }
        public Aspect Aspect { get; set; }
        internal override IEnumerable<Element> Kids => new Element[] { source };
    }

    public abstract class ImageSource : Element
    {
        public static implicit operator ImageSource(string source) => XamlConvert.ToImageSource(source);
    }

    public class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
    }

    public class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public bool CachingEnabled { get; set; } = true;
        public TimeSpan CacheValidity { get; set; }
        public override string ToString() => Uri?.ToString();
    }

    public abstract class WebViewSource
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
    }

    public class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; }
        public override string ToString() => Url;
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public string Html { get; set; }
        public string BaseUrl { get; set; }
        public override string ToString() => Html;
    }

    public class WebView : View
    {
        public WebViewSource Source { get; set; }
    }

    public class Picker : View
    {
        int selectedIndex = -1;
        IList itemsSource;
        public string Title { get; set; }
        public IList<string> Items { get; } = new List<string>();
        public BindingBase ItemDisplayBinding { get; set; }
        public event EventHandler SelectedIndexChanged;

        public IList ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                Items.Clear();
                if (value != null)
                    foreach (var item in value)
                        Items.Add((ItemDisplayBinding as Binding)?.Evaluate(item)?.ToString() ?? item?.ToString());
                SelectedIndex = -1;
            }
        }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                value = Math.Max(-1, Math.Min(value, Items.Count - 1));
                if (selectedIndex == value) return;
                selectedIndex = value;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object SelectedItem => selectedIndex < 0 ? null : itemsSource != null ? itemsSource[selectedIndex] : Items[selectedIndex];
    }

    public class DataTemplate
    {
        readonly Func<object> factory;
        public DataTemplate(Func<object> factory) { this.factory = factory; }
        public object CreateContent() => factory();
    }

    public abstract class Cell : Element { }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;
        public View View
        {
            get => view;
            set => view = Adopt(value);
        }
        internal override IEnumerable<Element> Kids => new Element[] { view };
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem) { SelectedItem = selectedItem; }
        public object SelectedItem { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item) { Group = group; Item = item; }
        public object Group { get; }
        public object Item { get; }
    }

    public class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item) { Item = item; }
        public object Item { get; }
    }

    public enum SeparatorVisibility { Default, None }
    public enum ListViewCachingStrategy { RetainElement, RecycleElement }

    public class ListView : View
    {
        IEnumerable itemsSource;
        object selectedItem;
        object header;
        List<Cell> rows;

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;

        public DataTemplate ItemTemplate { get; set; }
        public bool HasUnevenRows { get; set; }
        public SeparatorVisibility SeparatorVisibility { get; set; }
        public Color SeparatorColor { get; set; }
        public ListViewCachingStrategy CachingStrategy { get; set; }

        public object Header
        {
            get => header;
            set { header = value; if (value is Element e) e.Parent = this; }
        }

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                if (itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= OnCollectionChanged;
                itemsSource = value;
                if (value is INotifyCollectionChanged now) now.CollectionChanged += OnCollectionChanged;
                rows = null;
            }
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => rows = null;

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(selectedItem, value)) return;
                selectedItem = value;
                ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value));
            }
        }

        internal override IEnumerable<Element> Kids => new[] { header as Element };

        // The rows as the phone would show them: a cell made from the template for each item.
        public IReadOnlyList<Cell> Rows
        {
            get
            {
                if (rows == null)
                {
                    rows = new List<Cell>();
                    foreach (var item in itemsSource ?? new object[0])
                    {
                        var content = ItemTemplate?.CreateContent();
                        // With no template each item shows as a Label of its ToString inside a
                        // ViewCell, where Xamarin.Forms uses a TextCell.
                        var cell = content as Cell ?? new ViewCell { View = content as View ?? new Label { Text = item?.ToString() } };
                        cell.BindingContext = item;
                        cell.Parent = this;
                        rows.Add(cell);
                    }
                }
                return rows;
            }
        }

        /// <summary>
        /// Raises only ItemTapped and leaves SelectedItem as it was; tapping a row in Xamarin.Forms
        /// also selects it and raises ItemSelected.
        /// </summary>
        public void SendItemTapped(object item) => ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item));
        public void SendItemAppearing(object item) => ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item));
    }

    public abstract class GestureRecognizer : Element { }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public ICommand Command { get; set; }
        public event EventHandler Tapped;

        public void SendTapped(View view)
        {
            // Executes the command with a null parameter and without asking CanExecute, where
            // Xamarin.Forms checks CanExecute and passes CommandParameter; Tapped gets plain
            // EventArgs rather than TappedEventArgs.
            Command?.Execute(null);
            Tapped?.Invoke(view, EventArgs.Empty);
        }
    }

    public enum GestureStatus { Started, Running, Completed, Canceled }

    public class PinchGestureUpdatedEventArgs : EventArgs
    {
        public PinchGestureUpdatedEventArgs(GestureStatus status, double scale = 1) { Status = status; Scale = scale; }
        public GestureStatus Status { get; }
        public double Scale { get; }
    }

    public class PinchGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<PinchGestureUpdatedEventArgs> PinchUpdated;

        public void SendPinch(View view, double scale)
        {
            PinchUpdated?.Invoke(view, new PinchGestureUpdatedEventArgs(GestureStatus.Started));
            PinchUpdated?.Invoke(view, new PinchGestureUpdatedEventArgs(GestureStatus.Running, scale));
            PinchUpdated?.Invoke(view, new PinchGestureUpdatedEventArgs(GestureStatus.Completed));
        }
    }

    public abstract class Behavior : BindableObject
    {
        internal abstract void AttachTo(BindableObject bindable);
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        internal override void AttachTo(BindableObject bindable) => OnAttachedTo((T)bindable);
        protected virtual void OnAttachedTo(T bindable) { }
    }

    public class BehaviorCollection : Collection<Behavior>
    {
        readonly BindableObject owner;
        public BehaviorCollection(BindableObject owner) { this.owner = owner; }
        /// <summary>
        /// Adding attaches the behavior to the owner as Xamarin.Forms does, but removal is not
        /// overridden, so a removed behavior is never detached; Xamarin.Forms calls OnDetachingFrom
        /// then.
        /// </summary>
        protected override void InsertItem(int index, Behavior item) { base.InsertItem(index, item); item.AttachTo(owner); }
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        public Command(Action execute) { this.execute = _ => execute(); }
        /// <summary>
        /// Drops every handler, and CanExecute always answers true; the Xamarin.Forms Command can
        /// take a canExecute function and raises this event from ChangeCanExecute.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute(parameter);
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task PushModalAsync(Page page);
    }

    public class Page : VisualElement
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        // A page navigates through the nearest NavigationPage above it.
        public INavigation Navigation
        {
            get
            {
                for (Element e = this; e != null; e = e.Parent)
                    if (e is NavigationPage nav) return nav;
                // Falls back to the application's main page and can answer null, whereas in
                // Xamarin.Forms every page has a navigation object even outside a NavigationPage.
                return Application.Current?.MainPage as NavigationPage;
            }
        }

        public Task DisplayAlert(string title, string message, string cancel) => Platform.ShowAlert(title, message, null, cancel);
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => Platform.ShowAlert(title, message, accept, cancel);

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        // The page shown inside this one (a tab, a detail, the top of a stack), or null.
        internal virtual Page Shown => null;

        public void SendAppearing()
        {
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            Shown?.SendAppearing();
        }

        public void SendDisappearing()
        {
            Shown?.SendDisappearing();
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View content;
        public View Content
        {
            get => content;
            set => content = Adopt(value);
        }
        internal override IEnumerable<Element> Kids => new Element[] { content };
    }

    public class NavigationPage : Page, INavigation
    {
        readonly List<Page> stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { root.Parent = this; stack.Add(root); }

        public Page CurrentPage => stack.LastOrDefault();
        internal override Page Shown => CurrentPage;
        internal override IEnumerable<Element> Kids => stack;

        public Task PushAsync(Page page) => PushAsync(page, true);

        /// <summary>
        /// The animated flag is ignored: the old page disappears and the new one appears at once,
        /// and the returned task is already complete.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            CurrentPage?.SendDisappearing();
            page.Parent = this;
            stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Modal pages go onto the same stack as pushed pages, so PopAsync removes them;
        /// Xamarin.Forms keeps a separate modal stack that PopModalAsync pops.
        /// </summary>
        public Task PushModalAsync(Page page) => PushAsync(page);

        public Task<Page> PopAsync()
        {
            if (stack.Count < 2) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            stack.Remove(page);
            page.SendDisappearing();
            CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }
    }

    public class MasterDetailPage : Page
    {
        Page master, detail;
        public bool IsPresented { get; set; }

        public Page Master
        {
            get => master;
            set => master = Adopt(value);
        }

        public Page Detail
        {
            get => detail;
            set => detail = Adopt(value);
        }

        internal override Page Shown => detail;
        internal override IEnumerable<Element> Kids => new[] { master, detail };
    }

    [ContentProperty("Children")]
    public class TabbedPage : Page
    {
        Page currentPage;

        public TabbedPage()
        {
            var children = new ElementCollection<Page>(this);
            children.Changed += () =>
            {
                if (!Children.Contains(currentPage)) currentPage = Children.FirstOrDefault();
            };
            Children = children;
        }

        public IList<Page> Children { get; }
        public Color BarBackgroundColor { get; set; }
        internal override Page Shown => CurrentPage;
        internal override IEnumerable<Element> Kids => Children;

        public Page CurrentPage
        {
            get => currentPage;
            set
            {
                if (currentPage == value) return;
                currentPage?.SendDisappearing();
                currentPage = value;
                currentPage.SendAppearing();
            }
        }
    }

    public class Application : Element
    {
        Page mainPage;
        public Application() { Current = this; }
        public static Application Current { get; set; }

        public Page MainPage
        {
            get => mainPage;
            set => mainPage = Adopt(value);
        }
    }

    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }
}

namespace Xamarin.Forms.Xaml
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public class XamlCompilationAttribute : Attribute
    {
        /// <summary>
        /// The option is dropped and nothing here reads it; in Xamarin.Forms it chooses whether
        /// XAML is compiled.
        /// </summary>
        public XamlCompilationAttribute(XamlCompilationOptions options) { }
    }
}
