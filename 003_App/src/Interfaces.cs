/*
 * Declares small contracts used across the app for bounds access, value conversion, record
 * binding, handler storage, track buffering, colouring, profile reading, rendering, refreshing,
 * menus and range tracking.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;

/// <summary>
/// IBoundsProvider and IRectProvider declare the same five members but are distinct types, so an
/// object implementing one cannot be passed where the other is expected unless it implements both.
/// </summary>
internal interface IBoundsProvider
{
    float GetLeft();
    float GetTop();
    float GetRight();
    float GetBottom();
    void SetBounds(Rect bounds);
}

public interface IValueConverter2
{
    object Convert(object value);
    object ConvertBack(object value);
}

internal interface IVisualBinder
{
    void Bind(SonarRecord record);
    void Unbind();
}

public interface IEventHolder
{
    /// <summary>
    /// Handlers here and in ILiveTrackHolder and IHandlerStore are exchanged through get and set
    /// methods rather than events, so a caller can read the stored delegate or hand over a new one,
    /// which an event does not allow outside its declaring type.
    /// </summary>
    DataEventHandler GetHandler();
    void SetHandler(DataEventHandler handler);
}

public interface ITrackPointBuffer
{
    void AddPoint(DepthSample point);
    List<DepthSample> GetPoints();
}

public interface IColouredItem : ICloneable
{
    Brush CreateBrush();
    Color Color { get; }
    IColourSource GetStyle();
}

internal interface ISounderProfileReader
{
    List<TrackFileItem> ReadProfiles(string path, string name, GPSSounderProfile profile);
}

public interface IExtentRenderer : IDisposable
{
    BitmapSource RenderBitmap(Size size, GeographicExtent extent);
}

public interface IDirectXRenderer
{
    void Render();
    void Attach(SharpDX.Direct3D11.Device device);
    void ReleaseResources();
}

public interface IRefreshable
{
    void Refresh();
}

internal interface IRectProvider
{
    float GetLeft();
    float GetTop();
    float GetRight();
    float GetBottom();
    void SetBounds(Rect bounds);
}

public interface ILiveTrackHolder
{
    ValueEventHandler GetHandler();
    void SetHandler(ValueEventHandler handler);
}

public interface IMenuProvider
{
    IEnumerable<object> ProvideMenuItems();
}

public interface IRangeValue
{
    double GetMinimum();
    void SetMinimum(double minimum);
    double GetMaximum();
    void SetMaximum(double maximum);
    void AddValue(double value);
    double GetValue();
}

public interface IRenderable
{
    void ReleaseDeviceResources();
}

public interface IHandlerStore
{
    DeviceEventHandler GetChangedHandler();
    void SetChangedHandler(DeviceEventHandler handler);
    ViewEventHandler GetSelectedHandler();
    void SetSelectedHandler(ViewEventHandler handler);
}
