// Stand-in for Microsoft.Phone.dll of the Windows Phone 8 SDK: the page, the frame, the lifetime
// service and the application bar that the app and its XAML use. Not the real SDK.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }
    }

    public class PhoneApplicationFrame : Frame { }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs { }

    public class DeactivatedEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }

    // The device raises the four lifetime events.
    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>
        /// Device calls these internal raisers, and nothing else fires the four events, whereas the
        /// real service raises them as the system launches, deactivates, reactivates and closes the
        /// app.
        /// </summary>
        internal void OnLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());

        internal void OnActivated() => Activated?.Invoke(this, new ActivatedEventArgs());

        internal void OnDeactivated() => Deactivated?.Invoke(this, new DeactivatedEventArgs());

        internal void OnClosing() => Closing?.Invoke(this, new ClosingEventArgs());
    }

    public interface IApplicationBar
    {
        IList Buttons { get; }

        IList MenuItems { get; }
    }

    // Its XAML children are its buttons.
    public class ApplicationBar : DependencyObject, IApplicationBar
    {
        public IList Buttons => Kids;

        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        public event EventHandler Click;

        internal void OnClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem { }
}
