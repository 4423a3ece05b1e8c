using System;
using System.Windows;
using System.Windows.Controls;

namespace Sylavel.PaperBoy.UI
{
    /// <summary>
    /// Page shown in a tab whose page failed to load: the address and the error's message.
    /// </summary>
    public class NavigationErrorPage : Page
    {
        public NavigationErrorPage(Uri uri, Exception exception)
        {
            Title = "Navigation error";
            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(10);
            panel.Children.Add(new TextBlock { Text = "The page could not be loaded", FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = uri == null ? string.Empty : uri.ToString() });
            panel.Children.Add(new TextBlock { Text = exception == null ? string.Empty : exception.Message, TextWrapping = TextWrapping.Wrap });
            Content = panel;
        }
    }
}
