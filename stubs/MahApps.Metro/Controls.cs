// Stand-in for MahApps.Metro's controls (not served by any registry): plain WPF controls with the members
// the program uses.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public WindowCommands RightWindowCommands { get; set; }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // RightWindowCommands is read only here, at initialization, and its bar is placed
            // inside the client area, whereas MahApps draws window commands in the title bar.
            if (RightWindowCommands == null)
            {
                return;
            }

            // The commands are shown in a bar at the top right, above the window's own content.
            var content = (UIElement)Content;
            Content = null;
            var panel = new DockPanel();
            DockPanel.SetDock(RightWindowCommands, Dock.Top);
            RightWindowCommands.HorizontalAlignment = HorizontalAlignment.Right;
            panel.Children.Add(RightWindowCommands);
            panel.Children.Add(content);
            Content = panel;
        }
    }

    public class WindowCommands : ItemsControl
    {
        public WindowCommands()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);
        }
    }

    public class ToggleSwitch : ToggleButton
    {
        public static readonly DependencyProperty IsOnProperty = DependencyProperty.Register(
            nameof(IsOn), typeof(bool), typeof(ToggleSwitch),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOnChanged));

        public static readonly RoutedEvent ToggledEvent = EventManager.RegisterRoutedEvent(
            nameof(Toggled), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToggleSwitch));

        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        public object OnContent { get; set; }

        public object OffContent { get; set; }

        public event RoutedEventHandler Toggled
        {
            add { AddHandler(ToggledEvent, value); }
            remove { RemoveHandler(ToggledEvent, value); }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Content = IsOn ? OnContent : OffContent;
        }

        // A click flips IsOn; Toggled is raised once the new value has reached a two-way binding's source.
        protected override void OnToggle()
        {
            IsOn = !IsOn;
            RaiseEvent(new RoutedEventArgs(ToggledEvent, this));
        }

        private static void OnIsOnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var toggleSwitch = (ToggleSwitch)d;
            toggleSwitch.IsChecked = (bool)e.NewValue;
            toggleSwitch.Content = toggleSwitch.IsOn ? toggleSwitch.OnContent : toggleSwitch.OffContent;
        }
    }

    /// <summary>
    /// This is a plain ComboBox with no separate button part, unlike MahApps' SplitButton, which
    /// pairs a clickable button with a drop-down arrow.
    /// </summary>
    public class SplitButton : ComboBox
    {
    }

    public class ProgressRing : ProgressBar
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(ProgressRing),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsActiveChanged));

        /// <summary>
        /// The progress shows as a thin indeterminate bar at the top, where MahApps draws a
        /// spinning ring.
        /// </summary>
        public ProgressRing()
        {
            IsIndeterminate = true;
            Height = 8;
            VerticalAlignment = VerticalAlignment.Top;
            Visibility = Visibility.Collapsed;
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProgressRing)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
