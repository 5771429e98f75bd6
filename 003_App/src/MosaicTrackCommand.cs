using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LorroZo.Models;
using LorroZo.Models.Mosaic;

/// <summary>
/// Adds the sidescan of tracks to a mosaic, creating a new mosaic first if none is given
/// </summary>
internal sealed class MosaicTrackCommand : ICommand
{
    private SidescanMosaic mosaic_;
    private readonly List<GPSDepthTrack> tracks_;

    internal MosaicTrackCommand(SidescanMosaic mosaic, IEnumerable<GPSDepthTrack> tracks)
    {
        mosaic_ = mosaic;
        tracks_ = new List<GPSDepthTrack>(tracks);
    }

    public bool CanExecute(object parameter)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object parameter)
    {
        if (mosaic_ == null)
        {
            mosaic_ = NewSidescanMosaicCommand.CreateSidescanMosaic();
        }
        if (mosaic_ != null && tracks_.Count > 0)
        {
            new AddSidescanSegments(mosaic_, tracks_.Select(t => SidescanTrackView.FromTrack(t, mosaic_))).getExecute()();
        }
    }
}
