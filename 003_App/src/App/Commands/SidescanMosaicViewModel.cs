/*
 * Presents a sidescan mosaic model on a map plotter: it keeps one MosaicSegmentViewModel per track
 * view in the model and handles rendering, selection, filtering and export. As each segment is
 * added, section geometry is built for every channel from sonar index entries and cached per track
 * and depth level. Weak listeners follow the model's segment collection, the selection manager and
 * the plotter's mouse mode. Region selections are clipped to the union of visible segment extents
 * and feed the export dialog. The four export methods render on a worker thread and reset the busy
 * flag on the UI thread; filter changes and segment removals go through an undo manager.
 */
using LorroZo.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using LorroZo.FileHandling.NativeImporters;
using LorroZo.Models;
using LorroZo.Models.Mosaic;
using LorroZo.Models.Serialization;
using LorroZo.Utils;
using Color = System.Windows.Media.Color;
using System.Windows.Media.Imaging;
using GeographicExtent = LorroZo.Core.Geo.Geometry.GeographicExtent;

namespace App.Commands
{
	public sealed class SidescanMosaicViewModel : ViewModelBase3, IDisplayable, IExtentSource
	{
		/// <summary>
		/// Created lazily on first access with a null argument, so each view model has its own undo
		/// history for filter and removal actions.
		/// </summary>
		private UndoRedoManager _undoManager;
		public UndoRedoManager UndoManager
		{
			get
			{
				if (_undoManager == null)
				{
					_undoManager = new UndoRedoManager(null);
				}
				return _undoManager;
			}
		}

		private bool _addActive;
		private List<Color> _cmap;
		/// <summary>
		/// Cache of generated section geometry: outer key is the track, inner key the depth level
		/// (channel); filled by AddSectionsToCache and read by GetSections and
		/// GetSectionStatistics.
		/// </summary>
		private Dictionary<GPSDepthTrack, Dictionary<DepthLevel, CachedSections>> _renderedImages;
		private SidescanMosaic _mosaic;
		private LayerCollection _visualLayer;
		private LorroZo.UserControls.GeoPlotterVisualProvider _visualProvider;
		private PositionInfo _sharedPositionInfo;
		private ExtentProvider _extentProvider;
		private readonly WeakEventListener<PropertyChangedEventArgs> _visualProviderPropertyChangedEventHandler;
		private readonly WeakEventListener<NotifyCollectionChangedEventArgs> _segmentsContainerPropertyChangedEventHandler;
		private readonly WeakEventListener<PropertyChangedEventArgs> _selectionManagerPropertyChangedEventHandler;
		private WaypointLayerViewModel _waypointViewModelManager;
		private SidescanRenderer _renderer;
		private bool _sidescanRegionSelected = false;
		private GeographicExtent _selectedRegion;
		private MosaicSegmentViewModel _selectedSegment;
		private AssetCollection<MosaicSegmentViewModel> _segments;
		private GeographicExtent _extent;
		/// <summary>
		/// Set while an export or tile operation runs; the region-selection handler ignores input
		/// and the export commands report CanExecute false until it is cleared.
		/// </summary>
		private bool _isOperationInProgress;
		private MosaicDisplayViewModel _properties;

		/// <summary>
		/// A new RelayCommand is built on each read.
		/// </summary>
		public ICommand ApplyFilters
		{
			get { return new RelayCommand(_ => CommitFilterChanges()); }
		}
		/// <summary>
		/// Each segment view model adds its own entries to the old and new lists, so all segments'
		/// filter changes become a single undoable action that can be reverted in one step.
		/// </summary>
		public void CommitFilterChanges()
		{
			var oldSegments = new List<SidescanTrackView>();
			var newSegments = new List<SidescanTrackView>();
			foreach (var rec in SegmentViewModels)
			{
				rec.AddSegmentFilters(oldSegments, newSegments);
			}
			UndoManager.Execute(new SidescanMosaicSegmentFilterAction(Mosaic, newSegments, oldSegments));
		}

