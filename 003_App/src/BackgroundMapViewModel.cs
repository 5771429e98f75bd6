/*
 * Pairs an image map layer view model with a flag saying whether it is meant for image export, as
 * a selectable item whose two values are fixed at construction.
 */
using System;
using System.Windows;
using LorroZo.ViewModels.ProjectLayers;

#region ImageExportContext

public sealed class ImageExportContext : SelectableItem
{
    private readonly ImageMapLayerViewModel imageMapLayerViewModel;

    private readonly bool forImageExport;

    #region Constructor

    public ImageExportContext(ImageMapLayerViewModel imageMapLayerViewModel, bool forImageExport)
    {
        this.imageMapLayerViewModel = imageMapLayerViewModel;
        this.forImageExport = forImageExport;
    }

    #endregion

    #region Properties

    public ImageMapLayerViewModel ImageMapLayerViewModel => imageMapLayerViewModel;

    public bool ForImageExport => forImageExport;

    #endregion
}

#endregion
