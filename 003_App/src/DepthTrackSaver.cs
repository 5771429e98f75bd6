/*
 * Base undoable action that holds a list of depth samples. SaveTrackPoints groups the samples by
 * their track, then adds each group to its track in memory and inserts it, with hardness, into the
 * database. A subclass must call SetDepthPoints first; a null list makes the foreach throw.
 */
#region Using Directives

using System.Collections.Generic;
using LorroZo.Models;
using LorroZo.Models.Serialization;

#endregion

public class DepthTrackSaver : UndoableAction
{
	private List<DepthSample> mPointsToFilter;

	public List<DepthSample> GetDepthPoints()
	{
		return mPointsToFilter;
	}

	protected void SetDepthPoints(List<DepthSample> points)
	{
		mPointsToFilter = points;
	}

	protected void SaveTrackPoints()
	{
		// Grouping gives one insert call per track, with the samples in their input order.
		Dictionary<GPSDepthTrack, List<DepthSample>> dictionary = new Dictionary<GPSDepthTrack, List<DepthSample>>();
		foreach (DepthSample item in GetDepthPoints())
		{
			if (!dictionary.TryGetValue(item.Track, out var value))
			{
				value = new List<DepthSample>();
				dictionary[item.Track] = value;
			}
			value.Add(item);
		}
		foreach (KeyValuePair<GPSDepthTrack, List<DepthSample>> item2 in dictionary)
		{
			item2.Key.AddTrackPoints(item2.Value);
			new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).InsertTrackPointsAndHardness(item2.Key, item2.Value);
		}
	}
}
