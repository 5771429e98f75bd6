/*
 * Lazily created single instance that records the current ribbon tab and moves the main window's
 * ribbon when the active view model changes. It listens to MainViewHost.Instance from the moment
 * it is constructed. The static table links view model types to the tab names that belong to them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using DevComponents.WpfRibbon;
using LorroZo.ViewModels;
using LorroZo.ViewModels.Mosaic;
using Views;

public sealed class RibbonTabManager : ViewModelBase2
{
    private static RibbonTabManager _obj;

    private RibbonTabManager()
    {
        MainViewHost.Instance.PropertyChanged += PInstance_PropertyChanged;
    }

    public static RibbonTabManager GetInstance()
    {
        return _obj ?? (_obj = new RibbonTabManager());
    }

    public RibbonTab CurrentTab { get; private set; }

    public void SetCurrentTab(RibbonTab obj)
    {
        CurrentTab = obj;
    }

    private void PInstance_PropertyChanged(object collection, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "ActiveViewModel")
        {
            // When the current tab's header names a tab tied to some type and the new active view
            // model is not exactly that type, the ribbon switches to "SidescanTab". A null current
            // tab or a non-string header matches nothing.
            foreach (var item in mapTypeForRibbonTab)
            {
                if (item.Value.Contains(((HeaderedContentControl) CurrentTab)?.Header as string))
                {
                    if (MainViewHost.Instance.ActiveViewModel?.GetType() != item.Key)
                    {
                        (System.Windows.Application.Current.MainWindow as MainWindow2).SelectRibbonTab("SidescanTab");
                    }
                }
            }
        }
    }

    public void ReloadMainWindow()
    {
        (System.Windows.Application.Current.MainWindow as MainWindow2).ShowBackstageOpen();
    }

    private static Dictionary<Type, List<string>> mapTypeForRibbonTab = new Dictionary<Type, List<string>>
    {
        {typeof(GPSDepthTrackViewModel), new List<string> {"RugosityTab", "BackgroundTab"}},
        {typeof(ProjectViewModel), new List<string> {"ReportTab"}},
        {typeof(SidescanMosaicViewModel), new List<string> {"MosaicTab", "MosaicEditTab"}},
    };
    private object _selectedMenuTab;

    public object SelectedMenuTab
    {
        get { return _selectedMenuTab;  }
        set
        {
            _selectedMenuTab = value;
            OnPropertyChanged(nameof(SelectedMenuTab));
        }
    }

    public void ShowTabFor(ViewModelBase3 vm)
    {
        // Selects the first tab listed for the view model's exact type, for example "MosaicTab"
        // for SidescanMosaicViewModel. Subclasses and unlisted types change nothing.
        if (vm != null && mapTypeForRibbonTab.ContainsKey(vm.GetType()))
            (System.Windows.Application.Current.MainWindow as MainWindow2).SelectRibbonTab(
                mapTypeForRibbonTab[vm.GetType()][0]);
    }
}