		public SidescanMosaicViewModel(SidescanMosaic model, LayerCollection visualLayer = null, LorroZo.UserControls.GeoPlotterVisualProvider visualProvider = null, bool addActive = true, PositionInfo sharedPositionInfo = null)
		{
			_mosaic = model;
			_sharedPositionInfo = sharedPositionInfo;
			// The display properties' ApplyFilters event is wired to CommitFilterChanges, so a
			// request from the properties panel follows the same undoable path as the command.
			Properties = new MosaicDisplayViewModel(model.Properties, null, model.TrackReview);
			Properties.ApplyFilters += CommitFilterChanges;
			if (visualLayer != null)
				_visualLayer = visualLayer;
			else
				_visualLayer = new LayerCollection();
			// The renderer is created before any segments are added, because AddSidescanSegment
			// and the exports read it through GetRenderer.
			_renderer = new SidescanRenderer(_visualLayer, this, 500, addActive);
			_extentProvider = new ExtentProvider(this);
			_extentProvider.ExtentProvider = true;
			_addActive = addActive;
			if (addActive)
				_visualLayer.AddActiveVisual(1000, _extentProvider);
			// A caller-supplied provider is used as is; only a locally built provider gets the
			// mosaic context menu and a waypoint layer, so WaypointViewModelManager stays null
			// when a provider is passed in.
			if (visualProvider != null)
			{
				_visualProvider = visualProvider;
			}
			else
			{
				var provider = new LorroZo.UserControls.GeoPlotterVisualProvider(_visualLayer, true, 2, false, null);
				provider.ShowCrop = true;
				_visualProvider = provider;
				VisualProvider.ContextMenuGenerator = new MosaicContextMenuGenerator(this, VisualProvider.SelectionManager);
				_waypointViewModelManager = new WaypointLayerViewModel(_visualLayer, 2000, VisualProvider.SelectionManager, false, null);
				VisualProvider.GeoPlotterVisualPinDropped += _waypointViewModelManager.OnPinDropped;
				VisualProvider.SelectionManager.MultiSelectionManager.WaypointViewModelManager = _waypointViewModelManager;
			}
			// Segments already in the model are added now; later changes arrive through the
			// collection listener registered below.
			foreach (SidescanTrackView segment in model.SidescanSegments)
			{
				AddSidescanSegment(segment);
			}
			// Region selections count only in RegionSelect mode, while auto refresh is active and
			// no export runs.
			VisualProvider.GeoPlotterVisualSelectionComplete += (sender, args) =>
			{
				if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.RegionSelect && _addActive && !_isOperationInProgress)
				{
					// An empty or zero-width/zero-height rectangle clears the current selection.
					if (args.SelectedRegion == null || args.SelectedRegion.Width == 0 || args.SelectedRegion.Height == 0)
					{
						_selectedRegion = null;
						SidescanRegionSelected = false;
						return;
					}
					// The selection is clipped to the union of visible segment extents; if it does
					// not overlap them, the earlier selection and flag are left as they were.
					var intersection = GetVisibleExtent();
					if (intersection != null && intersection.Overlaps(args.SelectedRegion))
					{
						_selectedRegion = intersection.Intersection(args.SelectedRegion);
						SidescanRegionSelected = true;
					}
				}
			};
			// The listener is held in a readonly field so it lives as long as this view model,
			// since the WPF weak event managers do not keep it alive themselves.
			_segmentsContainerPropertyChangedEventHandler = new WeakEventListener<NotifyCollectionChangedEventArgs>((sender, args) =>
			{
				// Old items are processed before new ones, so a Replace change first drops the old
				// segment view model and then adds the new one.
				if (args.OldItems != null)
				{
					foreach (SidescanTrackView item in args.OldItems)
					{
						RemoveSidescanSegment(item);
					}
				}

				if (args.NewItems != null)
				{
					foreach (SidescanTrackView item in args.NewItems)
					{
						AddSidescanSegment(item);
					}
				}
				// If the selected segment is no longer in the list, the selection moves to the
				// first remaining segment.
				if (SelectedSegment != null && !SegmentViewModels.Contains(SelectedSegment) &&
				    SegmentViewModels.Count > 0)
				{
					SelectedSegment = SegmentViewModels[0];
				}
			});
			CollectionChangedEventManager.AddListener(model.SidescanSegments, _segmentsContainerPropertyChangedEventHandler);
			if (_visualProvider.SelectionManager != null)
			{
				_selectionManagerPropertyChangedEventHandler = new WeakEventListener<PropertyChangedEventArgs>(OnSelectionManagerPropertyChanged);
				PropertyChangedEventManager.AddListener(_visualProvider.SelectionManager, _selectionManagerPropertyChangedEventHandler, String.Empty);
			}
			_visualProviderPropertyChangedEventHandler = new WeakEventListener<PropertyChangedEventArgs>((view, args) =>
			{
				// Any change of plotter mouse mode discards the pending region selection.
				if (args.PropertyName == "VisualPlotterMouseMode")
				{
					_selectedRegion = null;
					SidescanRegionSelected = false;
				}
			});
			PropertyChangedEventManager.AddListener(_visualProvider, _visualProviderPropertyChangedEventHandler, String.Empty);
		}

		public bool IsTrackReview
		{
			get { return _mosaic.TrackReview; }
		}

		public bool IsMosaic
		{
			get { return !_mosaic.TrackReview; }
		}

		public override String ImageSource
		{
			get { return "/GarroTro;component/Assets/Images/transect-icon.png"; }
		}

