// Stand-in for the phone itself: its screen and touch. Prints the current page and reads one
// command a line from the input (the README lists them). Not part of any SDK.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Stubs
{
    public static class Device
    {
        // Runs the app until the input ends, Back leaves the first page, or a handler throws.
        public static void Run(Application app, PhoneApplicationFrame frame, TextReader input, TextWriter output)
        {
            MessageBox.Input = input;
            MessageBox.Output = output;
            PhoneApplicationService service = PhoneApplicationService.Current;
            service.OnLaunching();
            while (true)
            {
                Print(frame, output);
                string line = input.ReadLine();
                if (line == null) break;
                try
                {
                    if (!Do(frame, service, line.Trim().Split(' '))) return;
                }
                catch (NotOnScreen e)
                {
                    output.WriteLine("? " + e.Message);
                }
                catch (Exception e)
                {
                    while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                    app.OnUnhandledException(e);
                    output.WriteLine("Unhandled exception, the app closes: " + e);
                    return;
                }
            }
            service.OnClosing();
        }

        private static bool Do(PhoneApplicationFrame frame, PhoneApplicationService service, string[] words)
        {
            var page = (PhoneApplicationPage)frame.Content;
            string rest(int from) => string.Join(" ", words.Skip(from));
            switch (words[0])
            {
                case "type":
                    var box = Named<TextBox>(page, words[1]);
                    box.Text = rest(2);
                    box.OnLostFocus();
                    break;
                case "pick":
                    Named<ListPicker>(page, words[1]).SelectedIndex = int.Parse(words[2]);
                    break;
                case "date":
                    Named<DatePicker>(page, words[1]).Value = DateTime.ParseExact(words[2], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    break;
                case "tap":
                    object target = (object)page.Tree().OfType<Button>().FirstOrDefault(b => b.Content?.ToString() == rest(1))
                        ?? page.ApplicationBar?.Buttons.Cast<object>().Concat(page.ApplicationBar.MenuItems.Cast<object>()).OfType<ApplicationBarMenuItem>().FirstOrDefault(b => b.Text == rest(1))
                        ?? throw new NotOnScreen("no button " + rest(1));
                    if (target is Button button) button.OnClick();
                    else ((ApplicationBarMenuItem)target).OnClick();
                    break;
                case "item":
                    Item(page, words).Tree().OfType<GestureListener>().First().OnTap();
                    break;
                case "hold":
                    (Item(page, words).Tree().OfType<MenuItem>().FirstOrDefault(m => m.Header?.ToString() == rest(3)) ?? throw new NotOnScreen("no menu item " + rest(3))).OnClick();
                    break;
                case "back":
                    if (!frame.CanGoBack)
                    {
                        service.OnClosing();
                        return false;
                    }
                    frame.GoBack();
                    break;
                case "switch":
                    service.OnDeactivated();
                    service.OnActivated();
                    break;
                default:
                    throw new NotOnScreen("unknown command " + words[0]);
            }
            return true;
        }

        private static T Named<T>(PhoneApplicationPage page, string name) where T : class =>
            page.FindName(name) as T ?? throw new NotOnScreen("no " + typeof(T).Name + " " + name);

        private static FrameworkElement Item(PhoneApplicationPage page, string[] words)
        {
            var list = Named<ItemsControl>(page, words[1]);
            int index = int.Parse(words[2]);
            if (index < 0 || index >= list.Items.Count) throw new NotOnScreen("no item " + index + " in " + words[1]);
            return list.ItemTree(index);
        }

        private static void Print(PhoneApplicationFrame frame, TextWriter output)
        {
            var page = (PhoneApplicationPage)frame.Content;
            output.WriteLine("==== " + page.GetType().Name);
            foreach (object element in page.Tree())
                switch (element)
                {
                    case TextBlock text:
                        output.WriteLine(text.Text);
                        break;
                    case TextBox box:
                        output.WriteLine(box.Name + ": [" + box.Text + "]");
                        break;
                    case Button button:
                        output.WriteLine("(" + button.Content + ")");
                        break;
                    case ListPicker picker:
                        output.WriteLine(picker.Name + ": <" + (picker.SelectedIndex < picker.Items.Count ? Show(picker, picker.SelectedIndex) : "") + ">");
                        break;
                    case DatePicker date:
                        output.WriteLine(date.Name + ": " + date.Value?.ToString("yyyy-MM-dd"));
                        break;
                    case ItemsControl list:
                        output.WriteLine(list.Name + ":");
                        for (int i = 0; i < list.Items.Count; i++) output.WriteLine("  " + i + ". " + Show(list, i));
                        break;
                }
            if (page.ApplicationBar != null)
                output.WriteLine(string.Join(" ", page.ApplicationBar.Buttons.Cast<ApplicationBarMenuItem>().Select(b => "[" + b.Text + "]"))
                    + " | " + string.Join(" ", page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().Select(m => m.Text)));
        }

        private static string Show(ItemsControl list, int index) => string.Join("  ", list.ItemTree(index).Tree().OfType<TextBlock>().Select(t => t.Text));

        private sealed class NotOnScreen : Exception
        {
            public NotOnScreen(string message) : base(message) { }
        }
    }
}
