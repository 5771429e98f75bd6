/*
 * Routes WPF command queries and executions to an ICommandSink object. Setting the attached
 * CommandSink property on a FrameworkElement or FrameworkContentElement walks that element's
 * CommandBindings and gives the sink to every CommandSinkBinding still without one; if the element
 * is not yet loaded, this waits for its first Loaded event. Each binding's own CommandSink setter
 * is write-once and hooks CanExecute and Executed at that moment, so until then the binding
 * forwards nothing. FrameworkHost hides which of the two element kinds is involved.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace VMCommanding
{
    public class CommandSinkBinding : CommandBinding
    {
        //  AttachedProperty used to store all of the ICommandSink Bindings
        public static readonly DependencyProperty CommandSinkProperty = DependencyProperty.RegisterAttached(
               "CommandSink",
               typeof(ICommandSink),
               typeof(CommandSinkBinding),
               new UIPropertyMetadata(null, new PropertyChangedCallback(OnCommandSinkChanged)));

        /// <summary>
        /// Setting rejects null and any second assignment, so the two handlers below are attached
        /// exactly once and a binding stays tied to its first sink.
        /// </summary>
        public ICommandSink CommandSink
        {
            get
            {
                return m_commandSink;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("CommandSink");

                if (m_commandSink != null)
                    throw new InvalidOperationException("cannot change CommandSink once set");

                m_commandSink = value;

                //  when a new CommandSink is Added, we set up the CommandBinding 
                CanExecute += delegate (object sender, CanExecuteRoutedEventArgs e)
                {
                    bool handled;
                    // The sink decides both answers, e.CanExecute from its return value and
                    // e.Handled from the out flag, so a sink reporting unhandled leaves the routed
                    // query free to continue.
                    e.CanExecute = m_commandSink.CanExecuteCommand(e.Command, e.Parameter, out handled);
                    e.Handled = handled;
                };

                Executed += Binding_Executed;
            }
        }

        //  Get:AttachedPropertyType
        public static ICommandSink GetCommandSink(DependencyObject obj)
        {
            // Returns null when no sink was attached, which is the property's registered default.
            return (ICommandSink)obj.GetValue(CommandSinkProperty);
        }

        //  Set
        public static void SetCommandSink(DependencyObject obj, ICommandSink value)
        {
            obj.SetValue(CommandSinkProperty, value);
        }

        //  Property Changed
        static void OnCommandSinkChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            // take all of the ICommandSink bindings in the Window and set them
            // to be the CommandSink passed in
            //   we may have to wait on Loaded to fire

            ICommandSink commandSink = e.NewValue as ICommandSink;

            // Worked cases: a hosted but unloaded element defers and returns true, so nothing
            // connects now; a loaded element, or an object of neither element kind, connects at
            // once, and the latter then throws ArgumentException because it has no bindings
            // collection. A null new value, from clearing the property, is assigned to any binding
            // still lacking a sink, whose setter then throws ArgumentNullException.
            if (!ConnectCommandBindingsWhenLoaded(depObj, commandSink))
            {
                ConnectCommandBindings(depObj, commandSink);
            }
        }

        private static bool ConnectCommandBindingsWhenLoaded(DependencyObject depObj, ICommandSink commandSink)
        {
            FrameworkHost elementHelper = new FrameworkHost(depObj);

            if (elementHelper.isHosted && !elementHelper.IsHostLoaded())
            {
                //  set a deferred operation
                RoutedEventHandler loadedHandler = null;
                // The handler removes itself before connecting, so it runs on the first Loaded
                // only; it is declared as null first so the anonymous method can refer to itself.
                loadedHandler = delegate (object sender, RoutedEventArgs args)
                {
                    elementHelper.UnsubscribeLoaded(loadedHandler);
                    CommandSinkBinding.ConnectCommandBindings(depObj, commandSink);
                };
                elementHelper.SubscribeLoaded(loadedHandler);
                return true;
            }
            return false;
        }

        private static void ConnectCommandBindings(DependencyObject depObj, ICommandSink commandSink)
        {
            CommandBindingCollection bindings = GetCommandBindings(depObj);
            if (bindings == null)
            {
                throw new ArgumentException("UI Element found from CommandSink Attached Property must have a CommandBindingCollection");
            }
            foreach (object obj in bindings)
            {
                CommandSinkBinding csb = obj as CommandSinkBinding;
                if (csb != null)
                {
                    // Bindings that already hold a sink are skipped and plain CommandBindings are
                    // ignored, so attaching a second sink value never redirects earlier bindings.
                    if (csb.CommandSink == null)
                        csb.CommandSink = commandSink;
                }
            }
        }

        /// <summary>
        /// Returns null for objects of neither element kind; ConnectCommandBindings turns that into
        /// an ArgumentException.
        /// </summary>
        private static CommandBindingCollection GetCommandBindings(DependencyObject obj)
        {
            //  FrameworkElement and FrameworkContentElement both have CommandBindings, so we wrap
            //  them in FrameworkHost for ease
            FrameworkHost helper = new FrameworkHost(obj);

            if (!helper.isHosted)
            {
                return null;
            }

            return helper.GetBindings();
        }

        private void Binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            bool bHandled;
            // Uses the stored sink and passes its handled flag back to the routed event.
            m_commandSink.ExecuteCommand(e.Command, e.Parameter, out bHandled);
            e.Handled = bHandled;
        }

        //  Little Helper class to store either a FrameworkElement or FrameworkContentElement
        private sealed class FrameworkHost
        {
            readonly FrameworkElement m_FrameworkElement;
            readonly FrameworkContentElement m_FrameworkContentElement;
            public readonly bool isHosted;

            public FrameworkHost(DependencyObject obj)
            {
                m_FrameworkElement = obj as FrameworkElement;
                m_FrameworkContentElement = obj as FrameworkContentElement;
                // FrameworkElement and FrameworkContentElement are separate branches of the WPF
                // hierarchy, so at most one cast succeeds; the methods below test the
                // FrameworkElement field first and otherwise use the content-element one.
                isHosted = (m_FrameworkElement != null || m_FrameworkContentElement != null);
            }

            public CommandBindingCollection GetBindings()
            {
                EnsureIsElement();
                if (m_FrameworkElement != null)
                {
                    return m_FrameworkElement.CommandBindings;
                }
                return m_FrameworkContentElement.CommandBindings;
            }

            public bool IsHostLoaded()
            {
                EnsureIsElement();
                if (m_FrameworkElement != null)
                {
                    return m_FrameworkElement.IsLoaded;
                }
                return m_FrameworkContentElement.IsLoaded;
            }

            public void SubscribeLoaded(RoutedEventHandler loadedHandler)
            {
                EnsureIsElement();
                if (m_FrameworkElement != null)
                {
                    m_FrameworkElement.Loaded += loadedHandler;
                }
                else
                {
                    m_FrameworkContentElement.Loaded += loadedHandler;
                }
            }

            public void UnsubscribeLoaded(RoutedEventHandler loadedHandler)
            {
                EnsureIsElement();
                if (m_FrameworkElement != null)
                {
                    m_FrameworkElement.Loaded -= loadedHandler;
                }
                else
                {
                    m_FrameworkContentElement.Loaded -= loadedHandler;
                }
            }

            /// <summary>
            /// Guards every member except the constructor, turning use with an unhosted object into
            /// InvalidOperationException.
            /// </summary>
            void EnsureIsElement()
            {
                if (!isHosted)
                {
                    throw new InvalidOperationException("Object is neither a FrameworkElement nor FrameworkContentElement");
                }
            }
        }
        //  holds the ICommandSink to handle the commands
        ICommandSink m_commandSink;
    }
}
