namespace Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public sealed class RangeStyleListView : UserControl, System.Windows.Markup.IComponentConnector
    {
        internal GridViewColumn ValueColumn,
                                FillColumn,
                                LineStartColumn,
                                LineEndColumn;

        internal ListView ColumnList;

        private bool contentLoaded;

        public RangeStyleListView()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
        }

        public static readonly DependencyProperty ShowValueColumnProperty = DependencyProperty.Register(
            StringTable.Lookup(303876271), typeof(bool), 
            typeof(RangeStyleListView), 
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ShowFillColumnProperty = DependencyProperty.Register(
            StringTable.Lookup(303876273), typeof(bool), 
            typeof(RangeStyleListView), 
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ShowLineColumnsProperty = DependencyProperty.Register(
            StringTable.Lookup(303876442), typeof(bool),
            typeof(RangeStyleListView), 
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets whether the Value column is visible.
        /// </summary>
        public bool ShowValueColumn
        {
            get { return (bool)this.GetValue(ShowValueColumnProperty); }
            set { this.SetValue(ShowValueColumnProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the fill color column is visible.
        /// </summary>
        public bool ShowFillColumn
        {
            get { return (bool)this.GetValue(ShowFillColumnProperty); }
            set { this.SetValue(ShowFillColumnProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the line color and width columns are visible.
        /// </summary>
        public bool ShowLineColumns
        {
            get { return (bool)this.GetValue(ShowLineColumnsProperty); }
            set { this.SetValue(ShowLineColumnsProperty, value); }
        }

        /// <summary>
        /// Lets the layer build the list's context menu before it opens.
        /// </summary>
        private void OnListContextMenuOpening(object a, ContextMenuEventArgs d)
        {
            if (DataContext is MapLayerViewModelBase v)
                v.BuildItemsContextMenu();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded) return;
            contentLoaded = true;
            var resourceLocater = new Uri(StringTable.Lookup(303876460), UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate CreateHandlerDelegate(Type a, string d)
        {
            return Delegate.CreateDelegate(a, this, d);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute(), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int a, object d)
        {
            switch (a)
            {
                case 1:
                    this.ColumnList = ((System.Windows.Controls.ListView)(d));
                    this.ColumnList.ContextMenuOpening += 
                        new System.Windows.Controls.ContextMenuEventHandler(this.OnListContextMenuOpening);
                    return;
                case 2:
                    this.ValueColumn = ((System.Windows.Controls.GridViewColumn)(d));
                    return;
                case 3:
                    this.FillColumn = ((System.Windows.Controls.GridViewColumn)(d));
                    return;
                case 4:
                    this.LineStartColumn = ((System.Windows.Controls.GridViewColumn)(d));
                    return;
                case 5:
                    this.LineEndColumn = ((System.Windows.Controls.GridViewColumn)(d));
                    return;
                default:
                    this.contentLoaded = true;
                    return;
            }
        }

        private void OnLoaded(object a, System.Windows.RoutedEventArgs d)
        {
            if (!this.ShowValueColumn)
                (ColumnList.View as GridView).Columns.Remove(ValueColumn);

            if (!this.ShowFillColumn)
                (ColumnList.View as GridView).Columns.Remove(FillColumn);

            if (!this.ShowLineColumns)
            {
                (ColumnList.View as GridView).Columns.Remove(LineStartColumn);
                (ColumnList.View as GridView).Columns.Remove(LineEndColumn);
            }
        }
    }
}
