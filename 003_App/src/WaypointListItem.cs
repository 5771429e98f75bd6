using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;

/// <summary>
/// One waypoint read from a file on its own (a camera mark with its photo), offered for import
/// like a waypoint collection.
/// </summary>
public sealed class WaypointListItem : TrackFileItem
{
	public WaypointListItem(string sFileName, string pData, string sName, Waypoint model, string imagePath, GPSSounderProfile gpsprofile) : base(sFileName, pData, sName, 1, model.Time, model, gpsprofile)
	{
	}

	public override System.Windows.Media.ImageSource TypeIcon
	{
		get
		{
			return new System.Windows.Media.Imaging.BitmapImage(new Uri(StringTable.Lookup(303919757)));
		}
	}

	public override object ToolTipValue
	{
		get { return null; }
	}

	/// <summary>
	/// The waypoint is an exact duplicate when a waypoint of any workspace collection is a
	/// duplicate of it under the given options.
	/// </summary>
	public override void MarkDuplicates(IEnumerable<TrackFileItem> results, LayerFlags options)
	{
		Waypoint w = Model as Waypoint;
		foreach (NamedRecord map in WorkspaceManager.Instance.WorkspaceAssets[typeof(WaypointCollection)])
		{
			if ((map as WaypointCollection).Waypoints.Any(a => w.is_duplicate(a, options)))
			{
				MarkDuplicatesWith(DuplicateState.Exact);
				return;
			}
		}
	}
}
