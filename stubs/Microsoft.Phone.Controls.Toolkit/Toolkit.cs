// Stand-in for Microsoft.Phone.Controls.Toolkit.dll: the frame, pickers, gesture listener and
// context menu that the app and its XAML use. Not the real toolkit.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class TransitionFrame : PhoneApplicationFrame { }

    // The first item is selected until another is picked.
    public class ListPicker : ItemsControl
    {
        public int SelectedIndex { get; set; }

        public object SelectedItem
        {
            get => SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null;
            set
            {
                int index = Items.IndexOf(value);
                if (index < 0) throw new InvalidOperationException("SelectedItem must always be set to a valid value.");
                SelectedIndex = index;
            }
        }
    }

    public class DatePicker : Control
    {
        public DatePicker() { Value = DateTime.Now; }

        public DateTime? Value { get => (DateTime?)Get("Value"); set => Set("Value", value); }
    }

    public class GestureEventArgs : EventArgs { }

    // Tap's sender is the element that the listener is attached to.
    public class GestureListener : DependencyObject
    {
        public event EventHandler<GestureEventArgs> Tap;

        internal void OnTap() => Tap?.Invoke(Owner, new GestureEventArgs());
    }

    public class ContextMenu : Control { }

    public class MenuItem : Control
    {
        public object Header { get; set; }

        public event RoutedEventHandler Click;

        internal void OnClick() => Click?.Invoke(this, new RoutedEventArgs());
    }
}
