/*
 * Keeps the on-screen order of sonar channels as an observable list and lets the user rearrange it
 * by drag and drop. The constructor rebuilds the order from a saved layout, matching each saved
 * channel against the supplied view models. DragOver and Drop then swap two entries in place and
 * notify the handlers registered through AddChangedHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GongSolutions.Wpf.DragDrop;
using LorroZo.Core;
using LorroZo.SonarViewerDX;
using Views;

public sealed class ChannelDropHandler : IDropTarget
{
    private NotifyingCollection<ChannelItem> channels;
    private readonly SonarViewerViewModel sonarViewerVm;
    /// <summary>
    /// Multicast delegate combined and removed by AddChangedHandler and RemoveChangedHandler, and
    /// invoked only after a successful swap in Drop.
    /// </summary>
    private LoadedEventHandler itemsChanged;

    public ChannelDropHandler(SonarViewerViewModel vm, List<SonarChannelViewModel> initialChannels, LorroZo.ViewModels.ViewModelStateSerializers.SonarViewerStateSerializer initialSonarLayout)
    {
        this.sonarViewerVm = vm;
        var layoutSettings = new SonarLayoutSettings(initialSonarLayout);

        //Build a sorted indexed, by the defined by SonarChannelLayoutSetting, list of the channels so
        //they can be placed in the correct order on screen after reloading the layout.
        var settings =
            new SortedList<int, SonarChannelLayoutSettings>();

        foreach (var layout in layoutSettings.SonarChannelLayoutSettings)
        {
            // Indexes are clamped to 0..3 and then pushed up past taken slots, so a clash can land
            // above 3: saved indexes 2, 2, 3 end up as 2, 3, 4.
            layout.Index = Math.Max(0, Math.Min(layout.Index, 3));

            if (settings.ContainsKey(layout.Index))
            {
                // In case Index is already there, move it to the next free index
                while (settings.ContainsKey(layout.Index))
                {
                    layout.Index++;
                }
            }

            settings[layout.Index] = layout;
        }

        // SortedList enumerates by ascending key, so channels are appended in saved screen order
        // whatever order the layout listed them in.
        foreach (var layout in settings)
        {
            AddToOrderedListBasedOnScreenOrdering(layout.Value.Channel,initialChannels,layout.Value.Visibile);
        }
    }

    public SonarViewerViewModel SonarViewerViewModel => sonarViewerVm;
    public NotifyingCollection<ChannelItem> Channels => channels ?? (channels =
                                                     new NotifyingCollection<ChannelItem>());

    public void DragOver(IDropInfo dropInfo)
    {
        var sourceItem = dropInfo.Data as ChannelItem;
        var targetItem = dropInfo.TargetItem as ChannelItem;

        // A null target still differs from the source, so the highlight shows there too; Drop then
        // ignores it.
        if (sourceItem != targetItem)
        {
            dropInfo.DropTargetAdorner = typeof(DropTargetHighlightAdorner);
            dropInfo.Effects = System.Windows.DragDropEffects.Move;
        }
    }

    public int IndexOfChannel(eSonarChannel channel)
    {
        var sonarChannel = Channels.FirstOrDefault(x => x.Channel == channel);
        // A channel that isn't in the list reports 0, the same as the first slot.
        return sonarChannel == null ? 0 : Channels.IndexOf(sonarChannel);
    }

    public void Drop(IDropInfo dropInfo)
    {
        var sourceItem = dropInfo.Data as ChannelItem;
        var targetItem = dropInfo.TargetItem as ChannelItem;

        if (sourceItem != null && targetItem != null && sourceItem != targetItem)
        {
            int sourceIndex = Channels.IndexOf(sourceItem);
            int targetIndex = Channels.IndexOf(targetItem);

            // Swaps the two slots rather than inserting: dragging A onto C in [A, B, C, D] gives
            // [C, B, A, D].
            Channels[sourceIndex] = targetItem;
            Channels[targetIndex] = sourceItem;

            itemsChanged?.Invoke(this, new EventArgs());
        }
    }

    public void AddChangedHandler(LoadedEventHandler handler)
    {
        itemsChanged += handler;
    }

    public void RemoveChangedHandler(LoadedEventHandler handler)
    {
        itemsChanged -= handler;
    }

    private void AddToOrderedListBasedOnScreenOrdering(eSonarChannel channel, List<SonarChannelViewModel> channels, bool visibility)
    {
        var info = channels.FirstOrDefault(x => x.Channel == channel);

        if (info != null)
        {
            var channelModel = new ChannelItem(channel, this, info, visibility);
            Channels.Add(channelModel);
        }
        else
        {
            // Channels with no matching view model get a SonarChannelViewModel2 built from the
            // channel and handler only, so the saved visibility isn't applied to them.
            var summaryModel = new SonarChannelViewModel2(channel, this);
            Channels.Add(summaryModel);
        }
    }

    public bool IsChannelVisibleElsewhere(eSonarChannel channel)
    {
        // True when any other entry is visible; the state of the given channel itself is not
        // consulted.
        return Channels.Any(a => a.Visible && a.Channel != channel);
    }
}
