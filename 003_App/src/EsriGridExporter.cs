/*
 * Exports the project's depth data as an ESRI text grid file chosen through a save dialog. The
 * WriteFile command asks for a path, disables the write button and starts a BackgroundWorker that
 * runs generate_grid. That method grids the tracks and spot depths, merges in off-screen tracks,
 * interpolates gaps, clips to the map boundary polygons, smooths the grid and resamples it to
 * CellSize. Each stage reports progress and checks for cancellation. On completion,
 * on_worker_completed re-enables the button and, when there was no error or cancellation and a
 * layer was produced, writes that layer to the chosen file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.ViewModels;

public sealed class EsriGridExporter : ViewModelBase
{
    private readonly ProjectViewModel project_vm;

    private BackgroundWorker write_worker;
    /// <summary>
    /// Grid resampling factor, kept within 1 to MAX_CELL_SIZE by the CellSize setter.
    /// </summary>
    private int cell_size = 1;
    /// <summary>
    /// Passed to write_esri_grid when the file is written; true by default.
    /// </summary>
    private bool negate_depths = true;

    private string output_progress_text;

    private double output_progress_value;

    private bool write_button_enabled = true;

    /// <summary>
    /// Set on the calling thread before the worker starts and read again in on_worker_completed, so
    /// the worker itself never touches the dialog.
    /// </summary>
    private string write_file_name;

    public EsriGridExporter(ProjectViewModel project)
    {
        project_vm = project;
    }

    public System.Windows.Input.ICommand WriteFile => new RelayCommand(a => output_to_file());
    public int MAX_CELL_SIZE => 20;

    public int CellSize
    {
        get => cell_size;
        set
        {
            // Values outside 1..MAX_CELL_SIZE are ignored silently: the field keeps its old value
            // and no property-changed event is raised.
            if (value > 0 && value <= MAX_CELL_SIZE)
            {
                cell_size = value;
                OnPropertyChanged("CellSize");
            }
        }
    }

    public bool NegateDepths
    {
        get => negate_depths;
        set
        {
            negate_depths = value;
            OnPropertyChanged("NegateDepths");
        }
    }

    public string ProgressText
    {
        get => output_progress_text;
        set
        {
            output_progress_text = value;
            OnPropertyChanged("ProgressText");
        }
    }

    public double ProgressValue
    {
        get => output_progress_value;
        set
        {
            output_progress_value = value;
            OnPropertyChanged("ProgressValue");
        }
    }

    public bool WriteButtonEnabled
    {
        get => write_button_enabled;
        set
        {
            write_button_enabled = value;
            OnPropertyChanged("WriteButtonEnabled");
        }
    }

    private void output_to_file()
    {
        var fileDialog = new Microsoft.Win32.SaveFileDialog
        {
            Filter = "ESRI Text Grids (*Grd.txt) | *Grd.txt",
            FilterIndex = 1,
            FileName = string.Empty
        };

        var result = fileDialog.ShowDialog();
        // ShowDialog returns a nullable bool, so cancelling or closing the dialog gives false or
        // null and nothing is started.
        if (!(result == true)) return;

        write_file_name = fileDialog.FileName;

        // Re-enabled only in on_worker_completed, which sets it back to true on every outcome.
        WriteButtonEnabled = false;

        write_worker = new BackgroundWorker {WorkerReportsProgress = true};
        write_worker.ProgressChanged += on_progress_changed;
        write_worker.WorkerSupportsCancellation = true;
        write_worker.DoWork += (a, d) =>
        {
            // The boundary polygons arrive as the worker argument; the job object carries them
            // into generate_grid and carries the finished layer back out through d.Result.
            var sync_answer = new GenerationJob
            {
                clipper_bounding_polygons = d.Argument as List<Polygon>
            };

            // False means a pending cancellation was seen between stages; true covers both a
            // finished grid and early exits that leave generated_depth_layer null.
            if (generate_grid(a as BackgroundWorker, sync_answer))
            {
                d.Result = sync_answer;
                (a as BackgroundWorker).ReportProgress(100, "Building csv file...");
            }
            else
            {
                // Marks the run cancelled, so on_worker_completed skips both error handling and
                // writing.
                d.Cancel = true;
            }
            base.InvalidateCommands();
        };
        write_worker.RunWorkerCompleted += on_worker_completed;

        // The polygon list is built from Clone() results on the calling thread before the worker
        // starts, and it becomes the DoWork argument.
        write_worker.RunWorkerAsync(project_vm.CompositeTrackViewModel.MapBoundaryPolygons.Select(a => a.Clone()).ToList());
    }

    private void on_progress_changed(object sender, ProgressChangedEventArgs e)
    {
        // Every stage message gets the same prefix, for example "Interpolating Grid: Smoothing
        // Grid Data...".
        ProgressText = "Interpolating Grid: " + e.UserState;
        ProgressValue = e.ProgressPercentage;
    }

    private bool generate_grid(BackgroundWorker backgroundWorker, GenerationJob work)
    {
        var tracks = project_vm.Model.Component_tracks_copy;
        // Each spot depth item becomes a DepthSample with its DepthCm value and coordinates, so
        // spot soundings are gridded together with the recorded tracks.
        var spotpts = project_vm.CompositeTrackViewModel.SpotDepthsViewModel.ViewModelComponents.Select(a =>
        {
            var spot = a as SpotDepthMapItem;
            var t = new DepthSample(0L);
            t.SetDepth(spot.DepthCm);
            t.Latitude = spot.Latitude;
            t.Longitude = spot.Longitude;
            return t;
        }).ToList();

        // All spot samples go into one extra track appended to the track list.
        if (spotpts.Count > 0)
            tracks.Add(new GPSDepthTrack(spotpts, DateTimeOffset.Now, null, null, null, null, 0L));

        //ensure depth range is complete
        if (project_vm.Model.DefinedMapRange == null) return true;
        // When the tracks do not overlap the defined map range, the method returns true without a
        // layer, so the export ends with no file and no message.
        if (!DepthGridder.TracksOverlapMapRange(tracks, project_vm.Model.DefinedMapRange)) return true;

        // process the points into our new data 
        backgroundWorker.ReportProgress(take_ten(5, 0), "Calculating Grid...");
        var output = DepthGridder.GenerateFromTrackList(tracks, project_vm.Model.DefinedMapRange, project_vm.MaxInterpolation, 1, project_vm.WaterLevelOffsetCM);

        if (backgroundWorker.CancellationPending) return false;

        // combine off screen tracks
        backgroundWorker.ReportProgress(take_ten(5, 1), "Combining off screen boundary tracks");
        DepthGridder.combine_around_gridded_area(output, project_vm.Model.GetOffscreenTracks(), false, project_vm.WaterLevelOffsetCM);

        if (backgroundWorker.CancellationPending) return false;

        // interpolate the grid
        backgroundWorker.ReportProgress(take_ten(5, 2), "Interpolating Internal Gaps...");
        // A null result here also ends the export without a file while still counting as success.
        output = DepthGridder.ApplyMaximumInterpolation(output, project_vm.Model.DefinedMapRange, project_vm.MaxInterpolation);
        if (output == null) return true;

        if (backgroundWorker.CancellationPending)
            return false;

        // remove data outside the map boundary contour
        backgroundWorker.ReportProgress(take_ten(5, 3), "Cutting Grid Into Boundary Shape...");
        // Clips to the polygons supplied through the job rather than reading the view model again
        // on the worker thread.
        output = output.clip_to_boundaries(work.clipper_bounding_polygons);


        if (backgroundWorker.CancellationPending) return false;

        // smooth the interpolated data

        backgroundWorker.ReportProgress(take_ten(5, 4), "Smoothing Grid Data...");
        // Smoothing uses the project's kernel size, and Resample then applies CellSize, so
        // CellSize affects only this last stage.
        if (output != null)
            output = output
            .Generalize(project_vm.SmoothingKernelSize)
            .Resample(CellSize);

        if (output == null) return true;
        // take_ten(5, 5) = 5/5*100 = 100, the final progress value.
        backgroundWorker.ReportProgress(take_ten(5, 5), "Building csv file...");

        work.generated_depth_layer = output;

        return true;
    }

    private void on_worker_completed(object sender, RunWorkerCompletedEventArgs e)
    {
        WriteButtonEnabled = true;
        // A cancelled run only re-enables the button; project_vm.Generating is reset only on the
        // error path below.
        if (!e.Cancelled)
        {
            // Error is checked before Result is read because RunWorkerCompletedEventArgs.Result
            // throws when Error is set.
            if (e.Error != null)
            {
                // Out-of-memory failures get a user-facing explanation, and any other exception
                // goes to ExceptionReporter.
                if (e.Error is OutOfMemoryException)
                {
                    MessageBoxHelper.ShowMessage("Error", "Error",
                        $"There was a problem creating points from {project_vm.Model.Name}.\n\nThis is likely caused by a portion of data with no quality measurements above your water quality filter. Making it difficult to average the depths in this area.\n\nWe recommend trimming or stopping the recording of any lost data packets before off-loading the device.",
                        null, false);
                }
                else
                {
                    ExceptionReporter.ReportException(e.Error);
                }
                project_vm.Generating = false;
                return;
            }

            // Write as ESRI Grid
            var answer = (e.Result as GenerationJob);
            // Null when generate_grid returned early without a layer; in that case no file is
            // written.
            if (answer?.generated_depth_layer != null)
            {
                answer.generated_depth_layer.write_esri_grid(write_file_name, NegateDepths);
            }
        }
    }

    /// <summary>
    /// Turns step p of v into a whole percentage by truncation: take_ten(5, 2) = (2/5)*100 = 40, so
    /// the five stages report 0, 20, 40, 60, 80 and 100.
    /// </summary>
    private int take_ten(int v, int p)
    {
        return (int) (((double) p / v) * 100);
    }
}
