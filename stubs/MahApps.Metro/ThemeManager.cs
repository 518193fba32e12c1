// Stand-in for ControlzEx's ThemeManager (not served by any registry): a theme such as "Dark.Blue" becomes
// plain dark or light window brushes, with the accent as the highlight colour when WPF knows its name.
using System.Windows;
using System.Windows.Media;

namespace ControlzEx.Theming
{
    public class ThemeManager
    {
        public static ThemeManager Current { get; } = new ThemeManager();

        public void ChangeTheme(Application application, string themeName)
        {
            Apply(application.Resources, themeName);
        }

        public void ChangeTheme(FrameworkElement element, string themeName)
        {
            Apply(element.Resources, themeName);
        }

        private static void Apply(ResourceDictionary resources, string themeName)
        {
            var parts = themeName.Split('.');
            var dark = parts[0] == "Dark";
            var background = dark ? new SolidColorBrush(Color.FromRgb(0x25, 0x25, 0x25)) : Brushes.White;
            var foreground = dark ? Brushes.White : Brushes.Black;
            resources[SystemColors.WindowBrushKey] = background;
            resources[SystemColors.ControlBrushKey] = background;
            resources[SystemColors.WindowTextBrushKey] = foreground;
            resources[SystemColors.ControlTextBrushKey] = foreground;
            var accent = parts.Length > 1 ? typeof(Colors).GetProperty(parts[1]) : null;
            if (accent != null)
            {
                resources[SystemColors.HighlightBrushKey] = new SolidColorBrush((Color)accent.GetValue(null));
            }
        }
    }
}
