/*
 * Base for view models of vector map layer components. Each instance builds its own LayerContext
 * from the parent style, the component's style, a colour scheme and a scale, and exposes that
 * context's brush and pen. When the context raises StyleChanged, the extent is recomputed and the
 * component's style is saved to the workspace database.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using LorroZo.Models.ProjectLayers;
using static LorroZo.Models.ProjectLayers.MapLayer;

public abstract class ComponentViewModel : MapLayerComponentBase
{
	private bool forImageExport;

	private readonly LayerContext style;

	private bool isEditing;

	private string dragText;

	public bool ForImageExport
	{
		get
		{
			return forImageExport;
		}
		set
		{
			forImageExport = value;
		}
	}

	public virtual Brush Brush => Style?.Brush;

	public virtual Pen Pen => Style?.Pen;

	public LayerContext Style => style;

	public bool IsEditing
	{
		get
		{
			return isEditing;
		}
		set
		{
			isEditing = value;
			// IsEditing is the only property here that raises a change notification;
			// ForImageExport and DragText do not.
			OnPropertyChanged(StringTable.Lookup(303843635));
		}
	}

	public string DragText
	{
		get
		{
			return dragText;
		}
		set
		{
			dragText = value;
		}
	}

	/// <summary>
	/// Redraws the item after its style was changed.
	/// </summary>
	public void SetStyle()
	{
		// This only raises the event; it does not save anything, unlike the StyleChanged handler
		// set up in the constructor.
		VisualAssetChanged?.Invoke(this);
	}

	protected ComponentViewModel(VectorMapLayerComponent component, LayerContext parentStyle, eVectorColourScheme colourScheme, float scale)
		: base(component)
	{
		style = new LayerContext(parentStyle, component.Style, colourScheme, scale);
		// The handler recomputes the extent first, then saves the component's style to the
		// database.
		Style.StyleChanged += new EventHandler<EventArgs>(delegate
		{
			OnExtentChanged();
			LayerStyleExport.SaveLayerStyle(WorkspaceManager.Instance.DB, component);
		});
	}
}
