/*
 * Declares global delegate types for events and callbacks; most take a sender plus an argument
 * object, while a few pass a layer, item, value or nothing. Several share both shape and argument
 * type yet remain separate types.
 */
using System;
using System.Collections.Specialized;

public delegate void ItemEventHandler(object sender, DepthRangeEventArgs e);
public delegate void SimpleEventHandler(object sender, EventArgs e);
public delegate void DeviceEventHandler(object sender, DeviceArgs e);
/// <summary>
/// StatusEventHandler, ExportEventHandler and ErrorEventHandler all take ViewportEventArgs, but C#
/// delegate types with identical signatures do not convert to each other, so a handler stored as
/// one cannot be assigned to a field of another without wrapping it.
/// </summary>
public delegate void StatusEventHandler(object sender, ViewportEventArgs e);
public delegate void ItemActionHandler(LabelValue value);
public delegate void ModelEventHandler(object sender, ColourChangeArgs e);
public delegate void SelectableEventHandler(VisualAssetLayerBase layer, SelectableItem item);
public delegate void DataEventHandler(object sender, ValueChangedEventArgs2 e);
public delegate void ValueEventHandler(object sender, ScaleChangedEventArgs e);
public delegate void ProgressEventHandler(object sender, ValueChangedEventArgs e);
public delegate void DoubleEventHandler(object sender, double value);
public delegate void BoundsEventHandler(object sender, BoundsArgs e);
public delegate void ViewEventHandler(object sender, DepthChangedEventArgs e);
public delegate void TrackChangedHandler(object sender, EventArgs e);
public delegate void ResultEventHandler(object sender, MapPointEventArgs e);
public delegate void ClosedEventHandler(object sender, EventArgs e);
public delegate void LoadedEventHandler(object sender, EventArgs e);
/// <summary>
/// CollectionChangedHandler is the only user of System.Collections.Specialized here, through
/// NotifyCollectionChangedEventArgs.
/// </summary>
public delegate void CollectionChangedHandler(VisualAssetLayerBase layer, NotifyCollectionChangedEventArgs e);
public delegate void ChangeEventHandler(object sender, HardnessUpdatedArgs e);
public delegate void ExportEventHandler(object sender, ViewportEventArgs e);
public delegate void ExtentEventHandler(object sender, ExtentChangedEventArgs e);
public delegate void ActionHandler();
public delegate void SelectionChangedHandler(SelectableItem item);
public delegate void OptionEventHandler(object sender, ExtentChangedEventArgs e);
public delegate void ViewModelEventHandler(object sender, HardnessUpdatedArgs e);
public delegate void HeadingEventHandler(object sender, DoubleValuesEventArgs e);
public delegate void ErrorEventHandler(object sender, ViewportEventArgs e);
