/*
 * Builds context-menu entries for sidescan mosaic segments. For one selected item, it appends
 * segment entries to the item's own entries when the item wraps a segment. The static builders add
 * entries only when sidescan is licensed: first an add-to-mosaic submenu with a new-map target and
 * one entry per existing sidescan mosaic. For exactly one segment they then add range, opacity,
 * gain and spreading-loss sliders bound to that segment. Split, delete and edit entries follow
 * when the segment's mosaic view model reports a mosaic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Models.Mosaic;
using LorroZo.ViewModels.Mosaic;

public sealed class SegmentContextMenu : ContextMenuGenerator
{
    /// <summary>
    /// These brushes and borders are built once per process by the static constructor and shared by
    /// all instances.
    /// </summary>
    private static readonly VisualBrush _labelBrush;
    private static readonly VisualBrush _labelBrush2;
    public static readonly VisualBrush PercentOpacityBrush;
    public static readonly VisualBrush PercentDepthOpacityBrush;
    public static VisualBrush StarboardLabelBrush;
    public static VisualBrush GainLabelBrush;
    private static readonly Border _labelBorder;
    private static readonly Border _labelBorder2;

    /// <summary>
    /// Runs once before the type is first used. Every label is gray bold text painted through a
    /// VisualBrush, and two of the brushes also fill 16-by-16 borders.
    /// </summary>
    static SegmentContextMenu()
    {
        PercentOpacityBrush = new VisualBrush(new TextBlock() { Text = "Opacity", Foreground = Brushes.Gray, FontWeight = FontWeights.Bold });
        PercentDepthOpacityBrush = new VisualBrush(new TextBlock() { Text = "Depth line", Foreground = Brushes.Gray, FontWeight = FontWeights.Bold });
        StarboardLabelBrush = new VisualBrush(new TextBlock() { Text = StringTable.Lookup(303845660), Foreground = Brushes.Gray, FontWeight = FontWeights.Bold });
        GainLabelBrush = new VisualBrush(new TextBlock() { Text = StringTable.Lookup(303845676), Foreground = Brushes.Gray, FontWeight = FontWeights.Bold });
        _labelBrush = new VisualBrush(new TextBlock() { Text = StringTable.Lookup(303845692), Foreground = Brushes.Gray, FontWeight = FontWeights.Bold });
        _labelBorder = new Border() { Width = 16, Height = 16, Background = _labelBrush };
        _labelBrush2 = new VisualBrush(new TextBlock() { Text = StringTable.Lookup(303889923), Foreground = Brushes.Gray, FontWeight = FontWeights.Bold });
        _labelBorder2 = new Border() { Width = 16, Height = 16, Background = _labelBrush2 };
    }

    public SegmentContextMenu(SidescanMosaicViewModel viewModel) : base(viewModel)
    {

    }

    /// <summary>
    /// A null item gives an empty list. A segment adapter gets the segment entries after its own,
    /// and any other item gets only its own entries.
    /// </summary>
    protected override IEnumerable<object> SingleAssetMenuItems(SelectableItem item)
    {
        if (item != null)
        {
            var ret = new List<object>(item.ProvideMenuItems());

            var MosaicSegmentItem = item as SegmentViewModelAdapter;
            if (MosaicSegmentItem != null)
            {
                foreach (var obj in BuildSegmentMenuItems(MosaicSegmentItem.MosaicSegmentViewModel))
                {
                    ret.Add(obj);
                }
            }

            return ret;
        }
        return new List<object>();
    }

    /// <summary>
    /// Wraps the one segment in a list, so the per-segment sliders and commands are always
    /// included.
    /// </summary>
    public static List<object> BuildSegmentMenuItems(MosaicSegmentViewModel segment)
    {
        return BuildSegmentMenuItems(new List<MosaicSegmentViewModel> { segment });
    }

    public static List<object> BuildSegmentMenuItems(List<MosaicSegmentViewModel> segments)
    {
        // Entries work on the underlying sidescan segments. An empty list disables the submenu and
        // its new-map entry.
        var list = segments.Select(x => x.SidescanSegment).ToList();

        var retList = new List<object>();
        // Without the sidescan licence, nothing is added and an empty list is returned.
        if (Views.LicenseStatus.Instance.SideScanEnabled)
        {
            // Every sidescan mosaic in the workspace becomes an export target in the submenu.
            var sidescanMosaics = WorkspaceManager.Instance.WorkspaceAssets[typeof(SidescanMosaic)].Cast<SidescanMosaic>().ToList();

            bool isEnabled = list.Count > 0;

            var MenuItem = new MenuItem
            {
                Header = string.Format(StringTable.Lookup(303845684)),
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Images/add mosaic16.png")),
                    Height = 16,
                    Width = 16
                },
                IsEnabled = list.Count > 0
            };

            // The new-map entry passes null as the target mosaic, while the entries below pass an
            // existing mosaic along with the same segment list and flag.
            MenuItem.Items.Add(new MenuItem()
            {
                Header = "New Map",
                Command = new MosaicExportCommand(null, list, true),
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Images/SidescanMosaicAddition16.png")),
                    Height = 16,
                    Width = 16
                },
                IsEnabled = isEnabled
            });

            foreach (var mosaic in sidescanMosaics)
            {
                // This loop runs only when the list is non-empty, so IsEnabled is always true
                // here.
                MenuItem.Items.Add(new MenuItem()
                {
                    Header = mosaic.Name,
                    Command = new MosaicExportCommand(mosaic, list, true),
                    IsEnabled = sidescanMosaics.Count > 0
                });
            }

            retList.Add(MenuItem);

            // Per-segment controls appear only for exactly one segment, since each slider binds to
            // one segment's values.
            if (segments.Count == 1)
            {
                var ssi = segments[0];

                retList.Add(new Separator());
                // Each range slider gets the segment's max range, the current range for its side
                // and the name of the property it tracks on the segment. The up and down arrow
                // icons tell port from starboard.
                var maxrangeSlider = new Views.SidescanRangeSlider(ssi.MaxRange, ssi.RangePort, ssi as INotifyPropertyChanged, "RangePort", ssi) { Width = 150, Height = 20 };
                retList.Add(new MenuItem()
                {
                    Header = maxrangeSlider,
                    Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/GUI/ContextMenu/MenuIcons/upArrow24.png")), Height = 20, Width = 20, Margin = new Thickness(-4) }
                });

                var maxrangeSlider2 = new Views.SidescanRangeSlider(ssi.MaxRange, ssi.RangeStarboard, ssi as INotifyPropertyChanged, "RangeStarboard", ssi) { Width = 150, Height = 20 };
                retList.Add(new MenuItem()
                {
                    Header = maxrangeSlider2,
                    Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/GUI/ContextMenu/MenuIcons/downArrow24.png")), Height = 20, Width = 20, Margin = new Thickness(-4) }
                });

                retList.Add(new Separator());
                // The opacity, gain and spreading-loss sliders share the BlueSlider application
                // style and bind to the segment's Properties object. Slider.Value binds two-way by
                // default, so dragging writes back. Opacity spans 0 to 1, and gain and spreading
                // loss span -128 to 128.
                var style = Application.Current.FindResource("BlueSlider") as Style;
                var opacity = new Slider() { Width = 150, Minimum = 0, Maximum = 1, Style = style };
                opacity.SetBinding(Slider.ValueProperty, new Binding("Opacity") { Source = ssi.Properties });
                retList.Add(new MenuItem() { Header = opacity });

                var gain = new Slider() { Width = 150, Minimum = -128, Maximum = 128, Style = style };
                gain.SetBinding(Slider.ValueProperty, new Binding("Gain") { Source = ssi.Properties });
                retList.Add(new MenuItem()
                {
                    Header = gain,
                    Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/GUI/ContextMenu/MenuIcons/gain-symbol24.png")), Height = 20, Width = 20, Margin = new Thickness(-4) }
                });

                var tvg = new Slider() { Width = 150, Minimum = -128, Maximum = 128, Style = style };
                tvg.SetBinding(Slider.ValueProperty, new Binding("SpreadingLoss") { Source = ssi.Properties });
                retList.Add(new MenuItem()
                {
                    Header = tvg,
                    Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/GUI/ContextMenu/MenuIcons/TVGSymbol24.png")), Height = 20, Width = 20, Margin = new Thickness(-4) }
                });

                // Editing entries appear only when IsMosaic compares equal to true.
                if (ssi.SidescanMosaicViewModel.IsMosaic == true)
                {
                    retList.Add(new Separator());

                    // Splitting is enabled only when the visible window is trimmed at either end,
                    // meaning the visible start or end time differs from the segment's own.
                    retList.Add(new MenuItem()
                    {
                        Header = "Split segment",
                        Icon = new Image() { Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/CutSplit.png")), Height = 16, Width = 16 },
                        Command = new RelayCommand(add =>
                        {
                            ssi.SplitSegment();
                        }),
                        IsEnabled = (ssi.VisibleEndTimeMS != ssi.EndTimeMS) || (ssi.VisibleStartTimeMS != ssi.StartTimeMS),
                    });

                    retList.Add(new Separator());

                    // Delete uses the standard ApplicationCommands.Delete, and edit uses the app's
                    // routed Edit command. The catalog helper builds their menu items.
                    retList.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.Delete, "Delete segment"));

                    retList.Add(new Separator());

                    retList.Add(CommandIconCatalog.CreateMenuItem(LorroZo.RoutedCommands.RoutedUICommands.Edit, "Edit segment"));
                }
            }
        }

        return retList;
    }
}
