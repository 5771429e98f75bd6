/*
 * Holds the selected vector layer components and edits their shared line width, fill colour and
 * outline colour. SetComponents copies the selection and summarises its styles, keeping a value
 * only where every component agrees. It then rebuilds two colour selector view models for the
 * parent layer's colour scheme. Changes from those selectors arrive through weak event listeners,
 * update the cached colour and call ApplyFormatting. ApplyFormatting writes width, fill and stroke
 * onto every selected component and saves the layer styles to the workspace database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using LorroZo.Models.ProjectLayers;
using LorroZo.ViewModels.ProjectLayers;
using LorroZo.WeakEventListeners;
using Views;

/// <summary>
///     ViewModel shell for vector symbology editing- handles the list of selected vector components that will
///     receive colour and line width edits - allows for components of varying colour for the colour selector view
///     models to handle WPF bindings from
/// </summary>
public sealed class ReefSelectionViewModel : ViewModelBase2
{
    private bool _showPolygonComponents;
    /// <summary>
    /// Created once in the constructor and moved onto each new selector view model by
    /// SetColourScheme.
    /// </summary>
    private readonly WeakEventListener<EventArgs> _fillChangedListener;
    private readonly WeakEventListener<EventArgs> _lineChangedListener;
    private readonly VectorMapLayerViewModel _parentMapLayer;
    /// <summary>
    /// Handler list changed only through AddChangedHandler and RemoveChangedHandler with
    /// compare-and-swap.
    /// </summary>
    private EventHandler<EventArgs> _vectorStyleChanged;
    private List<ComponentViewModel> _vectorComponents;
    private IColourSource _fillColour;
    private IColourSource _strokeColour;
    /// <summary>
    /// Null means the selected components do not share one width, or no width is set.
    /// </summary>
    private int? _lineWidth;
    private ColourSelectorViewModel _lineColourViewModel;
    private ColourSelectorViewModel _fillColourViewModel;

    public ReefSelectionViewModel(VectorMapLayerViewModel parentMapLayer)
    {
        // The fill handler reads the new colour from the selector view model, not from the event
        // arguments.
        _fillChangedListener = new WeakEventListener<EventArgs>(
            (sender, args) =>
            {
                _fillColour = FillColourViewModel?.VectorColour;
                ApplyFormatting();
            });
        _lineChangedListener = new WeakEventListener<EventArgs>(OnLineColourChanged);
        _parentMapLayer = parentMapLayer;
        // No components are set yet, so both selectors start from null colours.
        SetColourScheme(_parentMapLayer.ColourScheme);
    }

    public bool ShowPolygonComponents
    {
        get => _showPolygonComponents;
        set => _showPolygonComponents = value;
    }

    /// <summary>
    /// Lock-free add: if another thread swapped the handler list between the read and the
    /// CompareExchange, the loop recombines against the newer list and tries again.
    /// </summary>
    public void AddChangedHandler(EventHandler<EventArgs> eventHandler)
    {
        EventHandler<EventArgs> initialHandler = _vectorStyleChanged;
        EventHandler<EventArgs> compareHandler;
        do
        {
            compareHandler = initialHandler;
            EventHandler<EventArgs> newHandler = (EventHandler<EventArgs>)Delegate.Combine(compareHandler, eventHandler);
            initialHandler = Interlocked.CompareExchange(ref _vectorStyleChanged, newHandler, compareHandler);
        } while ((object)initialHandler != compareHandler);
    }

    /// <summary>
    /// Same retry loop as AddChangedHandler, using Delegate.Remove instead of Delegate.Combine.
    /// </summary>
    public void RemoveChangedHandler(EventHandler<EventArgs> eventHandler)
    {
        EventHandler<EventArgs> initialHandler = _vectorStyleChanged;
        EventHandler<EventArgs> compareHandler;
        do
        {
            compareHandler = initialHandler;
            EventHandler<EventArgs> newHandler =
                (EventHandler<EventArgs>)Delegate.Remove(compareHandler, eventHandler);
            initialHandler = Interlocked.CompareExchange(ref _vectorStyleChanged, newHandler, compareHandler);
        } while ((object)initialHandler != compareHandler);
    }

    /// <summary>
    ///     set all vector components
    /// </summary>
    public void SetComponents(IEnumerable<ComponentViewModel> components)
    {
        // Copies the sequence so later changes to the caller's collection do not alter the
        // selection; null clears the selection.
        _vectorComponents = components != null ? new List<ComponentViewModel>(components) : null;
        OnPropertyChanged(nameof(ComponentSelected));
        // Must run after the assignment, because the summary reads _vectorComponents.
        GetChildLines();
    }

    private void ApplyFormatting()
    {
        // With no selection, edits only update the cached values.
        if (_vectorComponents == null)
        {
            return;
        }

        foreach (ComponentViewModel component in _vectorComponents)
        {
            // Every selected component gets the same width and colours, null values included.
            component.Style.SetVectorStyle(LineWidth, _fillColour, _strokeColour);
            component.SetStyle();
        }

        // Saves after every single edit, so each width or colour change writes the styles again.
        LayerStyleExport.SaveLayerStyles(WorkspaceManager.Instance.DB, _vectorComponents.Select(component => component.Component));
    }

    public bool ComponentSelected => _vectorComponents != null && _vectorComponents.Any();

    /// <summary>
    /// Loads the summarised values into the fields, then rebuilds the selectors so they show the
    /// shared colours.
    /// </summary>
    private void GetChildLines()
    {
        LineStyle2 lineStyle = SummariseStyles(_vectorComponents?.Select(component => component.Component));
        _lineWidth = lineStyle.LineWidth;
        _fillColour = lineStyle.GetOwnFill();
        _strokeColour = lineStyle.GetOwnOutline();
        OnPropertyChanged(nameof(LineWidth));
        // Colours reach the new selectors through their constructors.
        SetColourScheme(_parentMapLayer.ColourScheme);
    }

    /// <summary>
    /// Returns a new style holding only what every component shares. Widths 2, 2, 3 give a null
    /// width, while 2, 2 give 2. Colours are compared by their ToString text, and a shared colour
    /// is cloned from the first component. Null or empty input returns an empty style.
    /// </summary>
    public static LineStyle2 SummariseStyles(IEnumerable<VectorMapLayerComponent> components)
    {
        // Reuses an existing IList so the sequence is not enumerated twice.
        IList<VectorMapLayerComponent> list = components as IList<VectorMapLayerComponent> ?? components?.ToList();
        LineStyle2 style = new LineStyle2(null);
        if (components != null && list.Any())
        {
            int? firstLineWidth = list[0].Style.LineWidth;
            string strokeText = list[0].Style?.GetOwnOutline()?.ToString();
            string fillText = list[0].Style?.GetOwnFill()?.ToString();
            bool isLineEqual = true;
            bool isFillEqual = true;
            bool isStrokeEqual = true;
            for (int i = 1; i < list.Count; i++)
            {
                int? reference = firstLineWidth;
                int? current = list[i].Style.LineWidth;
                // Two nullable widths match only when both are null or both hold the same number,
                // so null and 0 count as different.
                if (!(reference.GetValueOrDefault() == current.GetValueOrDefault() && reference.HasValue == current.HasValue))
                {
                    isLineEqual = false;
                }

                if (strokeText != list[i].Style.GetOwnOutline()?.ToString())
                {
                    isStrokeEqual = false;
                }

                // A matching fill moves on to the next component; only a mismatch clears
                // isFillEqual.
                if ((fillText == list[i].Style?.GetOwnFill()?.ToString()) != false)
                {
                    continue;
                }

                isFillEqual = false;
            }

            style.LineWidth = isLineEqual ? firstLineWidth : null;
            // A null fill text means the first component has no own fill, so nothing is set even
            // if all components agree.
            if (isFillEqual && fillText != null)
            {
                style.SetOwnFill(list[0].Style?.GetOwnFill()?.Clone());
            }

            if (isStrokeEqual && strokeText != null)
            {
                style.SetOwnOutline(list[0].Style?.GetOwnOutline()?.Clone());
            }
        }

        return style;
    }

    private void OnLineColourChanged(object sender, EventArgs e)
    {
        _strokeColour = this.LineColourViewModel?.VectorColour;
        ApplyFormatting();
    }

    /// <summary>
    /// Drops the cached colours so the selectors for the new scheme start empty; the components are
    /// not restyled here.
    /// </summary>
    public void ResetColours(MapLayer.eVectorColourScheme colourScheme)
    {
        _fillColour = null;
        _strokeColour = null;
        SetColourScheme(colourScheme);
    }

    public int? LineWidth
    {
        get => _lineWidth;
        // A width set from the UI restyles and saves every selected component at once.
        set
        {
            _lineWidth = value;
            OnPropertyChanged(nameof(LineWidth));
            ApplyFormatting();
        }
    }

    public ColourSelectorViewModel LineColourViewModel
    {
        get => _lineColourViewModel;
        private set
        {
            _lineColourViewModel = value;
            OnPropertyChanged(nameof(LineColourViewModel));
        }
    }

    public ColourSelectorViewModel FillColourViewModel
    {
        get => _fillColourViewModel;
        private set
        {
            _fillColourViewModel = value;
            OnPropertyChanged(nameof(FillColourViewModel));
        }
    }

    /// <summary>
    /// A new RelayCommand is created each time the property is read.
    /// </summary>
    public ICommand Clear => new RelayCommand(_ => ClearColours());

    /// <summary>
    ///     reset the view model
    /// </summary>
    public void ClearColours()
    {
        if (FillColourViewModel != null)
        {
            FillColourViewModel.VectorColour = null;
        }

        if (LineColourViewModel != null)
        {
            LineColourViewModel.VectorColour = null;
        }

        // Width is cleared last, and its setter calls ApplyFormatting itself.
        LineWidth = null;
    }

    /// <summary>
    ///     replaces the colour selector view models for the given colour scheme and rebinds their change listeners
    /// </summary>
    private void SetColourScheme(MapLayer.eVectorColourScheme colourScheme)
    {
        // Listeners come off the old selectors first, so replaced selectors no longer drive
        // ApplyFormatting.
        if (FillColourViewModel != null)
        {
            VectorColourChangedEventManager.RemoveListener(FillColourViewModel, _fillChangedListener);
        }

        if (LineColourViewModel != null)
        {
            VectorColourChangedEventManager.RemoveListener(LineColourViewModel, _lineChangedListener);
        }

        FillColourViewModel = CreateColourScheme(_fillColour, colourScheme);
        LineColourViewModel = CreateColourScheme(_strokeColour, colourScheme);
        VectorColourChangedEventManager.AddListener(FillColourViewModel, _fillChangedListener);
        VectorColourChangedEventManager.AddListener(LineColourViewModel, _lineChangedListener);
    }

    /// <summary>
    /// A colour that is not the scheme's concrete type becomes null through the as-cast, so that
    /// selector starts empty. Any scheme other than RGB or AT5 throws.
    /// </summary>
    private ColourSelectorViewModel CreateColourScheme(IColourSource colour, MapLayer.eVectorColourScheme colourScheme)
    {
        switch (colourScheme)
        {
            case MapLayer.eVectorColourScheme.RGB:
                return new VectorColourStyle(colour as BitmapVectorColour);
            case MapLayer.eVectorColourScheme.AT5:
                return new At5ColourEditor(colour as LowranceColourItem);
            default:
                throw new Exception("Vector Colour Scheme not handled");
        }
    }
}
