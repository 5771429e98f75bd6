/*
 * Maps an OverlapState to a display color for WPF bindings, and defines a navigation command whose
 * Execute asks the host to go back while Navigate sets the host's current page to the command
 * given at construction.
 */
namespace App.Commands
{
	using System;
	using System.Windows;
	using System.Windows.Data;
	using System.Globalization;
	using System.Windows.Media;

	public sealed class OverlapColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null or non-OverlapState value makes this unboxing cast throw.
			OverlapState overlap = (OverlapState)value;
			switch (overlap)
			{
				case OverlapState.Overlapping:
					return Colors.LightGreen;
				case OverlapState.NotOverlapping:
					return Colors.Orange;
				// Any other state yields null rather than a color.
				default:
					return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only one-way conversion, from state to color, is supported.
			throw new NotSupportedException();
		}
	}


	public sealed class ReturnNavigationCommand : NavigationCommandBase
	{
		private NavigationCommandBase TabHome;

		public ReturnNavigationCommand(NavigationHost host, NavigationCommandBase target)
			: base(host)
		{
			this.TabHome = target;
		}


		protected override void Execute()
		{
			Host.BackButtonClick();
		}

		protected override void Navigate()
		{
			Host.CurrentPage = TabHome;
		}
	}
}
