// Stand-in for the phone's Silverlight runtime (System.Windows.dll): the application, the element
// tree with its bindings, the controls, navigation and message boxes that the app and its XAML use.
// Not the real runtime: only those members, doing their work in plain .NET.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs { }

    public abstract class DependencyObject
    {
        internal DependencyObject Owner;
        internal readonly List<object> Kids = new List<object>();
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        internal readonly Dictionary<string, PathBinding> Bindings = new Dictionary<string, PathBinding>();

        // The DataContext set here, else the one inherited from the parent.
        internal object Context => Values.TryGetValue("DataContext", out object value) ? value : Owner?.Context;

        // A bound property is read from its source each time.
        internal object Get(string property)
        {
            if (Bindings.TryGetValue(property, out PathBinding binding)) return binding.Read(Context);
            return Values.TryGetValue(property, out object value) ? value : null;
        }

        // A TwoWay binding writes back to its source; a local value replaces any other binding.
        internal void Set(string property, object value)
        {
            if (Bindings.TryGetValue(property, out PathBinding binding) && binding.TwoWay)
            {
                binding.Write(Context, value);
                return;
            }
            Bindings.Remove(property);
            Values[property] = value;
        }

        internal void Add(object kid)
        {
            Kids.Add(kid);
            if (kid is DependencyObject element) element.Owner = this;
        }

        internal IEnumerable<object> Tree()
        {
            yield return this;
            foreach (object kid in Kids)
                foreach (object o in kid is DependencyObject element ? element.Tree() : new[] { kid }) yield return o;
        }
    }

    internal sealed record PathBinding(string Path, bool TwoWay)
    {
        private string[] Steps => Path.Split('.', StringSplitOptions.RemoveEmptyEntries);

        internal object Read(object source)
        {
            foreach (string step in Steps) source = source?.GetType().GetProperty(step).GetValue(source);
            return source;
        }

        internal void Write(object source, object value)
        {
            foreach (string step in Steps.SkipLast(1)) source = source.GetType().GetProperty(step).GetValue(source);
            source.GetType().GetProperty(Steps.Last()).SetValue(source, value);
        }
    }

    public abstract class UIElement : DependencyObject
    {
        public event RoutedEventHandler LostFocus;

        internal void OnLostFocus() => LostFocus?.Invoke(this, new RoutedEventArgs());
    }

    public abstract class FrameworkElement : UIElement
    {
        public string Name { get; set; }

        public object DataContext { get => Context; set => Values["DataContext"] = value; }

        public event RoutedEventHandler Loaded;

        internal void OnLoaded() => Loaded?.Invoke(this, new RoutedEventArgs());

        public object FindName(string name) => Tree().OfType<FrameworkElement>().FirstOrDefault(e => e.Name == name);
    }

    // Keeps its XAML; each item of a list gets its own element tree from it.
    public sealed class DataTemplate : DependencyObject
    {
        internal XElement Xaml;
        internal object Root;

        internal FrameworkElement Create(object item, DependencyObject owner)
        {
            var element = (FrameworkElement)XamlLoader.Build(Xaml, Root);
            element.Owner = owner;
            element.DataContext = item;
            return element;
        }
    }

    public class Application
    {
        public Application() { Current = this; }

        public static Application Current { get; private set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public UIElement RootVisual { get; set; }

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal void OnUnhandledException(Exception e) => UnhandledException?.Invoke(this, new ApplicationUnhandledExceptionEventArgs(e, false));

        // resourceLocator: /ASSEMBLY;component/FILE.xaml, an embedded resource of that assembly.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            XamlLoader.Build(XamlLoader.Read(Assembly.Load(parts[0]).GetManifestResourceStream(parts[1])), component, component);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2 }

    // Shown on the device's screen; an OK/Cancel box takes the device's next line, ok or cancel.
    public static class MessageBox
    {
        internal static TextReader Input = Console.In;
        internal static TextWriter Output = Console.Out;

        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, "", MessageBoxButton.OK);

        /// <summary>
        /// On the phone the box is modal and Show returns once the user closes it; here an OK box
        /// returns OK at once, and an OK/Cancel box reads one line where anything but ok, end of
        /// input included, counts as Cancel.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Output.WriteLine("[MessageBox] " + caption + " " + messageBoxText + (button == MessageBoxButton.OKCancel ? " (ok/cancel)" : ""));
            if (button == MessageBoxButton.OK) return MessageBoxResult.OK;
            return Input.ReadLine()?.Trim() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}

namespace System.Windows.Interop
{
    public sealed class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public sealed class Settings
    {
        /// <summary>
        /// Setting this shows nothing here; on the phone it turns on the on-screen frame-rate
        /// counters.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        /// <summary>
        /// This moves no focus and always returns true, unlike Silverlight, where Focus returns
        /// false when the control cannot take focus.
        /// </summary>
        public bool Focus() => true;
    }

    public class ContentControl : Control
    {
        public object Content { get => Get("Content"); set => Set("Content", value); }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void OnClick() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get => Get("Text")?.ToString() ?? ""; set => Set("Text", value); }
    }

    public class TextBox : Control
    {
        public string Text { get => Get("Text")?.ToString() ?? ""; set => Set("Text", value); }
    }

    public class StackPanel : FrameworkElement { }

    public class ItemsControl : Control
    {
        public IEnumerable ItemsSource { get => (IEnumerable)Get("ItemsSource"); set => Set("ItemsSource", value); }

        public DataTemplate ItemTemplate { get; set; }

        internal List<object> Items => ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        internal FrameworkElement ItemTree(int index) => ItemTemplate.Create(Items[index], this);
    }

    public class ListBox : ItemsControl { }

    public class Page : FrameworkElement
    {
        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }
    }

    // Navigate shows the page whose XAML the path names, in the application's assembly.
    public class Frame : ContentControl
    {
        private readonly Stack<Page> backStack = new Stack<Page>();

        public event NavigatedEventHandler Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        public bool CanGoBack => backStack.Count > 0;

        /// <summary>
        /// Here navigation finishes before this returns, with the page created, shown and loaded,
        /// while Silverlight's Frame.Navigate only starts it and completes it later.
        /// </summary>
        public bool Navigate(Uri source)
        {
            string[] parts = source.OriginalString.Split('?', 2);
            Assembly app = Application.Current.GetType().Assembly;
            Stream xaml = app.GetManifestResourceStream(parts[0].TrimStart('/'));
            if (xaml == null)
            {
                var failed = new NavigationFailedEventArgs(new InvalidOperationException("No XAML was found at the location '" + parts[0] + "'."));
                NavigationFailed?.Invoke(this, failed);
                if (!failed.Handled) throw failed.Exception;
                return false;
            }
            var page = (Page)Activator.CreateInstance(app.GetType((string)XamlLoader.Read(xaml).Attribute(XamlLoader.X + "Class")));
            var query = new Dictionary<string, string>();
            foreach (string pair in parts.Skip(1).SelectMany(q => q.Split('&')))
            {
                string[] keyValue = pair.Split('=', 2);
                query[Uri.UnescapeDataString(keyValue[0])] = Uri.UnescapeDataString(keyValue.ElementAtOrDefault(1) ?? "");
            }
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(query);
            if (Content is Page current) backStack.Push(current);
            Show(page);
            return true;
        }

        public void GoBack() => Show(backStack.Pop());

        private void Show(Page page)
        {
            Content = page;
            Navigated?.Invoke(this, new NavigationEventArgs());
            page.OnLoaded();
        }
    }
}

namespace System.Windows.Navigation
{
    public sealed class NavigationService
    {
        private readonly Frame frame;

        internal NavigationService(Frame frame) { this.frame = frame; }

        public bool CanGoBack => frame.CanGoBack;

        public bool Navigate(Uri source) => frame.Navigate(source);

        public void GoBack() => frame.GoBack();
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString) { QueryString = queryString; }

        public IDictionary<string, string> QueryString { get; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    /// <summary>
    /// This carries no Uri or Content, unlike Silverlight's NavigationEventArgs, whose handlers can
    /// read both.
    /// </summary>
    public class NavigationEventArgs : EventArgs { }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Exception exception) { Exception = exception; }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }
}
