/*
 * Event arguments that carry a list of visual components, built from a collection or from a single
 * component.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

public sealed class AssetListEventArgs : EventArgs
{
	private List<IVisualComponent> _assets;

	public AssetListEventArgs(ICollection<IVisualComponent> assets)
	{
		// A null argument leaves the list null, so GetAssets returns null. An empty collection
		// gives an empty list.
		if (assets != null)
		{
			// The items go into a new list, so adding to or removing from the caller's collection
			// later does not change these arguments.
			SetAssets(new List<IVisualComponent>());
			foreach (IVisualComponent asset in assets)
			{
				GetAssets().Add(asset);
			}
		}
	}

	public AssetListEventArgs(IVisualComponent asset)
	{
		if (asset != null)
		{
			SetAssets(new List<IVisualComponent>());
			GetAssets().Add(asset);
		}
	}

	public List<IVisualComponent> GetAssets()
	{
		return _assets;
	}

	public void SetAssets(List<IVisualComponent> assets)
	{
		_assets = assets;
	}
}
