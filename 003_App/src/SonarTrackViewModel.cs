/*
 * Editing model for a sonar track's depth samples. It works on copies of the track's points, so
 * edits stay local until RefreshTrackPoints pushes them back to the track view model. Range
 * interpolation marks the copy dirty. Closing asks the user to confirm discarding unsaved edits.
 * Lookups by time use binary search, so TrackPoints must stay sorted the way DepthSample compares.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using LorroZo.UserControls;
using Views;

public sealed class SonarTrackViewModel : ViewModelBase
{
    private readonly ChannelDropHandler mr_ChannelList;
    private readonly List<SonarChannelViewModel> mr_AvailableChannels;
    private bool m_IsDirty;
    private List<DepthSample> m_TrackPoints;
    private readonly SonarViewerViewModel mr_SonarViewerViewModel;

    public SonarTrackViewModel(SonarViewerViewModel a_SonarViewerViewModel)
    {
        mr_SonarViewerViewModel = a_SonarViewerViewModel;
        TrackPoints = new List<DepthSample>();
        foreach (DepthSample item in mr_SonarViewerViewModel.TrackViewModel.Model.Track_points)
        {
            // Each point is copied, so edits here do not change the track's own samples.
            TrackPoints.Add(item.Copy());

        }
    }
    public ChannelDropHandler SonarChannelList => mr_ChannelList;
    public void RefreshTrackPoints() => mr_SonarViewerViewModel.TrackViewModel.UpdateTrackPoints(TrackPoints);
    protected override void ConfirmClose()
    {
        // A refused discard cancels the close. Otherwise the dirty flag is cleared before the base
        // close runs.
        if (ConfirmDiscard() == false)
        {
            return;
        }
        m_IsDirty = false;
        base.ConfirmClose();
    }
    public bool ConfirmDiscard()
    {
        // With no edits, close proceeds without asking. A null or false dialog result counts as a
        // refusal.
        if (!m_IsDirty)
        {
            return true;
        }

        bool? flag = new ConfirmDialog
        {
            DataContext = new MessageDialogText
            {
                Title = "Discard Track Changes",
                Header = "Discard Track Changes",
                DetailsText = "Discard changes made to the track?"
            },
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Owner = Application.Current.MainWindow
        }.ShowDialog();
        return flag == true;
    }
    public List<SonarChannelViewModel> AvailableChannels => mr_AvailableChannels;
    public void InterpolateRange(Point start, Point end)
    {
        // A range with no horizontal width is ignored and does not mark the track dirty.
        if (Math.Abs(end.X - start.X) < 1E-07)
        {
            return;
        }
        Point point = (start.X < end.X) ? start : end;
        Point point2 = (start.X < end.X) ? end : start;
        DepthSample searchKey = new DepthSample(0L);
        searchKey.SetOrder((int)point.X);
        // The key's order is the left X truncated to int. A miss yields the complement of the
        // insertion point, the first sample ordered after the key.
        int firstIndex = TrackPoints.BinarySearch(searchKey);
        if (firstIndex < 0)
        {
            firstIndex = Math.Max(0, ~firstIndex);
        }
        // Set before the loop, so it holds even when no sample falls in the range.
        m_IsDirty = true;
        for (int i = firstIndex; i < TrackPoints.Count; i++)
        {
            DepthSample trackPoint = TrackPoints[i];
            if (trackPoint.GetOrder() > point2.X)
            {
                break;
            }
            // Linear interpolation between the endpoints. Example: start (10, 5), end (20, 15),
            // sample order 14 gives 5 + 4/10·10 = 9.
            double depth = point.Y + (trackPoint.GetOrder() - point.X) / (point2.X - point.X) * (point2.Y - point.Y);
            if (!double.IsNaN(depth) && !double.IsInfinity(depth))
            {
                trackPoint.SetDepth(depth);
            }
        }
        OnPropertyChanged(StringTable.Lookup(303896804));
    }
    public void NotifyPointEdited(DepthSample trackpoint)
    {
        OnPropertyChanged(StringTable.Lookup(303896804));
    }
    public DepthSample FindNearestPoint(double time_span)
    {
        DepthSample searchKey = new DepthSample(0L);
        searchKey.SetOrder((int)time_span);
        // A miss steps back to the sample before the insertion point, clamped to 0. The next line
        // clamps to the last index, so the list must not be empty.
        int index = TrackPoints.BinarySearch(searchKey);
        if (index < 0)
        {
            index = Math.Max(0, ~index - 1);
        }
        index = Math.Min(index, TrackPoints.Count - 1);
        // Moves to the following sample when it is closer. Example: orders 10, 20, 30 and time 24
        // keep 20, while time 26 picks 30.
        if (index < TrackPoints.Count - 1 && Math.Abs(TrackPoints[index + 1].GetOrder() - time_span) < Math.Abs(TrackPoints[index].GetOrder() - time_span))
        {
            index++;
        }
        return TrackPoints[index];
    }
    public List<DepthSample> TrackPoints { get => m_TrackPoints; private set => m_TrackPoints = value; }
    public GeoPlotterVisualProvider VisualProvider => mr_SonarViewerViewModel.TrackViewModel.VisualProvider;
    public SonarViewerViewModel SonarViewerViewModel => mr_SonarViewerViewModel;
}
