/*
 * Keeps a range slider and a SidescanRange dependency property in step, with the slider working in
 * integer tenths of the range's units. Setting Range moves the slider's selection. Dragging the
 * slider clamps the selection to between zero and MaxRange and writes it back to Range. Setting
 * BindingPath binds Range one way to the DataContext at that path, so each new range is pushed out
 * to that object.
 */
using AC.AvalonControlsLibrary.Controls;
using LorroZo.Models;
using LorroZo.Models.Mosaic;
using LorroZo.ViewModels.Mosaic;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Views
{
	public sealed partial class SidescanRangeSlider : UserControl
	{
		public static readonly DependencyProperty RangeProperty = DependencyProperty.Register(StringTable.Lookup(303896925), typeof(SidescanRange), typeof(SidescanRangeSlider), (PropertyMetadata)new FrameworkPropertyMetadata
		{
			PropertyChangedCallback = OnRangeChanged,
			BindsTwoWayByDefault = false
		});

		public static readonly DependencyProperty MaxRangeProperty = DependencyProperty.Register(StringTable.Lookup(303879518), typeof(double), typeof(SidescanRangeSlider), (PropertyMetadata)new FrameworkPropertyMetadata
		{
			PropertyChangedCallback = OnMaxRangeChanged
		});

		public static readonly DependencyProperty BindingPathProperty = DependencyProperty.Register(StringTable.Lookup(303879529), typeof(string), typeof(SidescanRangeSlider), (PropertyMetadata)new FrameworkPropertyMetadata
		{
			PropertyChangedCallback = OnBindingPathChanged
		});

		public string BindingPath
		{
			get
			{
				return (string)GetValue(BindingPathProperty);
			}
			set
			{
				if (value != BindingPath)
				{
					SetValue(BindingPathProperty, value);
				}
			}
		}

		public SidescanRange Range
		{
			get
			{
				return (SidescanRange)GetValue(RangeProperty);
			}
			set
			{
				if (value != Range)
				{
					SetValue(RangeProperty, value);
				}
			}
		}

		/// <summary>
		/// Scales both limits by ten and truncates them toward zero into the slider's integer
		/// units, so a lower limit of 2.37 and an upper limit of 30 become 23 and 300.
		/// </summary>
		private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as SidescanRangeSlider).RangeSlider.SetSelectedRange((int)(((SidescanRange)e.NewValue).lower_limit * 10.0), (int)(((SidescanRange)e.NewValue).upper_limit * 10.0));
		}

		private static void OnBindingPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SidescanRangeSlider slider = d as SidescanRangeSlider;
			// The binding captures DataContext as it is at this moment, so DataContext must be set
			// before BindingPath. With OneWayToSource, Range values flow to the source property,
			// but source changes never reach the slider.
			BindingOperations.SetBinding(slider, RangeProperty, new Binding(slider.BindingPath)
			{
				Source = slider.DataContext,
				Mode = BindingMode.OneWayToSource
			});
		}

		/// <summary>
		/// Converts the maximum to tenths for the slider's stop, never below 1. For example, a
		/// MaxRange of 0.05 gives 0.5, which truncates to 0 and is then raised to 1.
		/// </summary>
		private static void OnMaxRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as SidescanRangeSlider).RangeSlider.RangeStop = Math.Max(1, (int)((double)e.NewValue * 10.0));
		}

		public double MaxRange
		{
			get
			{
				return (double)GetValue(MaxRangeProperty);
			}
			set
			{
				if (value != MaxRange)
				{
					SetValue(MaxRangeProperty, value);
				}
			}
		}

		/// <summary>
		/// Restores the full span from zero to MaxRange. This updates the slider through
		/// OnRangeChanged and the bound source through the binding.
		/// </summary>
		private void ResetRange_Click(object a, RoutedEventArgs d)
		{
			SidescanRange sidescanRange = new SidescanRange(0.0, MaxRange);
			if (Range != sidescanRange)
			{
				Range = sidescanRange;
			}
		}

		public SidescanRangeSlider()
		{
			InitializeComponent();
			RangeSlider.RangeSelectionChanged += delegate(object o, RangeSelectionChangedEventArgs t)
			{
				// Converts slider tenths back to range units and clamps them. With MaxRange 30 and
				// a selection of 5 to 320, start is 0.5 and stop is 30. If start exceeds stop, it
				// is pulled down to stop.
				double start = Math.Max(0.0, (double)t.NewRangeStart / 10.0);
				double stop = Math.Min(MaxRange, (double)t.NewRangeStop / 10.0);
				start = Math.Min(start, stop);
				SidescanRange sidescanRange = new SidescanRange(start, stop);
				if (Range != sidescanRange)
				{
					Range = sidescanRange;
				}
			};
			RangeSlider.MinRange = 0L;
		}

		public SidescanRangeSlider(double maxRange, SidescanRange lRange, INotifyPropertyChanged otherRange, string bindingPath, MosaicSegmentViewModel dataContext)
		{
			InitializeComponent();
			RangeSlider.MinRange = 0L;
			MaxRange = maxRange;
			// DataContext is set before BindingPath so that the binding built in
			// OnBindingPathChanged uses it. Range is set after the binding so that the initial
			// range reaches the source.
			base.DataContext = dataContext;
			BindingPath = bindingPath;
			Range = lRange;
			// This delegate is attached only after Range is set, so it does not handle the initial
			// SetSelectedRange call.
			RangeSlider.RangeSelectionChanged += delegate(object o, RangeSelectionChangedEventArgs t)
			{
				double start = Math.Max(0.0, (double)t.NewRangeStart / 10.0);
				double stop = Math.Min(MaxRange, (double)t.NewRangeStop / 10.0);
				start = Math.Min(start, stop);
				SidescanRange sidescanRange = new SidescanRange(start, stop);
				if (Range != sidescanRange)
				{
					Range = sidescanRange;
				}
			};
		}
	}
}
