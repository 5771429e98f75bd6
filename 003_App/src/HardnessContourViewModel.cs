/*
 * Binds hardness contour settings to the UI, forwarding most values to a HardnessLayerManager and
 * keeping one filter view model per hardness layer key. A weak listener on the manager creates
 * those filter view models when its HardnessLayers change. Edits that affect the generated
 * contours set RegeneratePending, which shows the regenerate command, and that command asks the
 * contour generator to start hardness generation. SetGeneratedContours takes generated contour
 * features, records their distinct depths and clamps the selected contour range to them. Setters
 * that change stored settings also run a ProjectAction on the project model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using LorroZo.Models;
using LorroZo.ViewModels;

public sealed class HardnessContourViewModel : BottomTypeLayerBase
{
    readonly ProjectViewModel m_pvm;
    readonly ContourGeneratorViewModel m_controller;
    private readonly HardnessLayerManager m_hardnessVM;
    private readonly WeakEventListener<PropertyChangedEventArgs> m_hardnessListener;
    private bool regeneratePending;
    private List<double> m_sortedContourValues;
    private int m_numGeneratedContours;

    public HardnessContourViewModel(ProjectViewModel pvm, ContourGeneratorViewModel controller, HardnessLayerManager hvm) : base(hvm)
    {
        m_hardnessVM = hvm;
        m_controller = controller;
        m_pvm = pvm;
        // A weak listener lets the manager raise change events without keeping this view model
        // alive.
        m_hardnessListener = new WeakEventListener<PropertyChangedEventArgs>((s, e) =>
        {
            if (e.PropertyName == "HardnessLayers")
            {
                UpdateHardnessLayerVMs();
                OnPropertyChanged(nameof(SelectedLayer));
                OnPropertyChanged(nameof(AvailableBottomTypes));
            }
        });
        PropertyChangedEventManager.AddListener((INotifyPropertyChanged)hardness_manager, m_hardnessListener, string.Empty);

        UpdateHardnessLayerVMs();
        activeBottomType = hvm.ActiveBottomType;
    }

    private void UpdateHardnessLayerVMs()
    {
        foreach (var hardnessLayer in hardness_manager.HardnessLayers)
        {
            // Only keys without a view model get one, so existing view models keep their handlers
            // and no handler is attached twice.
            if (!LayerViewModels.ContainsKey(hardnessLayer.Key))
            {
                LayerViewModels[hardnessLayer.Key] = new HardnessFilterViewModel(hardnessLayer.Value)
                {
                    ShowBrightness = false
                };
                LayerViewModels[hardnessLayer.Key].PropertyChanged += (a, v) =>
                {
                    // A ShowDistribution change counts only for the active bottom type's layer,
                    // while DistributionContrast, ColorScheme and IsFlipped changes from any layer
                    // mark the contours stale.
                    if ((a as HardnessFilterViewModel).BottomType == ActiveBottomType && v.PropertyName == "ShowDistribution" || v.PropertyName == "DistributionContrast"
                                                                                       || v.PropertyName == "ColorScheme"|| v.PropertyName == "IsFlipped") RegeneratePending = true;
                };
            }
        }


    }


    public override eBottomType ActiveBottomType
    {
        get => m_hardnessVM.ActiveBottomType;
        // Changing the bottom type changes which filter layer is selected, so both are announced
        // before the contours are marked stale.
        set
        {
            (hardness_manager as HardnessLayerManager).ActiveBottomType = value;
            OnPropertyChanged(nameof(ActiveBottomType));
            OnPropertyChanged(nameof(SelectedLayer));

            new ProjectAction(m_pvm.Model).getExecute().Invoke();
            RegeneratePending = true;
        }

    }

    public bool RegeneratePending
    {
        get => regeneratePending;
        set
        {
            regeneratePending = value;
            OnPropertyChanged("RegenerateCommandVisibility");
        }
    }



    public System.Windows.Visibility RegenerateCommandVisibility => RegeneratePending ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

    /// <summary>
    /// A new command object is built on each read, and it can always execute.
    /// </summary>
    public ICommand RegenerateHardness => new RelayCommand(s => Regenerate(), k => true);

    private void Regenerate()
    {
        m_controller.StartHardnessGeneration();
    }

    public override bool Selected
    {
        get => selected;
        set
        {
            selected = value;
            // Selection changes announce ShowQueryThreshold rather than Selected itself.
            OnPropertyChanged("ShowQueryThreshold");
        }
    }

    public int Smoothing
    {
        get => m_hardnessVM.Smoothing;
        set
        {
            m_hardnessVM.Smoothing = value;
            RegeneratePending = true;
            new ProjectAction(m_pvm.Model).getExecute().Invoke();
        }
    }

    public static int MIN_NUM_CONTOURS => HardnessLayerManager.MIN_NUM_CONTOURS;

    public static int MAX_NUM_CONTOURS => HardnessLayerManager.MAX_NUM_CONTOURS;

    public int NumContours
    {
        get => m_hardnessVM.NumContours;
        set
        {
            m_hardnessVM.NumContours = value;
            RegeneratePending = true;
            new ProjectAction(m_pvm.Model).getExecute().Invoke();
        }
    }

    public void SetGeneratedContours(IEnumerable<RoutePath> features)
    {
        // A null result leaves the previous contour values and limits untouched.
        if(features == null)
        {
            return;
        }
        List<double> sortedContourValues = new List<double>();
        foreach (var feature in features)
        {
            // Depths of -1 are skipped and duplicates are dropped: depths 5, 10, -1, 5 and 2 give
            // the sorted list 2, 5, 10.
            if (feature.Depth != -1 && !(sortedContourValues.Contains(feature.Depth)))
            {
                sortedContourValues.Add(feature.Depth);
            }
        }
        sortedContourValues.Sort();
        sorted_generated_contour_values = sortedContourValues;
        // The count is one less than the number of distinct depths, so the three values above give
        // 2, and an empty list gives -1.
        NumGeneratedContours = sortedContourValues.Count-1;

        // Both limits are clamped into the range 0 to NumGeneratedContours by writing the manager
        // directly, which bypasses the ordering checks in the setters; with -1 generated contours
        // both limits become 0.
        m_hardnessVM.ContourLowerLimit = Math.Max(0, Math.Min(ContourLowerLimit, NumGeneratedContours));
        m_hardnessVM.ContourUpperLimit = Math.Max(0, Math.Min(ContourUpperLimit, NumGeneratedContours));

        OnPropertyChanged(nameof(ContourUpperLimit));
        OnPropertyChanged(nameof(ContourLowerLimit));
    }



    public List<double> sorted_generated_contour_values
    {
        get => m_sortedContourValues;
        set => m_sortedContourValues = value;
    }

    public int NumGeneratedContours
    {
        get => m_numGeneratedContours;
        set
        {
            m_numGeneratedContours = value;
            OnPropertyChanged(nameof(NumGeneratedContours));
        }
    }

    public int ContourUpperLimit
    {
        get => m_hardnessVM.ContourUpperLimit;
        set
        {
            // An upper limit below the lower one is dropped without any change notification: with
            // a lower limit of 3, setting 2 leaves the upper limit as it was.
            if (value >= ContourLowerLimit)
            {
                m_hardnessVM.ContourUpperLimit = value;
                OnPropertyChanged(nameof(ContourUpperLimit));
                new ProjectAction(m_pvm.Model).getExecute().Invoke();
            }
        }
    }

    public int ContourLowerLimit
    {
        get => m_hardnessVM.ContourLowerLimit;
        set
        {
            // Mirrors the upper-limit check by refusing a lower limit above the current upper
            // limit.
            if (value <= ContourUpperLimit)
            {
                m_hardnessVM.ContourLowerLimit = value;
                OnPropertyChanged(nameof(ContourLowerLimit));
                new ProjectAction(m_pvm.Model).getExecute().Invoke();
            }
        }
    }

    public double ContourOpacity
    {
        get => m_hardnessVM.ContourOpacity;
        set
        {
            m_hardnessVM.ContourOpacity = value;
            OnPropertyChanged(nameof(ContourOpacity));
            new ProjectAction(m_pvm.Model).getExecute().Invoke();
        }
    }

}
