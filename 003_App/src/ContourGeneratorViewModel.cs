/*
 * Keeps a project's map layers in step with its data. Weak listeners on the project model, its
 * component tracks, the composite track and colour changes mark the project as needing
 * regeneration, while live track changes start a run at once. Every run goes through
 * regenerate_layer, which starts a fresh BackgroundWorker or, if one is busy, cancels it and
 * queues the request in _next_action. On the worker thread, generate fills a GenerationJob through
 * the hardness, volume or depth pipeline. background_work_complete then hands the job's layers to
 * the project view model, clears pending flags and starts any queued action.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using LorroZo.ViewModels;
using LorroZo.WeakEventListeners;
using Views;

public sealed class ContourGeneratorViewModel : ViewModelBase2
{
    /// <summary>
    /// None marks "nothing queued" in _next_action; generate sends None, Both and Depth alike down
    /// the depth pipeline, while Hardness and Volume each take their own path.
    /// </summary>
    public enum GenerationMode
    {
        None,
        Both,
        Depth,
        Hardness,
        Volume
    }

    private ProjectViewModel? _projectViewModel { get; set; }
    private readonly WeakEventListener<PropertyChangedEventArgs> _projectPropertyChangedEventListener;
    private readonly WeakEventListener<PropertyChangedEventArgs> _trackChangeEventListener;
    private readonly WeakEventListener<NotifyCollectionChangedEventArgs> _collectionChangeEventListener;
    /// <summary>
    /// Keeps each track's listener instances so the very same objects can be passed to
    /// RemoveListener when the track leaves ComponentTracks; the live dictionary below does the
    /// same for live changes.
    /// </summary>
    private Dictionary<GPSDepthTrack, WeakEventListener<EventArgs>> _track_change_event_listeners;
    private Dictionary<GPSDepthTrack, WeakEventListener<EventArgs>> _live_track_change_event_listeners;
    private readonly WeakEventListener<ColourChangeArgs> _colour_change_event_listener;
    /// <summary>
    /// A new worker is created for every run, so this always refers to the latest one; it stays
    /// null until the first run.
    /// </summary>
    private BackgroundWorker? _backgroundWorker = null;
    /// <summary>
    /// Action of the run in progress; it is written only when a worker is started, so generate and
    /// background_work_complete read the same value for one run.
    /// </summary>
    private GenerationMode _generate_action;
    /// <summary>
    /// Action requested while a worker was busy; a later request overwrites an earlier one, so only
    /// the latest is run once the current worker finishes.
    /// </summary>
    private GenerationMode _next_action;

    public ContourGeneratorViewModel(ProjectViewModel viewmodel)
    {

        _projectViewModel = viewmodel;

        _projectPropertyChangedEventListener = new WeakEventListener<PropertyChangedEventArgs>((sender, e) =>
        {
            // These settings only mark the depth layers as stale; the grid resolution also marks
            // the hardness layer, whose grid is resampled to that resolution.
            if (e.PropertyName == nameof(Project.MinorContourMinimum) || e.PropertyName == nameof(Project.MinorContourMaximum)
            || e.PropertyName == nameof(Project.MapGridResolution))
            {
                _projectViewModel.RegeneratePending = true;

                if (_projectViewModel.hardness_manager_view_model != null && (e.PropertyName == nameof(Project.MapGridResolution))) 
                    _projectViewModel.hardness_manager_view_model.RegeneratePending = true;
            }
        });

        // The lambda above checks the property name itself, so the registration covers the model's
        // property changes in general.
        PropertyChangedEventManager.AddListener(_projectViewModel.Model, _projectPropertyChangedEventListener, string.Empty);

        _collectionChangeEventListener = new WeakEventListener<NotifyCollectionChangedEventArgs>(Track_Collection_changed);
        CollectionChangedEventManager.AddListener(_projectViewModel.Model.ComponentTracks, _collectionChangeEventListener);

        _track_change_event_listeners = new();
        _live_track_change_event_listeners = new();

        // Tracks already present get their listeners here; tracks added later get the same pair in
        // Track_Collection_changed.
        foreach(GPSDepthTrack track in _projectViewModel.Model.ComponentTracks)
        {
            _track_change_event_listeners[track] = new WeakEventListener<EventArgs>((_, _) => 
            {
                _projectViewModel.RegeneratePending = true;
            });


            TrackChangedEventListenerManager.AddListener(track, _track_change_event_listeners[track]);

            // Unlike other track edits, a live change regenerates at once instead of only marking
            // the project pending.
            _live_track_change_event_listeners[track] = new WeakEventListener<EventArgs>((_, _) =>
            {
                regenerate_layer(GenerationMode.Both);
            });

            LiveTrackChangedEventListenerManager.AddListener(track, _live_track_change_event_listeners[track]);

        }

        _trackChangeEventListener = new WeakEventListener<PropertyChangedEventArgs>((_, _) => _projectViewModel.RegeneratePending = true);
        
        PropertyChangedEventManager.AddListener(_projectViewModel.Model.CompositeTrack, _trackChangeEventListener, nameof(Project.CompositeTrack));

        _colour_change_event_listener = new WeakEventListener<ColourChangeArgs>((_, _) => _projectViewModel.RegeneratePending = true);

        GlobalEventHub.Register2(_colour_change_event_listener);

    }

    public void StartHardnessGeneration() { regenerate_layer(GenerationMode.Hardness); }
    public void StartContourGeneration() { regenerate_layer(GenerationMode.Both); }
    public void StartVolumeAnalysis() { regenerate_layer(GenerationMode.Volume); }

    /// <summary>
    /// Keeps per-track listeners in step with ComponentTracks, detaching removed tracks and
    /// attaching new ones, and then marks the project pending for any change to the collection.
    /// </summary>
    private void Track_Collection_changed(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // generate / destroy listeners for tracks

        if (e.OldItems != null)
        {
            // Removed tracks are detached from both managers; their dictionary entries are left in
            // place and are overwritten if the same track is added again.
            foreach (GPSDepthTrack track in e.OldItems)
            {
                TrackChangedEventListenerManager.RemoveListener(track, _track_change_event_listeners[track]);
                LiveTrackChangedEventListenerManager.RemoveListener(track, _live_track_change_event_listeners[track]);

            }
        }

        if (e.NewItems != null)
        {
            foreach (GPSDepthTrack track in e.NewItems)
            {
                _track_change_event_listeners[track] = new WeakEventListener<EventArgs>((_, _) => 
                {
                    _projectViewModel.RegeneratePending = true;
                });
                TrackChangedEventListenerManager.AddListener(track, _track_change_event_listeners[track]);

                _live_track_change_event_listeners[track] = new WeakEventListener<EventArgs>((_, _) =>
                {
                    regenerate_layer(GenerationMode.Both);
                });
                LiveTrackChangedEventListenerManager.AddListener(track, _live_track_change_event_listeners[track]);

            }           
        }

        _projectViewModel.RegeneratePending = true;
    }

    /// <summary>
    /// Starts a run of the given kind or, while a worker is busy, queues it. Example: a Both
    /// request arrives during a Hardness run, so _next_action becomes Both and cancellation is
    /// requested; when that worker completes, background_work_complete sees Both queued and calls
    /// back here, and by then the worker is no longer busy, so a new worker starts.
    /// </summary>
    private void regenerate_layer(GenerationMode action)
    {
        _next_action = action;
        // Generating is raised even when the request is only queued, so the project shows as busy
        // until the queued run ends.
        _projectViewModel.Generating = true;

        if (_backgroundWorker != null && _backgroundWorker.IsBusy)
        {
            // Only asks the worker to stop; the queued action is started from
            // background_work_complete once the worker has really finished.
            _backgroundWorker.CancelAsync();
            return;
        }
        else
        {
            // The request is being started now, so nothing is left queued.
            _next_action = GenerationMode.None;
            _backgroundWorker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };

            _backgroundWorker.ProgressChanged += background_worker_progress_changed;
            _backgroundWorker.DoWork += generate;
            _backgroundWorker.RunWorkerCompleted += background_work_complete;

            // Fixed before RunWorkerAsync and left unchanged until the next worker starts, so the
            // worker thread can read it safely.
            _generate_action = action;

            // Each boundary polygon is cloned for the worker; when there are no polygons the
            // argument is null, which generate turns into an empty list.
            _backgroundWorker.RunWorkerAsync(_projectViewModel.CompositeTrackViewModel.MapBoundaryPolygons?.Select(d => d.Clone())?.ToList());
        }
    }

    private void background_worker_progress_changed(object sender, ProgressChangedEventArgs e)
    {
        // UserState carries the stage message that the pipelines pass to ReportProgress.
        Views.MainViewModel.StatusBarViewModel.StatusText = "Generating Map Layers for " + _projectViewModel.Name + ": " + e.UserState?.ToString();
        Views.MainViewModel.StatusBarViewModel.ProgressPercentage = e.ProgressPercentage;
    }

    #region background_worker

    /// <summary>
    /// Runs on the worker thread. It packs the inputs into a GenerationJob, runs the pipeline for
    /// _generate_action, and returns the job through e.Result, which background_work_complete
    /// reads.
    /// </summary>
    private void generate(object sender, DoWorkEventArgs e)
    {
        var bw = sender as BackgroundWorker;

        GenerationJob generation_parameters = new GenerationJob
        {
            gen_action = _generate_action,
            clipper_bounding_polygons = e.Argument as List<Polygon> ?? new List<Polygon>(),
            contour_spacing = _projectViewModel.ContourMapViewModel.ContourSpacing,
            units = SettingsStore.DepthUnitsSetting
        };

        if (_generate_action == GenerationMode.Hardness)
        {
            generate_composite_hardness_layer(bw, generation_parameters, null);
            e.Result = generation_parameters;
        }
        else if (_generate_action == GenerationMode.Volume)
        {
            generate_composite_volume_analysis_layer(bw, generation_parameters);
            e.Result = generation_parameters;
        }
        else
        {
            // A false result means a cancellation request was seen mid-pipeline; setting e.Cancel
            // makes the completed event report Cancelled, so no layers are applied.
            if (generate_composite_depth_layer(sender as BackgroundWorker, generation_parameters))
            {
                e.Result = generation_parameters;
                (sender as BackgroundWorker).ReportProgress(100, "complete");
            }
            else
            {
                e.Cancel = true;
            }
        }
    }

    /// <summary>
    /// Converts stage counts to a whole percentage by truncation: 4 of 10 gives 40, while 1 of 6
    /// gives 16.67 and becomes 16.
    /// </summary>
    private int calculate_progress(int total_milestones, int current_milestone)
    {
        return (int)(((current_milestone / (double)total_milestones) * 100));
    }

    /// <summary>
    /// Builds hardness contours for the active bottom type: grid the tracks with the hardness
    /// points, limit interpolation, clip to the boundaries, smooth, resample to the map grid
    /// resolution, then trace NumContours isobaths. A null at any step leaves
    /// generated_hardness_layer unset. This pipeline does not check for cancellation.
    /// </summary>
    private void generate_composite_hardness_layer(BackgroundWorker bw, GenerationJob gen, List<GPSDepthTrack>? tracks)
    {

        if (tracks == null)
            tracks = _projectViewModel.Model.Component_tracks_copy;

        var pts = _projectViewModel.Model.Hardness_points_copy(_projectViewModel.hardness_manager_view_model.ActiveBottomType);

        // With no hardness points the job comes back without a hardness layer, and the completion
        // handler then sets the layer to null.
        if (pts == null) return;

        var generated_gridded_composite_hardness = DepthGridder.GenerateFromHardnessPts(tracks, pts,
                _projectViewModel.Model.DefinedMapRange,
                _projectViewModel.MaxInterpolation,
                _projectViewModel.hardness_manager_view_model.ActiveBottomType,
                _projectViewModel.Model.MapGridResolution);

        if (generated_gridded_composite_hardness != null)
            generated_gridded_composite_hardness = DepthGridder.ApplyMaximumInterpolation(generated_gridded_composite_hardness, _projectViewModel.Model.DefinedMapRange, _projectViewModel.MaxInterpolation);

        // The null-conditional calls carry a null grid through the clip and smoothing steps.
        generated_gridded_composite_hardness = generated_gridded_composite_hardness?.clip_to_boundaries(gen.clipper_bounding_polygons);
        generated_gridded_composite_hardness = generated_gridded_composite_hardness?.Generalize(_projectViewModel.hardness_manager_view_model.Smoothing).Resample(_projectViewModel.Model.MapGridResolution);

        if (generated_gridded_composite_hardness != null)
            gen.generated_hardness_layer = IsobathBuilder.BuildIsobaths(generated_gridded_composite_hardness, _projectViewModel.hardness_manager_view_model.NumContours, gen.clipper_bounding_polygons, _projectViewModel.Model.DefinedMapRange);

    }

    /// <summary>
    /// Clips contour lines to the union of all boundary outlines and their holes. Contours are
    /// grouped by level and the levels are clipped in parallel, so the result comes back in no
    /// fixed order, and each clipped piece is a new Contour with a fresh style and its level's
    /// value.
    /// </summary>
    private static List<Contour> clip_contours_to_boundaries(List<Contour> contours, List<Polygon> boundaries)
    {
        var clipper_paths = new List<List<ClipperLib.IntPoint>>();

        foreach (Polygon boundary in boundaries)
        {
            // Outlines and holes go into one flat path list, each simplified with the even-odd
            // fill rule.
            clipper_paths.AddRange(LorroZo.Core.Geo.Operations.PolygonOperations.SimplifyPolygon(boundary.PolygonAsClipperPolygon, ClipperLib.PolyFillType.pftEvenOdd));
            clipper_paths.AddRange(LorroZo.Core.Geo.Operations.PolygonOperations.SimplifyPolygons(boundary.HolesAsClipperPolygons, ClipperLib.PolyFillType.pftEvenOdd));
        }

        var contours_by_level = new Dictionary<float, List<Contour>>();

        foreach (Contour contour in contours)
        {
            if (!contours_by_level.ContainsKey(contour.Value))
                contours_by_level[contour.Value] = new List<Contour>();

            contours_by_level[contour.Value].Add(contour);
        }

        var clipped_contours = new ConcurrentBag<Contour>();

        // Levels are clipped on several threads at once, so results are gathered in a
        // ConcurrentBag, which accepts concurrent adds.
        Parallel.ForEach(contours_by_level, level =>
        {
            foreach (PolyLine clipped in PolyLineClipper.ClipPolyLinesByPaths(level.Value.Select(c => c.PolyLine).ToList(), clipper_paths))
            {
                clipped_contours.Add(new Contour(clipped, new LineStyle2(null), level.Key));
            }
        });

        return clipped_contours.ToList();
    }

    /// <summary>
    /// Depth pipeline: grid tracks plus spot depths, apply tide, limit interpolation, smooth,
    /// derive a shaded-relief grid, resample, build major and optional minor contours, build the
    /// vector isobath layer, clip to boundaries and downsample the depth layer. It returns false
    /// only when it sees a cancellation request; a true return can still leave layers unset if a
    /// step produces no grid.
    /// </summary>
    private bool generate_composite_depth_layer(BackgroundWorker bw, GenerationJob gen)
    {
        var tracks = _projectViewModel.Model.Component_tracks_copy;

        // Spot depths are turned into depth samples at their own positions so they can join the
        // gridding as one extra track.
        var spot_depths = _projectViewModel.CompositeTrackViewModel.SpotDepthsViewModel.ViewModelComponents
        .Select(((current) =>
        {
            var depth = new DepthSample(0L);
            depth.SetDepth(((current as SpotDepthMapItem).DepthCm));
            depth.Latitude = (current as SpotDepthMapItem).Latitude;
            depth.Longitude = (current as SpotDepthMapItem).Longitude;

            return depth;
        })).ToList();


        if(spot_depths.Count > 0)
            tracks.Add(new GPSDepthTrack(spot_depths, DateTimeOffset.Now, null, default, default, default, default));

        // With no map range, or no track inside it, the job returns with no layers and is not
        // treated as cancelled.
        if (_projectViewModel.Model.DefinedMapRange == null || !DepthGridder.TracksOverlapMapRange(tracks, _projectViewModel.Model.DefinedMapRange)) return true;

        bw.ReportProgress(calculate_progress(10, 0), "Generating composite grid from depth tracks...");
        var generated_gridded_composite_depth = DepthGridder.GenerateFromTrackList(tracks, _projectViewModel.Model.DefinedMapRange, _projectViewModel.MaxInterpolation, 2, _projectViewModel.WaterLevelOffsetCM);

        // Cancellation is checked between stages; a stage already running is not interrupted.
        if (bw.CancellationPending)
        {
            return false;
        }

        bw.ReportProgress(calculate_progress(10, 1), "Populating grid with tide...");
        DepthGridder.ApplyTideStation(generated_gridded_composite_depth, _projectViewModel.Model.Tide_stations, false, _projectViewModel.WaterLevelOffsetCM);

        if (bw.CancellationPending)
        {
            return false;
        }

        bw.ReportProgress(calculate_progress(10, 2), "Removing spikes...");
        generated_gridded_composite_depth = DepthGridder.ApplyMaximumInterpolation(generated_gridded_composite_depth, _projectViewModel.Model.DefinedMapRange, _projectViewModel.MaxInterpolation);

        if (generated_gridded_composite_depth == null)
            return true;

        if (bw.CancellationPending)
        {
            return false;
        }

        bw.ReportProgress(calculate_progress(10, 4), "Clipping to boundary polygons...");

        if (bw.CancellationPending)
        {
            return false;
        }

        bw.ReportProgress(calculate_progress(10, 5), "Interpolating curvature gradient...");
        generated_gridded_composite_depth = generated_gridded_composite_depth.Generalize(_projectViewModel.SmoothingKernelSize);

        if (generated_gridded_composite_depth != null)
        {
            // The shaded-relief grid is taken from the smoothed grid before it is resampled to the
            // map grid resolution, with its own resolution derived from the grid and 2500.
            gen.generated_shaded_relief_layer = generated_gridded_composite_depth.Resample(DepthGridder.GetResolutionForMaxCells(generated_gridded_composite_depth, 2500));
            generated_gridded_composite_depth = generated_gridded_composite_depth.Resample(_projectViewModel.Model.MapGridResolution);
        }

        if (bw.CancellationPending)
        {
            return false;
        }

        if (generated_gridded_composite_depth == null)
            return true;

        // Shorelines are buffered only when boundary polygons were supplied.
        if (gen.clipper_bounding_polygons != null && gen.clipper_bounding_polygons.Count > 0)
        {
            generated_gridded_composite_depth.buffer_shorelines(2);
            gen.generated_shaded_relief_layer?.buffer_shorelines(2);
        }

        bw.ReportProgress(calculate_progress(10, 6), "Generating contours and bins...");
        // Contour levels come from the populated depth range and the contour spacing; major levels
        // span the whole range.
        var depth_scale = new DepthScale(generated_gridded_composite_depth.min_populated_z, generated_gridded_composite_depth.max_populated_z, _projectViewModel.ContourMapViewModel.ContourSpacing);
        List<PolygonNode> major_isobaths = IsobathBuilder.BuildContourRange(generated_gridded_composite_depth, depth_scale.GetMajorTicks(), float.MinValue, float.MaxValue);

        // When minor contours are limited, the project's minimum and maximum bound them; otherwise
        // the float extremes leave them unbounded.
        float minor_contour_minimum = _projectViewModel.ContourMapViewModel.LimitMinorContours ? (float)_projectViewModel.Model.MinorContourMinimum : float.MinValue;
        float minor_contour_maximum = _projectViewModel.ContourMapViewModel.LimitMinorContours ? (float)_projectViewModel.Model.MinorContourMaximum : float.MaxValue;

        gen.major_contours = new List<Contour>();
        // Each polyline of each isobath node becomes a contour at that node's depth, and the set
        // is then clipped to the boundaries.
        major_isobaths.ForEach(node => node.GetPolyLines().ForEach(line => gen.major_contours.Add(new Contour(line, new LineStyle2(null), node.Depth))));
        gen.major_contours = clip_contours_to_boundaries(gen.major_contours, gen.clipper_bounding_polygons);

        // Stays null when minor contours are switched off, which distinguishes "off" from an empty
        // list.
        gen.minor_contours = null;
        if (_projectViewModel.ContourMapViewModel.GenerateMinorContours)
        {
            gen.minor_contours = new List<Contour>();
            IsobathBuilder.BuildContourRange(generated_gridded_composite_depth, depth_scale.GetMinorTicks(), minor_contour_minimum, minor_contour_maximum)
                .ForEach(node => node.GetPolyLines().ForEach(line => gen.minor_contours.Add(new Contour(line, new LineStyle2(null), node.Depth))));
            gen.minor_contours = clip_contours_to_boundaries(gen.minor_contours, gen.clipper_bounding_polygons);
        }

        bw.ReportProgress(calculate_progress(10, 7), StringTable.Lookup(303872660));

        // The vector isobath layer is built only in vector colour mode; otherwise
        // generated_isobath_layer stays unset.
        if (_projectViewModel.ColourMode == eColourMode.Vector)
        {
            List<PolygonNode> empty_isobaths = IsobathBuilder.TraceEmptyContours(2147483645, generated_gridded_composite_depth);
            bw.ReportProgress(calculate_progress(10, 7), StringTable.Lookup(303872688));
            gen.generated_isobath_layer = IsobathBuilder.CreateIsobathLayer(generated_gridded_composite_depth, _projectViewModel.ContourMapViewModel.ContourSpacing, empty_isobaths, major_isobaths, gen.clipper_bounding_polygons, _projectViewModel.Model.DefinedMapRange);
        }

        if (bw.CancellationPending)
        {
            return false;
        }

        bw.ReportProgress(calculate_progress(10, 8), StringTable.Lookup(303872863));
        // Contours were traced from the unclipped grid and clipped as lines; the grid itself is
        // clipped only here.
        generated_gridded_composite_depth = generated_gridded_composite_depth.clip_to_boundaries(gen.clipper_bounding_polygons);

        if (gen.generated_shaded_relief_layer != null)
            gen.generated_shaded_relief_layer = gen.generated_shaded_relief_layer.clip_to_boundaries(gen.clipper_bounding_polygons);

        if (generated_gridded_composite_depth == null)
            return true;

        // The stored depth layer is a resample of the clipped grid at a resolution derived from
        // the grid and 500.
        gen.generated_depth_layer = generated_gridded_composite_depth.Resample(DepthGridder.GetResolutionForMaxCells(generated_gridded_composite_depth, 500));

        if (bw.CancellationPending)
        {
            return false;
        }

        bw.ReportProgress(calculate_progress(10, 10), "complete");

        return true;
    }

    /// <summary>
    /// Volume pipeline: the same gridding, tide, interpolation limit and smoothing as the depth
    /// pipeline, then clipping and a depth histogram at the contour spacing and sediment reference
    /// depth. It returns false on a cancellation request, but generate stores the job whatever it
    /// returns.
    /// </summary>
    private bool generate_composite_volume_analysis_layer(BackgroundWorker bw, GenerationJob gen)
    {
        var tracks = _projectViewModel.Model.Component_tracks_copy;

        var spot_depths = _projectViewModel.CompositeTrackViewModel.SpotDepthsViewModel.ViewModelComponents
.Select(((current) =>
{
    var depth = new DepthSample(0L);
    depth.SetDepth(((current as SpotDepthMapItem).DepthCm));
    depth.Latitude = (current as SpotDepthMapItem).Latitude;
    depth.Longitude = (current as SpotDepthMapItem).Longitude;

    return depth;
})).ToList();


        if (spot_depths.Count > 0)
            tracks.Add(new GPSDepthTrack(spot_depths, DateTimeOffset.Now, null, default, default, default, default));

        // As in the depth pipeline, no map range or no overlapping track ends the run with no
        // volume layer.
        if (_projectViewModel.Model.DefinedMapRange == null || !DepthGridder.TracksOverlapMapRange(tracks, _projectViewModel.Model.DefinedMapRange)) return true;

        bw.ReportProgress(calculate_progress(6, 0), "Generating composite grid from depth tracks...");
        var generated_gridded_composite_depth = DepthGridder.GenerateFromTrackList(tracks, _projectViewModel.Model.DefinedMapRange, _projectViewModel.MaxInterpolation, 1, _projectViewModel.WaterLevelOffsetCM);

        if (bw.CancellationPending)
        {
            return false;
        }

        bw.ReportProgress(calculate_progress(6, 1), "Populating grid with tide...");
        DepthGridder.ApplyTideStation(generated_gridded_composite_depth, _projectViewModel.Model.Tide_stations, false, _projectViewModel.WaterLevelOffsetCM);

        if (bw.CancellationPending)
        {
            return false;
        }

        bw.ReportProgress(calculate_progress(6, 2), "Removing spikes...");
        generated_gridded_composite_depth = DepthGridder.ApplyMaximumInterpolation(generated_gridded_composite_depth, _projectViewModel.Model.DefinedMapRange, _projectViewModel.MaxInterpolation);

        if(generated_gridded_composite_depth == null)
            return true;

        if (bw.CancellationPending)
        {
            return false;
        }

        if (bw.CancellationPending)
        {
            return false;
        }

        bw.ReportProgress(calculate_progress(6, 4), "Interpolating curvature gradient...");
        generated_gridded_composite_depth = generated_gridded_composite_depth.Generalize(_projectViewModel.SmoothingKernelSize);

        bw.ReportProgress(calculate_progress(6, 5), "Clipping to boundary polygons...");
        generated_gridded_composite_depth = generated_gridded_composite_depth.clip_to_boundaries(gen.clipper_bounding_polygons);

        bw.ReportProgress(calculate_progress(6, 6), "Refreshing horizontal slice...");
        var volumeAnalysisViewmodel = new DepthHistogram(generated_gridded_composite_depth);
        volumeAnalysisViewmodel.Recalculate(_projectViewModel.ContourMapViewModel.ContourSpacing, _projectViewModel.VolumeAnalysisViewModel.SedimentReferenceDepthForAnalysis);


        gen.generated_volume_analysis_layer = volumeAnalysisViewmodel;

        return true;
    }

    /// <summary>
    /// Runs when the worker finishes. After a success it applies the job's layers for the finished
    /// action and clears the pending flags; after an error it reports it; after a cancellation it
    /// applies nothing. It then starts any queued action.
    /// </summary>
    private void background_work_complete(object sender, RunWorkerCompletedEventArgs e)
    {
        // Only the depth pipeline sets Cancel, and only after regenerate_layer has requested
        // cancellation and queued an action, so a cancelled run is always followed by that queued
        // run, which keeps Generating raised.
        if (!e.Cancelled)
        {
            if (e.Error != null)
            {
                // Running out of memory gets a message to the user; any other error goes to the
                // exception reporter.
                if (e.Error is OutOfMemoryException)
                {
                    MessageBoxHelper.ShowMessage("Out of Memory", @"Out of Memory", @"Failed to generate grid for project """ + _projectViewModel.Model.Name + "\"; not enough memory. Please ensure project files are fully loaded in memory and try again.", null, false);
                }
                else
                {
                    ExceptionReporter.ReportException(e.Error);
                }
                _projectViewModel.Generating = false;
            }
            else
            {
                var result = e.Result as GenerationJob;
                // Hardness updates only the active bottom type's layer; None, Both and Depth hand
                // the whole job to the layer manager.
                if(_generate_action == GenerationMode.Hardness)
                {
                    _projectViewModel.ProjectMapLayerManagerViewModel.set_hardness_layer(_projectViewModel.hardness_manager_view_model.ActiveBottomType, result?.generated_hardness_layer);
                }
                else if(_generate_action != GenerationMode.Volume)
                {
                    _projectViewModel.ProjectMapLayerManagerViewModel.set_depth_layer(result);
                }

                if(_generate_action == GenerationMode.Volume)
                {
                    _projectViewModel.VolumeAnalysisViewModel.DefineGridDepthsForAnalysis(result.generated_volume_analysis_layer);
                }
                else if (result?.generated_depth_layer != null && _generate_action != GenerationMode.Hardness)
                {
                    _projectViewModel.Model.DepthGrid = result.generated_depth_layer;
                    _projectViewModel.Model.ShadedReliefDepthGrid = result.generated_shaded_relief_layer;
                    // An empty grid clears the 3D model instead of refreshing it.
                    if(_projectViewModel.Model.DepthGrid.Width > 0 && _projectViewModel.Model.DepthGrid.Height > 0)
                    {
                        _projectViewModel._3DModelViewModel.RefreshModel();
                    }
                    else
                    {
                        _projectViewModel._3DModelViewModel.ClearModel();
                    }
                    
                    _projectViewModel.Model.updated();
                }

                _projectViewModel.Generating = false;

                // Only depth runs clear the project's pending flag, because hardness and volume
                // runs do not rebuild the depth layers.
                if (_generate_action != GenerationMode.Hardness && _generate_action != GenerationMode.Volume)
                    _projectViewModel.RegeneratePending = false;

                if(_projectViewModel.hardness_manager_view_model != null)
                    _projectViewModel.hardness_manager_view_model.RegeneratePending = false;

            }


        }

        if(_next_action != GenerationMode.None)
        {
            regenerate_layer(_next_action);
        }
    }

    #endregion

}
