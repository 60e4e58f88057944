// Stand-in for the Xamarin.Forms package (4.x API), which NuGet here does not serve: only the types and members
// that src/ uses, as plain objects with no layout or drawing. The host (stubs/Host) shows them as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public interface IGestureRecognizer { }

    public class Element
    {
        object _bindingContext;
        bool _hasBindingContext;
        internal readonly List<KeyValuePair<PropertyInfo, string>> Bindings = new List<KeyValuePair<PropertyInfo, string>>();

        public Element Parent { get; internal set; }
        public string ClassId { get; set; }
        public string StyleId { get; set; }
        // Attached properties (Grid.Row, NavigationPage.TitleView, ...), by "Owner.Property".
        public IDictionary<string, object> AttachedProperties { get; } = new Dictionary<string, object>();
        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        public object BindingContext
        {
            get => _hasBindingContext ? _bindingContext : Parent?.BindingContext;
            set { _bindingContext = value; _hasBindingContext = true; ApplyBindings(); }
        }

        /// <summary>
        /// Bindings here copy each named property from the context once, when the context is set or
        /// the element is adopted; Xamarin.Forms bindings follow paths and update on
        /// PropertyChanged, which this stub never listens to.
        /// </summary>
        internal void ApplyBindings()
        {
            var context = BindingContext;
            foreach (var binding in Bindings)
            {
                var source = context?.GetType().GetProperty(binding.Value);
                if (source != null)
                    binding.Key.SetValue(this, source.GetValue(context));
            }
            foreach (var child in LogicalChildren.Where(c => !c._hasBindingContext))
                child.ApplyBindings();
        }

        internal T Adopt<T>(T child) where T : Element
        {
            if (child != null)
            {
                child.Parent = this;
                child.ApplyBindings();
            }
            return child;
        }
    }

    public class ElementCollection<T> : Collection<T> where T : Element
    {
        readonly Element _owner;
        public ElementCollection(Element owner) { _owner = owner; }
        /// <summary>
        /// Adding an item adopts it, but removing it leaves its Parent set, whereas Xamarin.Forms
        /// clears the Parent of a removed child.
        /// </summary>
        protected override void InsertItem(int index, T item) { base.InsertItem(index, _owner.Adopt(item)); }
        protected override void SetItem(int index, T item) { base.SetItem(index, _owner.Adopt(item)); }
    }

    public class VisualElement : Element
    {
        public double Opacity { get; set; } = 1;
        public bool IsVisible { get; set; } = true;
        public double Rotation { get; set; }
        public double Scale { get; set; } = 1;
        public double TranslationX { get; set; }
        public double TranslationY { get; set; }
        public Color BackgroundColor { get; set; }
        public double WidthRequest { get; set; } = -1;
        public double HeightRequest { get; set; } = -1;
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
    }

    public class View : VisualElement
    {
        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    }

    public class TapGestureRecognizer : IGestureRecognizer
    {
        public event EventHandler Tapped;
        public void SendTapped(View sender) { Tapped?.Invoke(sender, EventArgs.Empty); }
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
        public override IEnumerable<Element> LogicalChildren => Children;
    }

    public enum StackOrientation { Vertical, Horizontal }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public class AbsoluteLayout : Layout<View> { }

    public class RelativeLayout : Layout<View> { }

    public class Grid : Layout<View>
    {
        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public double RowSpacing { get; set; } = 6;
        public static void SetRow(Element view, int row) { view.AttachedProperties["Grid.Row"] = row; }
    }

    public class RowDefinition { public GridLength Height { get; set; } = GridLength.Star; }

    public class ColumnDefinition { public GridLength Width { get; set; } = GridLength.Star; }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        View _content;
        public View Content { get => _content; set => _content = Adopt(value); }
        public override IEnumerable<Element> LogicalChildren => _content == null ? base.LogicalChildren : new[] { _content };
    }

    /// <summary>
    /// Padding stays zero here, while a Xamarin.Forms Frame defaults to 20.
    /// </summary>
    public class Frame : ContentView { }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        View _content;
        public View Content { get => _content; set => _content = Adopt(value); }
        public override IEnumerable<Element> LogicalChildren => _content == null ? base.LogicalChildren : new[] { _content };
    }

    public enum TextAlignment { Start, Center, End }

    [Flags]
    public enum FontAttributes { None = 0, Bold = 1 }

    public class Label : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public string FontFamily { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public string FontFamily { get; set; }
        public ICommand Command { get; set; }
        public event EventHandler Clicked;
        public void SendClicked()
        {
            Command?.Execute(null);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Entry : View
    {
        public string Text { get; set; }
        public string Placeholder { get; set; }
        public string FontFamily { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
    }

    public class Picker : View
    {
        int _selectedIndex = -1;
        public string Title { get; set; }
        public Color TitleColor { get; set; }
        public IList<string> Items { get; } = new List<string>();
        public event EventHandler SelectedIndexChanged;
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                // There is no clamping here: Xamarin.Forms coerces the index into
                // -1..Items.Count-1, so setting 5 on a 2-item picker gives 1 there but 5 here.
                if (_selectedIndex == value)
                    return;
                _selectedIndex = value;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class CheckBox : View
    {
        public bool IsChecked { get; set; }
        public Color Color { get; set; }
    }

    public enum Aspect { AspectFit, AspectFill }

    public class Image : View
    {
        public ImageSource Source { get; set; }
        public Aspect Aspect { get; set; }
    }

    public class ImageSource
    {
        public string File { get; set; }
        /// <summary>
        /// Every string becomes a file source here; Xamarin.Forms turns an absolute non-file URI
        /// into a UriImageSource.
        /// </summary>
        public static implicit operator ImageSource(string file) => file == null ? null : new ImageSource { File = file };
        public override string ToString() => File;
    }

    public class Easing
    {
        public static readonly Easing Linear = new Easing();
    }

    public static class ViewExtensions
    {
        // Animations have no frames here: the end value is set, and the animation ends after its length.
        static async Task<bool> Animate(uint length, Action end)
        {
            end();
            await Task.Delay((int)length);
            // Easing is ignored and the result is always true, a value Xamarin.Forms gives only
            // for a cancelled animation; a completed one returns false there.
            return true;
        }

        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) => Animate(length, () => view.Rotation = rotation);
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) => Animate(length, () => view.Scale = scale);
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) => Animate(length, () => view.Opacity = opacity);
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null) => Animate(length, () => { view.TranslationX = x; view.TranslationY = y; });
    }

    public class Page : VisualElement
    {
        public string Title { get; set; }
        public INavigation Navigation { get; } = new NavigationProxy();

        /// <summary>
        /// Xamarin.Forms pages also get OnDisappearing; this stub has no disappearing call, so a
        /// covered or replaced page is never told.
        /// </summary>
        protected virtual void OnAppearing() { }
        protected virtual bool OnBackButtonPressed() => false;
        public virtual void SendAppearing() { OnAppearing(); }
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var alert = new AlertArguments(title, message, accept, cancel);
            AlertArguments.Open.Add(alert);
            return alert.Result.Task;
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View _content;
        public View Content { get => _content; set => _content = Adopt(value); }
        public override IEnumerable<Element> LogicalChildren => _content == null ? base.LogicalChildren : new[] { _content };
    }

    public class NavigationPage : Page
    {
        public NavigationPage(Page root) { CurrentPage = Adopt(root); }
        /// <summary>
        /// This is always the root, because the stub has no PushAsync; in Xamarin.Forms CurrentPage
        /// follows pushes and pops.
        /// </summary>
        public Page CurrentPage { get; }
        public override IEnumerable<Element> LogicalChildren => new[] { CurrentPage };
        public override void SendAppearing() { CurrentPage.SendAppearing(); }
        public static void SetTitleView(Element page, View view) { page.AttachedProperties["NavigationPage.TitleView"] = view; }
    }

    public class MasterDetailPage : Page
    {
        Page _master, _detail;
        public bool IsPresented { get; set; }
        public Page Master { get => _master; set => _master = Adopt(value); }

        public Page Detail
        {
            get => _detail;
            // Xamarin.Forms rejects setting Detail to null once a detail is set; this setter has
            // no such check.
            set
            {
                _detail = Adopt(value);
                if (Application.Current?.MainPage == this)
                    _detail.SendAppearing();
            }
        }

        public override IEnumerable<Element> LogicalChildren => new[] { _master, _detail }.Where(p => p != null);
        public override void SendAppearing() { _detail?.SendAppearing(); }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    // Every page's Navigation works on the application's one modal stack, as on the device.
    class NavigationProxy : INavigation
    {
        static List<Page> Stack => Application.Current.Modals;
        public IReadOnlyList<Page> ModalStack => Stack;

        public Task PushModalAsync(Page page)
        {
            Stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            var page = Stack.LastOrDefault();
            if (page != null)
            {
                Stack.Remove(page);
                (Stack.LastOrDefault() ?? Application.Current.MainPage)?.SendAppearing();
            }
            return Task.FromResult(page);
        }
    }

    public class Application : Element
    {
        Page _mainPage;
        internal readonly List<Page> Modals = new List<Page>();
        internal static SynchronizationContext MainThread;

        public Application()
        {
            Current = this;
            MainThread = SynchronizationContext.Current;
        }

        public static Application Current { get; set; }
        /// <summary>
        /// Properties are kept only in memory here; Xamarin.Forms loads them from storage and saves
        /// them when the app sleeps or SavePropertiesAsync runs.
        /// </summary>
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                Modals.Clear();
                _mainPage = Adopt(value);
                _mainPage.SendAppearing();
            }
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
    }

    public static class Device
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Application.MainThread == null)
                action();
            else
                Application.MainThread.Post(_ => action(), null);
        }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> Implementations = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class
        {
            foreach (var type in typeof(T).GetInterfaces().Append(typeof(T)))
                Implementations[type] = typeof(T);
        }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T { Implementations[typeof(T)] = typeof(TImpl); }

        public static T Resolve<T>() where T : class
        {
            if (!Implementations.TryGetValue(typeof(T), out var implementation))
                return null;
            if (!Instances.TryGetValue(implementation, out var instance))
                Instances[implementation] = instance = Activator.CreateInstance(implementation);
            return (T)instance;
        }
    }

    /// <summary>
    /// Setters are only stored here: nothing applies a Style to elements, while Xamarin.Forms sets
    /// them on each targeted element.
    /// </summary>
    [ContentProperty("Setters")]
    public class Style
    {
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    [ContentProperty("Value")]
    public class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();

        /// <summary>
        /// A repeated key overwrites the old value here; Xamarin.Forms Add throws ArgumentException
        /// for a key that is already present.
        /// </summary>
        public void Add(string key, object value) { _values[key] = value; }
        public void Add(Style implicitStyle) { _values[implicitStyle.TargetType.FullName] = implicitStyle; }

        public bool TryGetValue(string key, out object value)
        {
            if (_values.TryGetValue(key, out value))
                return true;
            foreach (var merged in MergedDictionaries)
                if (merged.TryGetValue(key, out value))
                    return true;
            return false;
        }

        public object this[string key]
        {
            get => TryGetValue(key, out var value) ? value : throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            set => _values[key] = value;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// There is no Color.Default here, and an unset Color is all zeros; Xamarin.Forms marks unset
    /// colors with Color.Default, whose parts are -1.
    /// </summary>
    public struct Color
    {
        public Color(double r, double g, double b, double a = 1) { R = r; G = g; B = b; A = a; }
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public static readonly Color White = new Color(1, 1, 1);
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color Green = FromHex("#008000");

        // "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB"
        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            if (hex.Length <= 4)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            // Bad input throws here through uint.Parse; Xamarin.Forms returns Color.Default for
            // digit counts other than 3, 4, 6 or 8.
            uint value = uint.Parse(hex, NumberStyles.HexNumber);
            double Part(int shift) => ((value >> shift) & 0xFF) / 255.0;
            return new Color(Part(16), Part(8), Part(0), hex.Length == 8 ? Part(24) : 1);
        }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public static implicit operator Thickness(double uniform) => new Thickness(uniform);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
    }
}

namespace Xamarin.Forms.Internals
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }

    // An alert that a page shows; the host answers it.
    public class AlertArguments
    {
        public static readonly List<AlertArguments> Open = new List<AlertArguments>();

        public AlertArguments(string title, string message, string accept, string cancel)
        {
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
        }

        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        public TaskCompletionSource<bool> Result { get; } = new TaskCompletionSource<bool>();

        public void SetResult(bool accepted)
        {
            Open.Remove(this);
            Result.TrySetResult(accepted);
        }
    }
}
