/*
 * A single shared instance keeps a list of framework elements and switches IsHitTestVisible on all
 * of them at once. Register skips an element already listed, so each element appears once.
 */
#region Using Directives

using System.Collections.Generic;
using System.Windows;

#endregion

internal sealed class HitTestSuspender : ViewModelBase2
{
	#region Static Methods, Properties, Fields, Events

	private static HitTestSuspender _instance;

	#endregion

	#region Fields

	private readonly List<FrameworkElement> _processingVisuals = new List<FrameworkElement>();

	#endregion

	#region Constructors and Destructors

	private HitTestSuspender()
	{
	}

	/// <summary>
	/// The instance is created on the first call and returned on every later one.
	/// </summary>
	internal static HitTestSuspender GetInstance()
	{
		if (_instance == null)
		{
			_instance = new HitTestSuspender();
		}

		return _instance;
	}

	#endregion

	#region Public Methods and Operators

	internal void Register(FrameworkElement element)
	{
		if (!_processingVisuals.Contains(element))
		{
			_processingVisuals.Add(element);
		}
	}

	internal void Unregister(FrameworkElement element)
	{
		if (_processingVisuals.Contains(element))
		{
			_processingVisuals.Remove(element);
		}
	}

	/// <summary>
	/// An element registered after this call stays hit-testable until the next call. Unregistering
	/// an element does not restore its flag.
	/// </summary>
	internal void DisableHitTest()
	{
		foreach (var visual in _processingVisuals)
		{
			visual.IsHitTestVisible = false;
		}
	}

	internal void EnableHitTest()
	{
		foreach (var visual in _processingVisuals)
		{
			visual.IsHitTestVisible = true;
		}
	}

	#endregion
}
