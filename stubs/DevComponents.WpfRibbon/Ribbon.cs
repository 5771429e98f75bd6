// Stand-in for DevComponents.WpfRibbon.Ribbon: a plain TabControl of ribbon tabs with its application
// menu, which stands as the first tab (its header is the button that opens the backstage).
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfRibbon
{
    public class Ribbon : TabControl
    {
        public static readonly DependencyProperty ApplicationMenuProperty = DependencyProperty.Register(
            "ApplicationMenu", typeof(ApplicationMenu), typeof(Ribbon), new PropertyMetadata(null, OnApplicationMenuChanged));

        public ApplicationMenu ApplicationMenu
        {
            get { return (ApplicationMenu)GetValue(ApplicationMenuProperty); }
            set { SetValue(ApplicationMenuProperty, value); }
        }

        static void OnApplicationMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Ribbon ribbon = (Ribbon)d;
            if (e.OldValue != null)
                ribbon.Items.Remove(e.OldValue);
            if (e.NewValue != null)
                ribbon.Items.Insert(0, e.NewValue);
        }

        /// <summary>
        /// The ribbon opens on its first tab, not on the application menu before it.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (ApplicationMenu != null && Items.Count > 1 && SelectedIndex <= 0)
                SelectedIndex = 1;
        }
    }
}
