/*
 * Writes either waypoints or depth tracks to a USR file chosen through a save dialog, using the
 * given export options. Each constructor fills only one of the two lists, and a null input leaves
 * that list null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using LorroZo;
using LorroZo.Core;
using LorroZo.FileHandling;
using LorroZo.Models;

namespace App.Commands
{
	public sealed class UsrExportTask : RuleBase
	{
		private readonly List<Waypoint> _waypoints;

		private readonly List<GPSDepthTrack> _tracks;

		private readonly USRExportOptions _options;

		public UsrExportTask(IEnumerable<Waypoint> coll, USRExportOptions options)
		{
			_options = options;
			_waypoints = coll?.ToList();
		}

		public UsrExportTask(IEnumerable<GPSDepthTrack> tracks, USRExportOptions options)
		{
			_options = options;
			_tracks = tracks?.ToList();
		}

		public override string FormatDescription => StringTable.Get(-543159179);

		public USRExportOptions Options => _options;

		public override bool Export()
		{
			// Waypoints take precedence when both lists have items. If neither list has items,
			// nothing is written and the method still returns true. The suggested file name comes
			// from the first item's name.
			if (_waypoints != null && _waypoints.Count > 0)
			{
				string s;
				if(!TryGetSaveFilename(StringTable.Get(-543159198),StringTable.Get(-543159243),out s,_waypoints.ElementAt(0).Name+StringTable.Get(-543071481)))
					return false;

				WaypointExporter.SaveWaypointsAsUser(s,_waypoints,true,Options.UseOriginalWaypointSymbols);
			}
			else if(_tracks != null && _tracks.Count > 0)
			{
				string s;
				if (!TryGetSaveFilename(StringTable.Get(-543159293), StringTable.Get(-543159243), out s, _tracks.ElementAt(0).Name + StringTable.Get(-543071481)))
					return false;

				// Tracks are written with an empty waypoint list, passing the option's USR version
				// as an integer.
				UsrWriter uwf = new UsrWriter(s, (int)Options.USRVersion,Options.UseOriginalWaypointSymbols);
				uwf.SaveUserFile(new List<Waypoint>(),_tracks);
			}

			return true;
		}
	}
}