		/// <summary>
		/// Toggles whether the renderer is active and whether the extent provider stays in the
		/// layer's active visuals.
		/// </summary>
		public void SetAutoRefresh(bool grouped)
		{
			_addActive = grouped;
			if (GetRenderer() != null)
				GetRenderer().SetActive(grouped);
			if (grouped)
			{
				_visualLayer.AddActiveVisual(600, _extentProvider);
				return;
			}
			_visualLayer.RemoveActiveVisual(_extentProvider);
		}

		public AssetCollection<ColorPalette> PaletteCollection
		{
			get
			{
				return PaletteFactory.RGBPalettes;
			}
		}
		public PaletteDefinition SelectedPalette
		{
			get { return Properties.Palette; }
			set
			{
				Properties.Palette = value;
				_cmap = ConvertPaletteToList(value);
				OnPropertyChanged("Palette");
			}
		}

		public List<Color> Palette
		{
			get
			{
				if (_cmap == null)
				{
					_cmap = ConvertPaletteToList(Properties.Palette);
				}
				return _cmap;
			}
		}

		/// <summary>
		/// Builds a 256-entry lookup: index 0 is transparent, and indices 1..255 take the palette
		/// in reverse, so i = 1 reads palette value 255 and i = 255 reads value 1.
		/// </summary>
		private List<Color> ConvertPaletteToList(PaletteDefinition pal)
		{
			List<Color> colors = new List<Color>();
			colors.Add(Colors.Transparent);
			for (int i = 1; i < 256; i++)
			{
				colors.Add(pal.GetColor(256 - i, 256, 1f, false));
			}
			return colors;
		}

		/// <summary>
		/// Renaming updates the model and saves it right away; asyncSave returns a delegate that is
		/// invoked immediately.
		/// </summary>
		public override String Name
		{
			get { return _mosaic.Name; }
			set
			{
				_mosaic.Name = value;
				new AsyncSaver(_mosaic, "Tracks").asyncSave()();
				OnPropertyChanged("Name");
			}
		}

		private Dictionary<GPSDepthTrack, Dictionary<DepthLevel, CachedSections>> RenderedImages
		{
			get
			{
				if (_renderedImages == null)
				{
					_renderedImages = new Dictionary<GPSDepthTrack, Dictionary<DepthLevel, CachedSections>>();
				}
				return _renderedImages;
			}
		}

		public Samples CreateTrackOverlay(GPSDepthTrack track)
		{
			return OverlayFactory.GetSamples(track);
		}

		/// <summary>
		/// Returns null when the track or channel has no cached sections, for example when source
		/// files were missing or no usable index entries were found.
		/// </summary>
		public List<SectionPoint> GetSections(GPSDepthTrack track, DepthLevel channel)
		{
			if (RenderedImages.ContainsKey(track))
			{
				var dict = RenderedImages[track];
				if (dict.ContainsKey(channel))
				{
					return dict[channel].GetSections();
				}
			}
			return null;
		}

		/// <summary>
		/// Only non-empty results are cached, so a track with no sections stays uncached and
		/// generation runs again the next time that segment is added.
		/// </summary>
		private void AddSectionsToCache(GPSDepthTrack track, DepthLevel mode, Samples samples)
		{
			var recs = GenerateSections(track, mode, samples);
			if (recs != null && samples != null && recs.Count > 0)
			{
				if (!RenderedImages.ContainsKey(track))
				{
					RenderedImages[track] = new Dictionary<DepthLevel, CachedSections>();
				}
				// The statistics are computed once here, with the channel mapped from the depth
				// level, and stored next to the sections they describe.
				RenderedImages[track][mode] = new CachedSections(recs, new SectionStatistics(track, samples, ChannelMapper.GetChannel(mode)));
			}
		}

		public SectionStatistics GetSectionStatistics(GPSDepthTrack track, DepthLevel channel)
		{
			if (RenderedImages.ContainsKey(track))
			{
				var dict = RenderedImages[track];
				if (dict.ContainsKey(channel))
				{
					return dict[channel].GetStatistics();
				}
			}
			return null;
		}

