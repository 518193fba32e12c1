// Stand-in for MahApps.Metro's dialogs (not served by any registry): the questions are asked in plain WPF
// message boxes, and the answer comes back as MahApps' result.
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    public enum MetroDialogColorScheme
    {
        Theme,
        Inverted
    }

    public class MetroDialogSettings
    {
        public MetroDialogColorScheme ColorScheme { get; set; }
    }

    public static class DialogManager
    {
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            var buttons = style == MessageDialogStyle.AffirmativeAndNegative ? MessageBoxButton.OKCancel : MessageBoxButton.OK;
            // MessageBox.Show blocks until the user answers, and the task is already complete when
            // it is returned, whereas MahApps shows the dialog inside the window and completes the
            // task later. The settings, colour scheme included, are ignored.
            var answer = MessageBox.Show(window, message, title, buttons);
            return Task.FromResult(answer == MessageBoxResult.OK ? MessageDialogResult.Affirmative : MessageDialogResult.Negative);
        }
    }

    public interface IDialogCoordinator
    {
        Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null);
    }

    public class DialogCoordinator : IDialogCoordinator
    {
        public static readonly IDialogCoordinator Instance = new DialogCoordinator();

        // The dialog opens on the window whose DataContext is the given view model.
        public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            var window = Application.Current.Windows.OfType<MetroWindow>().FirstOrDefault(w => w.DataContext == context)
                ?? throw new InvalidOperationException("No window has this context as its DataContext.");
            return window.ShowMessageAsync(title, message, style, settings);
        }
    }
}
