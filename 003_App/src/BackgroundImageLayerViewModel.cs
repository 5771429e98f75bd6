/*
 * Presents one background image as a selectable layer entry. Any property change on the image is
 * passed on as a visual-asset change, and the entry holds its own show and opacity state. Its
 * context menu offers commands that open the image's editor or delete the image through the
 * workspace, plus an opacity slider bound to the image object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using LorroZo.Models;
using Views;

public sealed class BackgroundImageLayerViewModel : SelectableItem
{
    private BackgroundImage _backgroundImage;
    /// <summary>
    /// Kept in a field so the listener stays reachable, because PropertyChangedEventManager holds
    /// it only weakly.
    /// </summary>
    private readonly WeakEventListener<PropertyChangedEventArgs> _layerChanged;
    bool _show = false;
    double _opacity = 1d;

    public BackgroundImageLayerViewModel(BackgroundImage bgImage)
    {
        BackgroundImage = bgImage;
        // The handler ignores the event details and raises VisualAssetChanged with this view
        // model.
        _layerChanged = new WeakEventListener<PropertyChangedEventArgs>((e, d) => { VisualAssetChanged?.Invoke(this); });
        // An empty property name subscribes to changes of every property of the image.
        PropertyChangedEventManager.AddListener(bgImage, _layerChanged, string.Empty);
    }

    public BackgroundImage BackgroundImage
    {
        get => _backgroundImage;
        internal set => _backgroundImage = value;
    }

    public string Name => BackgroundImage.Name;

    public override void Edit()
    {
        // Makes the view model that MainViewModel finds for this image the active one in the main
        // view.
        MainViewHost.Instance.ActiveViewModel =
            MainViewModel.FindViewModel(BackgroundImage, true);
    }

    public bool Show
    {
        get => _show;
        set
        {
            _show = value;
            OnPropertyChanged(nameof(Show));
        }
    }

    public double Opacity
    {
        get => _opacity;
        set
        {
            _opacity = value;
            OnPropertyChanged(nameof(Opacity));
        }
    }

    public override IEnumerable<object> ProvideMenuItems()
    {
        // New controls are built on every call, so each menu gets its own items and its own slider
        // binding.
        var l = new List<object>
        {
            new MenuItem
            {
                Header = "Unload",
                Command = new RelayCommand(EditCommand),
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Resources/materialDesign/discoverWhite.png")),
                    Height = 16,
                    Width = 16,
                }
            },
            new MenuItem
            {
                Header = "Delete",
                Command = new RelayCommand(DeleteCommand),
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Resources/materialDesign/deleteWhite.png")),
                    Height = 16,
                    Width = 16,
                }
            },
            new Separator(),
        };
        var opacity = new Slider
        {
            Width = 100,
            Minimum=0,
            Maximum=1,
        };
        // With the image object as Source, the slider reads and writes the image's own Opacity
        // across the 0 to 1 range set above.
        var binding = new Binding(nameof(Opacity))
        {
            Source = BackgroundImage,
        };

        opacity.SetBinding(Slider.ValueProperty, binding);
        l.Add(opacity);

        return l;
    }

    private void EditCommand(object obj)
    {
        Edit();
    }

    private void DeleteCommand(object obj)
    {
        // Deletes through the workspace manager, passing a one-element list that holds only this
        // image.
        WorkspaceManager.Instance.DeleteAssets(new List<BackgroundImage> { BackgroundImage }, true);
    }
}
