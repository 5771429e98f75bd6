/*
 * Drives a sidescan channel view. It seeds gain-by-distance and slant-range correction from the
 * sidescan sonar defaults and adds both to the state that the base class saves and restores. Range
 * sets symmetric upper and lower limits, and RangeString formats the lower limit for display. The
 * context menu adds two checkable search options bound to properties of this channel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using LorroZo;
using LorroZo.ViewModels.ViewModelStateSerializers;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Views
{
public class SidescanDisplayChannel : ChannelViewModelBase
{
    public SidescanDisplayChannel(ChannelKey key, ChannelHost host)
        : base(key, SonarChannel.Sidescan, host)
    {
        // Both values come from the defaults for the combined sidescan channel, and RestoreState
        // overwrites them later.
        GainByDistCorrection = SettingsStore.GetSonarViewerDefaults().DefaultsForChannel(LorroZo.Core.eSonarChannel.SidescanBoth).GainAdjust;
        SlantRangeCorrect = SettingsStore.GetSonarViewerDefaults().DefaultsForChannel(LorroZo.Core.eSonarChannel.SidescanBoth).SlantRangeCorrect;
    }

    public override SonarViewerDisplayChannelStateSerializer SaveState()
    {
        // The base state is filled first, and RestoreState applies the two extra fields after the
        // base restore in the same way.
        var state = base.SaveState();
        state.gain_adjust = GainByDistCorrection;
        state.slant_range_correct = SlantRangeCorrect;
        return state;
    }

    public override void RestoreState(
        SonarViewerDisplayChannelStateSerializer state)
    {
        base.RestoreState(state);
        GainByDistCorrection = state.gain_adjust;
        SlantRangeCorrect = state.slant_range_correct;
    }

    protected override void OnLimitsChanged(double ping)
    {
        base.OnLimitsChanged(ping);

        // A limit change alters the bottom track and the range text, so their bindings are told to
        // refresh.
        NotifyPropertyChanged("BottomTrack");
        NotifyPropertyChanged("RangeString");
    }

    #region Properties

    public double MinRange => ChannelViewModelBase.MinVerticalDistance;

    public double Range
    {
        get => LowerLimit;
        set
        {
            // Setting the range switches AutoFit off and mirrors the limits. For example, a value
            // of 30 gives LowerLimit 30 and UpperLimit -30.
            AutoFit = false;
            LowerLimit = value;
            UpperLimit = -value;
            NotifyPropertyChanged("RangeString");
        }
    }

    public string RangeString
    {
        get
        {
            // The lower limit is multiplied by 100 before formatting, so a limit of 30 is passed
            // to the formatter as 3000.
            var r = LowerLimit * 100;

            var str = DepthFormatter.GetDepthString((r), true, eDepthUnitsSetting.Undefined);

            return str;
        }
    }

    public override List<object> BuildContextMenu()
    {
        // The base entries come first, followed by a separator and the two search toggles.
        var opts = base.BuildContextMenu();

        opts.Add(new Separator());

        var searchgoogle = new MenuItem {Header = "Automatic Google Image Search For Extents"};
        searchgoogle.Icon = new Image
        {
            Source = new BitmapImage(new Uri("/Images/google.png", UriKind.Relative)),
            Height = 23,
            Width = 23,
            Margin = new System.Windows.Thickness(-4)
        };
        searchgoogle.IsCheckable = true;
        // The binding source is this channel, not the DataContext, so checking the item reads and
        // writes the channel's property.
        searchgoogle.SetBinding(MenuItem.IsCheckedProperty,
            new System.Windows.Data.Binding("UseGoogleImageSearch") { Source = this });
        opts.Add(searchgoogle);

        var searchwikioutlines = new MenuItem { Header = "Wiki Outline/Location Automatic Search" };
        searchwikioutlines.Icon = new Image
        {
            Source = new BitmapImage(new Uri("/Images/wiki.png", UriKind.Relative)),
            Height = 23,
            Width = 23,
            Margin = new System.Windows.Thickness(-4)
        };
        searchwikioutlines.IsCheckable = true;
        searchwikioutlines.SetBinding(MenuItem.IsCheckedProperty,
            new System.Windows.Data.Binding("UseWikiLocSearch") { Source = this });
        opts.Add(searchwikioutlines);

        return opts;
    }

    #endregion
}
}
