/*
 * Draws one BinVisual for each depth bin of a BinsViewModel data context and hosts these visuals
 * as the element's visual children.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace App.Commands
{
	public sealed class TerrainVisualHelix : FrameworkElement
	{
		private VisualCollection visuals;
		private BinsViewModel terrains;
		public TerrainVisualHelix()
		{
			this.visuals = new VisualCollection(this);
			// Each time the data context changes to a BinsViewModel, the element subscribes to its
			// PropertyChanged event and rebuilds immediately.
			this.DataContextChanged += (s, d) =>
			{
				terrains = DataContext as BinsViewModel;
				if (terrains != null)
				{
					terrains.PropertyChanged += ViewModelPropertyChanged;
					Build();
				}
			};
		}

		private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a Mode change rebuilds the visuals; other property notifications are ignored.
			if (e.PropertyName == "Mode")
			{
				Build();
			}
		}

		void Build()
		{
			// Clearing first makes a rebuild replace the visuals rather than append to them.
			// InvalidateVisual then queues OnRender, which asks each visual to update its content.
			visuals.Clear();
			if (terrains != null)
			{
				foreach (DepthBin tb in terrains.Bins)
				{
					visuals.Add(new BinVisual(tb, terrains));
				}
			}
			InvalidateVisual();
		}

		protected override void OnRender(DrawingContext dc)
		{
			foreach (Visual visual in visuals)
			{
				((BinVisualRenderer)(object)visual).UpdateContent(this);
			}
		}

		// Required overrides
		protected override int VisualChildrenCount
		{
			get
			{
				return this.visuals.Count;
			}
		}

		protected override Visual GetVisualChild(int index)
		{
			if (index < 0 || index >= this.visuals.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			return this.visuals[index];
		}
	}
}