		/// <summary>
		/// Turns the sonar index entries of one track channel into map sections, each with a
		/// position span, bearing, turn radius and rotations at its ends.
		/// </summary>
		private List<SectionPoint> GenerateSections(GPSDepthTrack track, DepthLevel level, Samples samples)
		{
			// Without the source files no index can be read or built, so null is returned and
			// nothing is cached.
			if (!TrackSourceFiles.EnsureSourceFilesExist(track))
			{
				return null;
			}
			int channel = (int)ChannelMapper.GetChannel(level);
			var entries = new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).GetSonarIndexEntries(track.Id, channel);
			// With no stored index, one is built from the channel's sonar file and written to the
			// database, so the next call reads it instead of rebuilding.
			if (entries.Count == 0)
			{
				entries = new SonarIndexBuilder().BuildIndex(track, track.Filenames[channel], channel, samples);
				new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).InsertSonarFile(entries, track.Id, track.Filenames[channel], channel);
			}

			var sections = new List<SectionPoint>();
			double previousBearing = double.MinValue;
			SectionPoint previous = null;
			// Entries with no pings are dropped before the loop, so they can never become a
			// section or affect the turn angles.
			entries.RemoveAll(IsEmptyEntry);
			foreach (var entry in entries)
			{
				// A zero-length time span gives no usable geometry, so it is skipped; previous and
				// previousBearing still refer to the last section that was added.
				if (entry.time_offset_ms == entry.end_time)
				{
					continue;
				}
				Point start = samples.GetPosition(entry.time_offset_ms);
				Point end = samples.GetPosition(entry.end_time);
				double bearing = GPSCoordinate.bearing_point_to_point_degrees(end.Y, end.X, start.Y, start.X);
				double distance = GPSCoordinate.distance_point_to_point_metres(end.Y, end.X, start.Y, start.X);
				double startHeading = samples.GetHeading(entry.time_offset_ms);
				double endHeading = samples.GetHeading(entry.end_time);
				// The turn radius comes from the chord length and the heading change between the
				// entry's start and end. With equal headings the divisor is zero, so the result is
				// positive infinity, or NaN when the distance is also zero.
				double radius = Math.Abs(distance / (2d * Math.Sin(GPSCoordinate.DegreesToRadians(Math.Abs(endHeading - startHeading)))));
				SectionPoint section = SectionBuilder.Create(level, entry, bearing, radius, 1d, start, end);
				// The first section has no predecessor, so its start rotation and the last
				// section's end rotation are never set here.
				if (previousBearing != double.MinValue && previous != null)
				{
					double turn = previousBearing - bearing;
					// The turn is wrapped into the range -180..180: with a previous bearing of 350
					// and a current bearing of 10, 340 becomes -20.
					if (Math.Abs(turn) > 180d)
					{
						turn -= 360 * Math.Sign(turn);
					}
					// Half of the turn goes to each side of the joint, so in the example above the
					// new section starts at -10 and the previous one ends at the same -10, and
					// adjacent sections meet without a gap.
					turn /= 2d;
					section.SetStartRotation(turn);
					previous.SetEndRotation(section.GetStartRotation());
				}
				sections.Add(section);
				previous = section;
				previousBearing = bearing;
			}
			return sections;
		}

		private bool HasSectionsInCache(GPSDepthTrack track, DepthLevel channel)
		{
			return RenderedImages.ContainsKey(track) && RenderedImages[track].ContainsKey(channel);
		}

		public SidescanMosaic Mosaic
		{
			get { return _mosaic; }
		}
		public MosaicDisplayViewModel Properties
		{
			get { return _properties; }
			private set { _properties = value; }
		}
		public LayerCollection VisualLayer
		{
			get { return _visualLayer; }
		}

		public LorroZo.UserControls.GeoPlotterVisualProvider VisualProvider
		{
			get { return _visualProvider; }
			set
			{
				_visualProvider = value;
				OnPropertyChanged("VisualProvider");
			}
		}

		public WaypointLayerViewModel WaypointViewModelManager
		{
			get { return _waypointViewModelManager; }
		}

		internal SidescanRenderer GetRenderer()
		{
			return _renderer;
		}

		internal void SelectPoint(Point p)
		{
			// The plotter takes Y before X.
			_visualProvider.center_on_position(p.Y, p.X);
		}

		public bool SidescanRegionSelected
		{
			get { return _sidescanRegionSelected; }
			set
			{
				_sidescanRegionSelected = value;
				OnPropertyChanged("SidescanRegionSelected");
			}
		}

		/// <summary>
		/// The export uses the region stored by the last valid selection; it may be null, in which
		/// case ShowExportDialog uses the whole visible extent.
		/// </summary>
		public ICommand ExportSelectedRegion
		{
			get
			{
				return new RelayCommand(
					(object c) => ShowExportDialog(_selectedRegion), (object c) => { return !_isOperationInProgress; }
					);
			}
		}

		/// <summary>
		/// Reacts only to the one property whose name is looked up in the string table, and maps
		/// the plotter's selected asset back to its segment view model.
		/// </summary>
		private void OnSelectionManagerPropertyChanged(object s, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == StringTable.Get(1109241676))
			{
				var visual = _visualProvider.SelectionManager.SelectedAsset as SelectableAsset;
				// Assets that are not SelectableAsset, or that already match the current segment,
				// are ignored, so the setter is not run again with an unchanged value.
				if (visual != null && visual.MosaicSegmentViewModel != _selectedSegment)
				{
					SelectedSegment = visual.MosaicSegmentViewModel;
				}
			}
		}

		/// <summary>
		/// Sections for every channel of the segment are generated and cached before its view model
		/// is created, and channels already cached for that track are not rebuilt.
		/// </summary>
		public void AddSidescanSegment(SidescanTrackView segment)
		{
			foreach (DepthLevel mode in segment.getAvailableChannelTypes())
			{
				if (!HasSectionsInCache(segment.getTrackData(), mode))
				{
					AddSectionsToCache(segment.getTrackData(), mode, OverlayFactory.GetSamples(segment.getTrackData()));
				}
			}
			SegmentViewModels.Add(new MosaicSegmentViewModel(this, segment));
			// The overall extent is recomputed from all segment view models after each addition.
			Extent = GetOverallExtent();
		}

		public void RemoveSidescanSegment(SidescanTrackView segment)
		{
			// Only the first view model wrapping this segment is removed, and the selection is
			// cleared if it pointed at it.
			var seg = SegmentViewModels.FirstOrDefault(n => n.SidescanSegment == segment);
			if (seg != null)
			{
				SegmentViewModels.Remove(seg);
				if (SelectedSegment == seg)
					SelectedSegment = null;
			}
		}

		//Added methods for history storage system
		public void RemoveSegment(SidescanTrackView segment)
		{
			List<SidescanTrackView> segments = new List<SidescanTrackView>();
			segments.Add(segment);
			RemoveSegments(segments);
		}

		public void RemoveSegments(List<SidescanTrackView> segments)
		{
			// Removal goes through the undo manager as an action on the model; the view models
			// follow through the collection listener.
			UndoManager.Execute(new SidescanMosaicSegmentRemoveAction(Mosaic, segments));
		}

		/// <summary>
		/// Returns null when there are no segments; otherwise the union of every segment's extent,
		/// visible or not.
		/// </summary>
		private GeographicExtent GetOverallExtent()
		{
			GeographicExtent rv = null;
			foreach (var svm in SegmentViewModels)
			{
				if (rv == null)
				{
					rv = svm.Extent;
				}
				else
				{
					rv = rv.Union(svm.Extent);
				}
			}
			return rv;
		}

		public MosaicSegmentViewModel SelectedSegment
		{
			get
			{
				// With nothing stored, the getter reports the first segment without storing it, so
				// _selectedSegment stays null until it is set.
				if (_selectedSegment == null && SegmentViewModels.Count > 0)
				{
					return SegmentViewModels[0];
				}
				return _selectedSegment;
			}
			set
			{
				if (value != _selectedSegment)
				{
					_selectedSegment = value;
					// The plotter's selection is synchronised to the visual for the new segment
					// when a selection manager exists.
					if (_visualProvider.SelectionManager != null)
						_visualProvider.SelectionManager.SetSelectedAsset(_extentProvider.GetVisual(_selectedSegment), false);
					OnPropertyChanged("SelectedSegment");
				}
			}
		}

		public AssetCollection<MosaicSegmentViewModel> SegmentViewModels
		{
			get
			{
				if (_segments == null)
				{
					_segments = new AssetCollection<MosaicSegmentViewModel>();
				}
				return _segments;
			}
		}

		public GeographicExtent Extent
		{
			get { return _extent; }
			set
			{
				_extent = value;
				OnPropertyChanged("Extent");
			}
		}

		/// <summary>
		/// Builds the mosaic's context menu: filter toggle, gain and brightness sliders
		/// (-128..128), saturation (0..100) and contrast (0..10) sliders, tiling, save, the
		/// plotter's own items, then undo/redo entries.
		/// </summary>
		public IEnumerable<object> ProvideMenuItems(ContextMenu menu)
		{
			List<object> rv = new List<object>();
			var apply = new MenuItem()
			{
				Header = "Apply filters",
				Icon = new Image() { Source = new BitmapImage(new Uri("/Assets/Images/filter-icon.png", UriKind.RelativeOrAbsolute)), Height = 23, Width = 23, Margin = new Thickness(-4) },
				IsCheckable = true
			};
			// Binding paths come from the string table, and every control binds directly to
			// Properties, so changes apply without further code here.
			apply.SetBinding(MenuItem.IsCheckedProperty, new System.Windows.Data.Binding(StringTable.Get(1109251322)) { Source = Properties });
			rv.Add(apply);
			rv.Add(new Separator());
			var load = new Slider
			{
				Width = 150,
				Minimum = -128,
				Maximum = 128
			};
			load.SetBinding(RangeBase.ValueProperty, new System.Windows.Data.Binding(StringTable.Get(1109251209)) { Source = Properties });
			rv.Add(new MenuItem()
			{
				Header = load,
				Icon = new Image() { Source = new BitmapImage(new Uri("/Assets/Images/AddIcon.png", UriKind.RelativeOrAbsolute)), Height = 23, Width = 23, Margin = new Thickness(-4) }
			});

			var brightness = new Slider
			{
				Width = 150,
				Minimum = -128,
				Maximum = 128
			};
			brightness.SetBinding(RangeBase.ValueProperty, new System.Windows.Data.Binding(StringTable.Get(1109251226)) { Source = Properties });
			rv.Add(new MenuItem()
			{
				Header = brightness,
				Icon = new Image() { Source = new BitmapImage(new Uri("/Assets/Images/Lightbulb.png", UriKind.RelativeOrAbsolute)), Height = 23, Width = 23, Margin = new Thickness(-4) }
			});

			rv.Add(new Separator());

			var osaturation = new Slider
			{
				Width = 150,
				Minimum = 0,
				Maximum = 100,
				Background = MosaicContextMenuGenerator.SaturationBackground
			};
			osaturation.SetBinding(RangeBase.ValueProperty, new System.Windows.Data.Binding(StringTable.Get(1109142237)) { Source = Properties });
			rv.Add(new MenuItem()
			{
				Header = osaturation
			});
			var ocontrast = new Slider
			{
				Width = 150,
				Minimum = 0,
				Maximum = 10,
				Background = MosaicContextMenuGenerator.ContrastBackground
			};
			ocontrast.SetBinding(RangeBase.ValueProperty, new System.Windows.Data.Binding(StringTable.Get(1109142066)) { Source = Properties });
			rv.Add(new MenuItem()
			{
				Header = ocontrast
			});
			rv.Add(new Separator());
			rv.Add(new MenuItem()
			{
				Header = "Tile mosaic into folders",
				Command = TileMosaic,
				Icon = new Image() { Source = new BitmapImage(new Uri("/Assets/Images/Tile.png", UriKind.RelativeOrAbsolute)), Height = 18, Width = 18, Margin = new Thickness(-2) }
			});

			rv.Add(new Separator());
			rv.Add(new MenuItem { Header = "Save",
				Command = new RelayCommand(
								(object c) => {
									// Saves only this mosaic model.
									WorkspaceManager.Instance.SaveModels(new List<NamedRecord> { Mosaic }, true);
								} )
				 ,
				Icon = new Image()
				{ Source = new BitmapImage(new Uri("/Assets/Images/Save-icon.png", UriKind.RelativeOrAbsolute)), Height = 16, Width = 16 }
			});
			rv.Add(new Separator());
			foreach (var visU in VisualProvider.ProvideMenuItems())
			{
				rv.Add(visU);
			}
			rv.Add(new Separator());
			foreach (object item in UndoManager.CreateMenuItems())
			{
				rv.Add(item);
			}
			// Waypoint undo entries, which come from a static manager, are shown only when there
			// is something to undo or redo.
			if (WaypointLayerViewModel.GetUndoManager().CanRedo() || WaypointLayerViewModel.GetUndoManager().CanUndo())
			{
				rv.Add(new Separator());
				foreach (object item in WaypointLayerViewModel.GetUndoManager().CreateMenuItems())
				{
					rv.Add(item);
				}
			}
			return rv;
		}

		/// <summary>
		/// Passing null exports the whole visible extent rather than a selected region.
		/// </summary>
		public ICommand TileMosaic
		{
			get
			{
				return new RelayCommand(
					(object c) => { ShowExportDialog(null); },
					(object c) => { return !_isOperationInProgress; }
					);
			}
		}

		/// <summary>
		/// Collects the extents of visible segments only; a segment can return several extents, and
		/// all of them are kept.
		/// </summary>
		public List<GeographicExtent> GetVisibleExtents()
		{
			List<GeographicExtent> rv = new List<GeographicExtent>();
			foreach (var svm in SegmentViewModels)
			{
				if (svm.Visible)
				{
					rv.AddRange(svm.GetExtents());
				}
			}
			return rv;
		}

		/// <summary>
		/// Unions the visible extents into one box; returns null when no segment is visible.
		/// </summary>
		internal GeographicExtent GetVisibleExtent()
		{
			var extents = GetVisibleExtents();
			GeographicExtent rv = null;
			foreach (var extent in extents)
			{
				if (rv == null)
				{
					rv = extent;
				}
				else
				{
					rv = rv.Union(extent);
				}
			}
			return rv;
		}

		/// <summary>
		/// Renders a PNG into a temporary workspace, then runs the external tool on it, and finally
		/// copies the tool's output into the generate folder under mosaicName.
		/// </summary>
		internal void ExportMosaic(string mosaicName, GeographicExtent area, bool includeRaw)
		{
			_isOperationInProgress = true;
			string toolPath = AppState.GetToolPath();
			// A missing tool aborts the export before any status-bar or file changes, and the busy
			// flag is cleared first so later exports can still run.
			if (string.IsNullOrEmpty(toolPath) || !File.Exists(toolPath))
			{
				_isOperationInProgress = false;
				throw new Exception(StringTable.Get(1109203614));
			}
			// The status bar's indeterminate state is saved so every completion path can restore
			// it.
			bool wasIndeterminate = ApplicationShell.StatusBarViewModel.IsIndeterminate;
			ApplicationShell.StatusBarViewModel.IsIndeterminate = true;
			ApplicationShell.StatusBarViewModel.UpdateProgress("Exporting PNG", 0);
			string tempFolder;
			string baseName;
			TempWorkspace.Create(out tempFolder, out baseName);
			// The background image and world file are written on the calling thread before
			// rendering starts.
			GeoReferenceWriter.WriteBackground(baseName + "\\reef.gpkg", GeoReferenceWriter.GetImageSize(area), Colors.White);
			string outputPath = Path.Combine(tempFolder, StringTable.Get(1109203676));
			GeoReferenceWriter.WriteWorldFile(outputPath, area);
			// Rendering runs on a worker thread. The continuation runs on the UI thread, and it
			// starts the external tool only when rendering did not throw.
			Task.Factory.StartNew(() =>
			{
				var exporter = new MosaicImageExporter(new MosaicDrawingProperties(GetVisibleExtents(), GetRenderer().GetRenderProperties(), area, false, includeRaw));
				exporter.Export(Path.Combine(baseName, "reef.png"), area, 8d, false, false, true);
			}).ContinueWith((task) =>
			{
				if (task.IsFaulted)
				{
					// A failed render is reported, and the tool is not run on a missing image.
					ExceptionReporter.ReportException(task.Exception.GetBaseException());
					_isOperationInProgress = false;
					ApplicationShell.StatusBarViewModel.IsIndeterminate = wasIndeterminate;
					return;
				}
				ApplicationShell.StatusBarViewModel.UpdateProgress("Executing PGM2TIF", 0);
				// The tool's output lands in the temp folder's output subfolder, which
				// RunProcessWithExitCopy then copies into the destination.
				RunProcessWithExitCopy(TempWorkspace.CreateProcess(toolPath, tempFolder, baseName, 0.125f, 16f, outputPath, imc.imc_options.eAtlasVersion.eAV_12), tempFolder, mosaicName, wasIndeterminate);
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Starts the process and, when it exits, copies every file from sourceFolder's output
		/// subfolder into destinationFolder's generate subfolder, overwriting existing files, then
		/// deletes sourceFolder.
		/// </summary>
		public void RunProcessWithExitCopy(Process process, string sourceFolder, string destinationFolder, bool wasIndeterminate)
		{
			void OnProcessExited(object s, EventArgs e1)
			{
				_isOperationInProgress = false;
				if (process != null)
				{
					process.Close();
				}
				try
				{
					var generate_folder = Path.Combine(destinationFolder, "generate");
					if (!Directory.Exists(generate_folder))
					{
						Directory.CreateDirectory(generate_folder);
					}
					// The existence check after creation turns a silent creation failure into an
					// exception with the path in its message.
					if (!Directory.Exists(generate_folder))
					{
						throw new Exception(String.Format("Could not create directory at path {0}", generate_folder));
					}
					foreach (string file in Directory.GetFiles(Path.Combine(sourceFolder, "output")))
					{
						File.Copy(file, Path.Combine(generate_folder, Path.GetFileName(file)), true);
					}
					// The temp folder is deleted only after every copy has succeeded; if a copy
					// throws, it stays on disk and the error is reported.
					Directory.Delete(sourceFolder, true);
				}
				catch (Exception ex)
				{
					ExceptionReporter.ReportException(ex);
				}
				finally
				{
					_isOperationInProgress = false;
					ApplicationShell.StatusBarViewModel.IsIndeterminate = wasIndeterminate;
					ApplicationShell.StatusBarViewModel.UpdateProgress("Export PNG complete", 100);
				}
			}

			try
			{
				// Raising events is enabled and the handler attached before Start, so a process
				// that ends at once still raises Exited.
				process.EnableRaisingEvents = true;
				process.Exited += OnProcessExited;
				process.Start();
			}
			catch (Exception ex)
			{
				ExceptionReporter.ReportException(ex);
				// When Start fails, Exited never runs, so the operation flag and the status bar
				// are restored here.
				KillProcess(process);
				_isOperationInProgress = false;
				ApplicationShell.StatusBarViewModel.IsIndeterminate = wasIndeterminate;
			}
		}

		/// <summary>
		/// Kill can throw if the process never started or has already exited; that error is ignored
		/// so Close still releases the handle.
		/// </summary>
		public void KillProcess(Process process)
		{
			if (process != null)
			{
				try
				{
					process.Kill();
				}
				catch (Exception)
				{
				}
				process.Close();
			}
		}

		/// <summary>
		/// Writes a georeferenced image to path on a worker thread; the continuation runs on the UI
		/// thread and clears the busy flag and status bar on both success and failure.
		/// </summary>
		internal void ExportGeoReferenced(string path, double depth, GeographicExtent area, bool includeRaw)
		{
			_isOperationInProgress = true;
			ApplicationShell.StatusBarViewModel.IsIndeterminate = true;
			Task.Factory.StartNew(() =>
			{
				var exporter = new GeoTiffExporter(new MosaicDrawingProperties(GetVisibleExtents(), GetRenderer().GetRenderProperties(), area, false, includeRaw));
				exporter.Export(path, depth, area);
			}).ContinueWith((task) =>
			{
				if (task.IsFaulted)
				{
					// A failed export is reported, not shown as complete.
					ExceptionReporter.ReportException(task.Exception.GetBaseException());
					_isOperationInProgress = false;
					ApplicationShell.StatusBarViewModel.IsIndeterminate = false;
					return;
				}
				_isOperationInProgress = false;
				ApplicationShell.StatusBarViewModel.IsIndeterminate = false;
				ApplicationShell.StatusBarViewModel.UpdateProgress(String.Format("Export {0} complete", Path.GetFileName(path)), 100);
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Tiles the visible mosaic into the folder at path with the given tile size; the depth and
		/// compression options go straight to the exporter.
		/// </summary>
		internal void ExportRawMosaic(string path, double tileSize, GeographicExtent area, bool includeDepth, bool useCompression, bool includeRaw)
		{
			_isOperationInProgress = true;
			ApplicationShell.StatusBarViewModel.UpdateProgress(String.Format("Tiling mosaic into folder {0}", Path.GetFileName(path)), 0);
			ApplicationShell.StatusBarViewModel.IsIndeterminate = true;
			Task.Factory.StartNew(() =>
			{
				var exporter = new MosaicImageExporter(new MosaicDrawingProperties(GetVisibleExtents(), GetRenderer().GetRenderProperties(), area, includeDepth, includeRaw));
				exporter.Export(path, area, tileSize, useCompression, includeDepth, false);
			}).ContinueWith((task) =>
			{
				if (task.IsFaulted)
				{
					// A failed export is reported, not shown as complete.
					ExceptionReporter.ReportException(task.Exception.GetBaseException());
					_isOperationInProgress = false;
					ApplicationShell.StatusBarViewModel.IsIndeterminate = false;
					return;
				}
				ApplicationShell.StatusBarViewModel.IsIndeterminate = false;
				ApplicationShell.StatusBarViewModel.UpdateProgress(String.Format("Metadata generated in folder {0}", Path.GetFileName(path)), 100);
				_isOperationInProgress = false;
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Exports a shape-file copy on a worker thread; the status bar's indeterminate state is
		/// not changed, and the folder is opened only after success and when showFolder is set.
		/// </summary>
		internal void SaveMosaicCopy(string path, GeographicExtent area, bool showFolder, bool includeRaw)
		{
			_isOperationInProgress = true;
			Task.Factory.StartNew(() =>
			{
				new ShapeFileExporter(path, new MosaicDrawingProperties(GetVisibleExtents(), GetRenderer().GetRenderProperties(), area, false, includeRaw), area).Export();
			}).ContinueWith((task) =>
			{
				if (task.IsFaulted)
				{
					// A failed export is reported, not shown as complete.
					ExceptionReporter.ReportException(task.Exception.GetBaseException());
					_isOperationInProgress = false;
					return;
				}
				if (showFolder)
				{
					CloseWorkspaceHandler.ShowInFolder(path);
				}
				_isOperationInProgress = false;
				ApplicationShell.StatusBarViewModel.UpdateProgress(String.Format(StringTable.Get(1109153092), Path.GetFileName(path)), 100);
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// With a region, the export area is its intersection with the visible extent; without one,
		/// it is the whole visible extent.
		/// </summary>
		private void ShowExportDialog(GeographicExtent region)
		{
			GeographicExtent area = GetVisibleExtent();
			if (area != null && region != null)
			{
				area = area.Intersection(region);
			}
			// No dialog opens when nothing is visible or the area has no width; the modal dialog
			// is owned by the main window.
			if (area != null && area.Width > 0d)
			{
				var pf = new SidescanMosaicTiffExportProperties(this, area);
				MosaicTiffDialog dlg = new MosaicTiffDialog();
				dlg.DataContext = pf;
				dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				dlg.Owner = Application.Current.MainWindow;
				dlg.ShowDialog();
			}
		}

		/// <summary>
		/// An index entry with fewer than one ping holds no sonar data; GenerateSections removes
		/// such entries.
		/// </summary>
		private static bool IsEmptyEntry(SonarFileIndexEntry item)
		{
			return item.num_pings < 1;
		}
	}
}
