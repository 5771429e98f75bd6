/*
 * Represents a loaded waypoint file in a track list and works out how much of it already exists in
 * the workspace. MarkDuplicates fills unique_waypoints with the waypoints that match none in the
 * workspace's waypoint collections, then sets DuplicateStatus from that count.
 * UpdateSymbolsForProfile maps the waypoints' symbols onto a GPS profile's manufacturer.
 */
using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;
using Views;

public sealed class DuplicateWaypointsItem : TrackFileItem
{
	private List<Waypoint> _unique_waypoints;

	public DuplicateWaypointsItem(string sFileName, string pData, string sName, int iColourID, System.DateTimeOffset dDatetime, WaypointCollection model, GPSSounderProfile gpsprofile) : base(sFileName, pData, sName, iColourID, dDatetime, model, gpsprofile)
	{
	}

	public override System.Windows.Media.ImageSource TypeIcon
	{
		get
		{
			return new System.Windows.Media.Imaging.BitmapImage(new System.Uri(StringTable.Lookup(303919757)));
		}
	}

	public override object ToolTipValue
	{
		get
		{
			return new System.Windows.Controls.TextBlock()
			{
				FontFamily = new System.Windows.Media.FontFamily("Calibri"),
				FontWeight = System.Windows.FontWeights.DemiBold,
				FontSize = 14,
				Text = string.Format("Unknown File Waypoints/Marks", new object[] { })
			};
		}
	}

	public List<Waypoint> unique_waypoints
	{
		get
		{
			if (_unique_waypoints == null) _unique_waypoints = new List<Waypoint>();
			return _unique_waypoints;
		}
	}

	/// <summary>
	/// Each waypoint of the model is tested with is_duplicate against every waypoint of every
	/// workspace waypoint collection, and the first match ends the search for that waypoint. The
	/// results argument is not read.
	/// </summary>
	public override void MarkDuplicates(IEnumerable<TrackFileItem> results, LayerFlags options)
	{
		foreach (Waypoint w in (Model as WaypointCollection).Waypoints)
		{
			bool dup = false;
			foreach (NamedRecord map in WorkspaceManager.Instance.WorkspaceAssets[typeof(WaypointCollection)])
			{
				if ((map as WaypointCollection).Waypoints.Any(a=>w.is_duplicate(a, options)))
				{
					dup = true;
					break;
				}
			}
			if (!dup) unique_waypoints.Add(w);
		}
		
		//Determine Overlap
		if (unique_waypoints.Count == (Model as WaypointCollection).Waypoints.Count)
		{
			DuplicateStatus = DuplicateState.None;
		}
		else if( unique_waypoints.Count > 0 )
		{
			DuplicateStatus = DuplicateState.Partial;
		}
		else if((Model as WaypointCollection).Waypoints.Count > 0)
		{
			DuplicateStatus = DuplicateState.Exact;
		}
	}

	public void UpdateSymbolsForProfile(GPSSounderProfile gpsprofile)
	{
		foreach (Waypoint w in (Model as WaypointCollection).Waypoints)
		{
			// Only waypoints whose original symbol name is non-empty get a new symbol, built from
			// that name and the profile's manufacturer. The rest keep the symbol they have.
			if (w.WaypointSymbol.OriginalName != string.Empty)
			{
				w.WaypointSymbol = new WaypointSymbol()
				{
					OriginalName = w.WaypointSymbol.OriginalName,
					OriginalType = gpsprofile.Manufacturer,
					LorrozoSymbol = WaypointSymbol.StringToLorroZoSymbol(gpsprofile.Manufacturer, w.WaypointSymbol.OriginalName)
				};
			}
		}
	}
}
