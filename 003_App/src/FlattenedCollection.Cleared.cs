using System;
using System.ComponentModel;

public sealed partial class FlattenedCollection<T>
{
	/// <summary>
	/// A cleared child collection reports a reset with no old items, which the change handler
	/// passes over, so listeners are told through Refreshed instead.
	/// </summary>
	private void OnInnerCollectionCleared(object sender, EventArgs e)
	{
		if(Refreshed != null)
		{
			Refreshed(this, e);
		}
	}
}
