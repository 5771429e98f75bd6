/*
 * Code-behind for a XAML user control holding a header, a body and an expander. The generated
 * InitializeComponent loads the markup once, and Connect stores the named parts in fields as the
 * loader reports them. During the measure pass the expander is sized from the available width. The
 * toggle handlers copy a toggle button's checked state onto the expander and show or collapse the
 * part returned by jyi.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;


namespace App.Commands
{
    public sealed class ExpanderPanel : UserControl, IComponentConnector
    {
        internal HostView header;
        internal BodyHost body;
        internal ExpanderControl expander;
        /// <summary>
        /// Set by the first InitializeComponent call so that later calls do not load the markup
        /// again.
        /// </summary>
        private bool contentLoaded;

        public ExpanderPanel()
        {
            this.InitializeComponent();
            this.Loaded += (sender, e) =>
            {
            };
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {

        }

        private void OnToggleChecked(object sender, RoutedEventArgs e)
        {
            bool isValid;
            // A null IsChecked, as from an indeterminate toggle, counts as unchecked and collapses
            // the part.
            isValid = (sender as ToggleButton).IsChecked ?? false;
            
            expander.jyg().IsChecked = isValid;
            expander.jyi().Visibility = isValid ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnToggleTargetUpdated(object sender, DataTransferEventArgs e)
        {
            bool isValid;
            // Repeats the Checked handler's sync when a binding pushes a value into the toggle, so
            // the expander also follows values set by data.
            isValid = (sender as ToggleButton).IsChecked ?? false;
            
            expander.jyg().IsChecked = isValid;
            expander.jyi().Visibility = isValid ? Visibility.Visible : Visibility.Collapsed;

        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (expander != null)
            {
                // The expanded length starts at half the available width, so a width of 350 gives
                // 175.
                expander.InitialExpandedLength = constraint.Width / 2;
                if (expander.jye() != null)
                {
                    // Keeps 100 units below the constraint and clamps at zero, so a width of 350
                    // gives a MaxWidth of 250 and a width of 80 gives 0.
                    double value = Math.Max(0, constraint.Width - 100);
                    expander.jye().MaxWidth = value;
                }
            }
            return base.MeasureOverride(constraint);
        }



        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(ResourceStrings.Lookup(1109240564), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        internal System.Delegate CreateComponentDelegate(System.Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            int id = connectionId;
            switch (id)
            {
                // Ids 1 to 3 match the named parts in the markup. Any other id only marks the
                // content as loaded.
                case 1:
                    {
                        this.header = (HostView)target;
                        return;
                    }
                case 2:
                    {
                        this.body = (BodyHost)target;
                        return;
                    }
                case 3:
                    {
                        this.expander = (ExpanderControl)target;
                        return;
                    }
                default:
                    {
                        this.contentLoaded = true;
                        return;
                    }
            }
        }
    }
}
