using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LorroZo.Models.Mosaic;

/// <summary>
/// Copies segments into a mosaic, creating a new mosaic first if none is given, and optionally
/// opens the mosaic afterwards.
/// </summary>
internal sealed class MosaicExportCommand : ICommand
{
    private SidescanMosaic mosaic_;
    private readonly List<SidescanTrackView> segments_;
    private readonly bool open_;

    internal MosaicExportCommand(SidescanMosaic mosaic, List<SidescanTrackView> segments, bool open)
    {
        mosaic_ = mosaic;
        segments_ = segments;
        open_ = open;
    }

    public bool CanExecute(object parameter)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    /// <summary>
    /// Each segment is cloned into the target mosaic, so the source mosaic keeps its own.
    /// </summary>
    public void Execute(object parameter)
    {
        if (mosaic_ == null)
        {
            mosaic_ = NewSidescanMosaicCommand.CreateSidescanMosaic();
        }
        if (mosaic_ != null && segments_.Count > 0)
        {
            var copies = segments_.Select(s => s.Clone() as SidescanTrackView).ToList();
            copies.ForEach(c => c.SetMosaic(mosaic_));
            new AddSidescanSegments(mosaic_, copies).getExecute()();
            if (open_)
            {
                Views.MainViewHost.Instance.ActiveViewModel = Views.MainViewModel.FindViewModel(mosaic_, true);
            }
        }
    }
}
