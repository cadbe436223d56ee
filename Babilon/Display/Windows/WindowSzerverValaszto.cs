/*
 * Builds a fixed-size list of the known servers, each shown by its ComputerName, with an OK button
 * docked under it. OK, Enter (through IsDefault) and a double-click in the list all read the
 * selection the same way, and the window closes only when a server is selected.
 */
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Lists the servers that answered over UDP (DataSources.ODServer); the one chosen with OK is
    /// SelectedItem when the window closes, null if it was closed without a choice.
    /// </summary>
    public class WindowSzerverValaszto : Window
    {
        private ListBox _lb;

        public WindowSzerverValaszto()
        {
            Title = "Szerver választás";
            Width = 400;
            Height = 300;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            _lb = new ListBox() { Margin = new Thickness(5), ItemsSource = DataSources.Instance.ODServer.OC, DisplayMemberPath = "ComputerName" };
            Button bOk = new Button() { Content = "OK", MinWidth = 80, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            bOk.Click += delegate (object sender, RoutedEventArgs e)
            {
                // Pressing OK with nothing selected sets SelectedItem back to null and keeps the
                // window open.
                SelectedItem = _lb.SelectedItem as DisplayPacketServerInfo;
                if (SelectedItem != null) Close();
            };
            _lb.MouseDoubleClick += delegate (object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                SelectedItem = _lb.SelectedItem as DisplayPacketServerInfo;
                if (SelectedItem != null) Close();
            };

            // The button is docked before the list is added, so the list, as the last child, fills
            // the remaining space.
            DockPanel dp = new DockPanel();
            DockPanel.SetDock(bOk, Dock.Bottom);
            dp.Children.Add(bOk);
            dp.Children.Add(_lb);
            Content = dp;
        }

        public DisplayPacketServerInfo SelectedItem { get; private set; }
    }
}
