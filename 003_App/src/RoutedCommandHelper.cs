/*
 * Creates attached ICommand properties that, once set on a UIElement, run the command each time a
 * given routed event reaches that element. RegisterCommandProperty gives the property a change
 * callback on a new RoutedEventCommandBinder. The binder adds or removes the event handler as the
 * command value changes. On each event it reads the current command from the element and executes
 * it if CanExecute allows, passing the event args as the parameter.
 */
using System;
using System.Windows;
using System.Windows.Input;

public static class RoutedCommandHelper
{
   

    /// <summary>
    /// A single binder instance serves every element that uses the returned property.
    /// </summary>
    public static DependencyProperty RegisterCommandProperty(RoutedEvent routedEvent, string name, Type ownerType)
    {
        return DependencyProperty.RegisterAttached(name,
            typeof(ICommand),
            ownerType,
            new PropertyMetadata(null, new PropertyChangedCallback(new RoutedEventCommandBinder(routedEvent).OnCommandPropertyChanged)));
    }

    internal abstract class CommandBinderBase
    {
        protected DependencyProperty commandProperty;

        protected abstract void OnCommandChanged(DependencyObject sender, object Old_Command, object NewCommand);

        protected CommandBinderBase()
        {

        }

        protected void RaiseCommand(object sender, EventArgs e)
        {
            DependencyObject depObj = sender as DependencyObject;
            if (depObj == null) return;

            // The command is looked up when the event fires, so a later change to the property
            // takes effect without rebinding.
            ICommand command = depObj.GetValue(commandProperty) as ICommand;
            if (command == null) return;

            if (command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        public void OnCommandPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The change callback is the only place the binder learns which property it serves, so
            // the first change records it for RaiseCommand.
            if (commandProperty == null)
            {
                commandProperty = e.Property;
            }

            var oldCommand = e.OldValue;
            var newCommand = e.NewValue;

            OnCommandChanged(sender, oldCommand, newCommand);
        }
    }

    private sealed class RoutedEventCommandBinder : CommandBinderBase
    {
        private readonly RoutedEvent routedEvent;

        public RoutedEventCommandBinder(RoutedEvent routedEvent)
        {
            this.routedEvent = routedEvent;
        }

        protected override void OnCommandChanged(DependencyObject sender, object Old_Command, object NewCommand)
        {
            UIElement uiElement = sender as UIElement;
            if (uiElement == null) return;

            // A new delegate still matches the one added earlier, because delegates to the same
            // method on the same binder compare equal. Swapping one command for another removes
            // the handler and adds it back, so it stays attached once.
            if (Old_Command != null)
                uiElement.RemoveHandler(routedEvent, new RoutedEventHandler(OnRoutedEvent));
            if (NewCommand != null)
                uiElement.AddHandler(routedEvent, new RoutedEventHandler(OnRoutedEvent));
        }

        private void OnRoutedEvent(object sender, RoutedEventArgs e)
        {
            this.RaiseCommand(sender, e);
        }
    }
}
