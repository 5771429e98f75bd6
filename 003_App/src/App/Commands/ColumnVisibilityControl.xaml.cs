/*
 * Hides chosen columns of a list's grid view based on three boolean flags, each defaulting to
 * true, so every column shows unless a flag is cleared. The flags are read only once, when the
 * control loads, so they must be set in markup or by binding before then. Opening the context menu
 * asks the data context, when it is a ContextViewModel, to refresh its menu.
 */
using LorroZo;
using LorroZo.Models;
using System.Windows;
using System.Windows.Controls;

namespace App.Commands
{
	public sealed partial class ColumnVisibilityControl : UserControl
	{
		public static readonly DependencyProperty ShowValueColumnProperty = DependencyProperty.Register(StringTable.Get(-543140769), typeof(bool), typeof(ColumnVisibilityControl), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty ShowFillColumnProperty = DependencyProperty.Register(StringTable.Get(-543140791), typeof(bool), typeof(ColumnVisibilityControl), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty ShowLineColumnsProperty = DependencyProperty.Register(StringTable.Get(-543140812), typeof(bool), typeof(ColumnVisibilityControl), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

		public bool ShowValueColumn
		{
			get => (bool)GetValue(ShowValueColumnProperty);
			set => SetValue(ShowValueColumnProperty, value);
		}

		public bool ShowFillColumn
		{
			get => (bool)GetValue(ShowFillColumnProperty);
			set => SetValue(ShowFillColumnProperty, value);
		}

		public bool ShowLineColumns
		{
			get => (bool)GetValue(ShowLineColumnsProperty);
			set => SetValue(ShowLineColumnsProperty, value);
		}


		public ColumnVisibilityControl()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}

		void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			(DataContext as ContextViewModel)?.UpdateContextMenu();
		}

		/// <summary>
		/// Removing columns is one-way: setting a flag back to true afterwards does not restore
		/// them. ShowLineColumns controls both line columns together.
		/// </summary>
		void OnLoaded(object sender, RoutedEventArgs e)
		{
			if(!ShowValueColumn)
				(columnList.View as GridView).Columns.Remove(valueColumn);
			if (!ShowFillColumn)
				(columnList.View as GridView).Columns.Remove(fillColumn);
			if (!ShowLineColumns)
			{
				(columnList.View as GridView).Columns.Remove(firstLineColumn);
				(columnList.View as GridView).Columns.Remove(secondLineColumn);
			}
		}
	}
}
