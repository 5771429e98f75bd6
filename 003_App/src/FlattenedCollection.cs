using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using LorroZo;
using LorroZo.Core.Geo.Operations;
using LorroZo.FileHandling;
using LorroZo.Models;
using LorroZo.Models.Mosaic;
using LorroZo.Models.ProjectLayers;

public sealed partial class FlattenedCollection<T> : IEnumerable, IEnumerator,
	INotifyCollectionChanged
	where T : INotifyPropertyChanged {
	public ProgressEventHandler ItemChanged;

	public EventHandler Refreshed;

	/// <summary>
	/// Event to fire when a child collection is changed
	/// </summary>
	public event NotifyCollectionChangedEventHandler CollectionChanged;

	/// <summary>
	/// List of collections contained in this.
	/// </summary>
	private readonly List<NotifyingCollection<T>> innerCollection;

	private int _CollectionIndex;
	private int _ItemIndex;

	public FlattenedCollection()
	{
		innerCollection = new List<NotifyingCollection<T>>();
		// The enumerator starts before the first item, with the item index at -1, so the first
		// MoveNext lands on item 0.
		Reset();
	}

	public void AddItem(NotifyingCollection<T> collection)
	{
		// A collection already added is ignored, so handlers are never attached twice.
		if(!innerCollection.Contains(collection))
		{
			innerCollection.Add(collection);
			collection.ItemPropertyChanged += OnItemPropertyChanged;
			collection.CollectionChanged += OnInnerCollectionChanged;
			collection.Cleared += OnInnerCollectionCleared;
			if(CollectionChanged != null)
			{
				CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)collection));
			}
		}
	}

	public void RemoveItem(NotifyingCollection<T> collection)
	{
		if(innerCollection.Contains(collection))
		{
			innerCollection.Remove(collection);
			collection.ItemPropertyChanged -= OnItemPropertyChanged;
			collection.CollectionChanged -= OnInnerCollectionChanged;
			collection.Cleared -= OnInnerCollectionCleared;
			if(CollectionChanged != null)
			{
				CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList)collection));
			}
		}
	}

	private void OnInnerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// A Replace change carries both old and new items and is raised once to listeners.
		if(e.OldItems != null && CollectionChanged != null)
		{
			CollectionChanged(this, e);
		}
		else if(e.NewItems != null && CollectionChanged != null)
		{
			CollectionChanged(this, e);
		}
	}

	private void OnItemPropertyChanged(object sender, ValueChangedEventArgs e)
	{
		if(ItemChanged != null)
		{
			ItemChanged(this, e);
		}
	}

	/// <summary>
	/// Each enumeration gets its own position, so loops at once do not interfere.
	/// </summary>
	public IEnumerator GetEnumerator()
	{
		for(int c = 0; c < innerCollection.Count; c++)
			for(int i = 0; i < innerCollection[c].Count; i++)
				yield return innerCollection[c][i];
	}

	public object Current
	{
		get
		{
			return innerCollection[_CollectionIndex][_ItemIndex];
		}
	}

	public bool MoveNext()
	{
		bool returnValue = false;
		if(_CollectionIndex < innerCollection.Count)
		{
			// Moves within the current collection until its last item, then to item 0 of the next
			// one.
			if(_ItemIndex < innerCollection[_CollectionIndex].Count - 1)
			{
				_ItemIndex++;
				returnValue = true;
			}
			else while(_CollectionIndex < innerCollection.Count - 1)
			{
				_CollectionIndex++;
				_ItemIndex = 0;
				// An empty inner collection is skipped; the walk goes on to later collections.
				if(_ItemIndex < innerCollection[_CollectionIndex].Count)
				{
					returnValue = true;
					break;
				}
			}
		}
		return returnValue;
	}

	public void Reset()
	{
		_CollectionIndex = 0;
		_ItemIndex = -1;
	}
}

public sealed class TrackRemover : IRefreshable
{
	private GPSDepthTrack gPSDepthTrack;

	public TrackRemover(GPSDepthTrack track)
	{
		gPSDepthTrack = track;
	}

	public void Refresh()
	{
		// handle projects depth
		foreach(Project current in WorkspaceManager.Instance.WorkspaceAssets[typeof(Project)])
		{
			if(current.ContainsTrack(gPSDepthTrack))
			{
				// getExecute returns an action, and it only takes effect when invoked.
				new ProjectTrackRemoval(current, gPSDepthTrack).getExecute().Invoke();
			}
		}

		// handle mosaic
		foreach(NamedRecord current in WorkspaceManager.Instance.WorkspaceAssets[typeof(SidescanMosaic)])
		{
			((SidescanMosaic)current).RemoveSegmentsForTrack(gPSDepthTrack);
		}
	}
}
