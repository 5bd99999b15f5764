/*
 * Builds a small modal window in code: a bold title, the message wrapped to at most 360 pixels,
 * and one button that closes it. ShowDialog blocks the caller until the window closes, and like
 * any WPF window it must be made on a UI thread.
 */
using System.Windows;
using System.Windows.Controls;
using Plugin.Sdk.Wpf.Interfaces;

namespace Plugin.Sdk.Wpf.Services
{
    /// <inheritdoc cref="IDialogService"/>
    public sealed class DialogService : IDialogService
    {
        public void ShowNotification(string title, string message, string button)
        {
            var panel = new StackPanel { Margin = new Thickness(16) };
            var window = new Window
            {
                Title = title,
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            // IsDefault and IsCancel make both Enter and Escape press this button, so either key
            // closes the window.
            var close = new Button { Content = button, IsDefault = true, IsCancel = true, Margin = new Thickness(0, 12, 0, 0) };
            close.Click += (sender, args) => window.Close();

            panel.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 360 });
            panel.Children.Add(close);
            window.ShowDialog();
        }
    }
}
