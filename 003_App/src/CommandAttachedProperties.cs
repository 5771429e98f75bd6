/*
 * Declares three attached properties, each pairing a routed event with an ICommand stored on the
 * target element: AdvTabularControl's selection-change event, the control double-click event and
 * the mouse-down event. Registration goes through RoutedCommandHelper, with property names taken
 * from StringTable, and the static Set and Get pairs are the accessors that XAML and code use to
 * attach and read a command.
 */
using DevComponents.WPF.Controls;
using System.Windows;
using System.Windows.Input;

public static class CommandAttachedProperties {
    public static readonly DependencyProperty SelectionChangedCommandProperty = RoutedCommandHelper.RegisterCommandProperty(AdvTabularControl.SelectionChangedEvent, StringTable.Lookup(303942223), typeof(CommandAttachedProperties));

    public static readonly DependencyProperty MouseDoubleClickCommandProperty = RoutedCommandHelper.RegisterCommandProperty(System.Windows.Controls.Control.MouseDoubleClickEvent, StringTable.Lookup(303942252), typeof(CommandAttachedProperties));

    public static readonly DependencyProperty MouseDownCommandProperty = RoutedCommandHelper.RegisterCommandProperty(UIElement.MouseDownEvent, StringTable.Lookup(303942158), typeof(CommandAttachedProperties));

    public static void SetSelectionChangedCommand(DependencyObject target, ICommand command) {
        target.SetValue(SelectionChangedCommandProperty, command);
    }

    public static ICommand GetSelectionChangedCommand(DependencyObject target) {
        // The as-cast makes the getter return null when nothing is set or the stored value is not
        // an ICommand.
        return target.GetValue(SelectionChangedCommandProperty) as ICommand;
    }

    public static void SetMouseDoubleClickCommand(DependencyObject target, ICommand command) {
        target.SetValue(MouseDoubleClickCommandProperty, command);
    }

    public static ICommand GetMouseDoubleClickCommand(DependencyObject target) {
        return target.GetValue(MouseDoubleClickCommandProperty) as ICommand;
    }

    public static void SetMouseDownCommand(DependencyObject target, ICommand command) {
        target.SetValue(MouseDownCommandProperty, command);
    }

    public static ICommand GetMouseDownCommand(DependencyObject target) {
        return target.GetValue(MouseDownCommandProperty) as ICommand;
    }
}
