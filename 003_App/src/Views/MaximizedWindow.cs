/*
 * A window owned by the application's main window that opens centred and maximized, and whose
 * OnActivated handler sets it back to maximized whenever it runs.
 */
using LorroZo.Properties;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Views
{
    public sealed partial class MaximizedWindow : Window
    {
        public MaximizedWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            WindowState = WindowState.Maximized;
        }

        private void OnActivated(object sender, EventArgs e)
        {
            WindowState = WindowState.Maximized;
        }
    }
}
