/*
 * Backs a list of depth band measurements. It exposes header strings built from the current units,
 * the rows and the selected rows, and commands that copy rows to the clipboard as text.
 * BuildContextMenu rebuilds the menu from the selection and replaces ContextMenu, which raises a
 * change notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Windows.Controls;

public sealed class TrackListViewModel : ViewModelBase2
{
    private ObservableCollection<MeasurementUnitsViewModel> items;
    private List<MeasurementUnitsViewModel> selectedItems;
    protected ContextMenu contextMenu = new ContextMenu();

    /// <summary>
    /// Raises change notifications for four property names so that bound views re-read them.
    /// </summary>
    public void NotifyHeadersChanged()
    {
        OnPropertyChanged(StringTable.Lookup(303856773));
        OnPropertyChanged(StringTable.Lookup(303856812));
        OnPropertyChanged(StringTable.Lookup(303856823));
        OnPropertyChanged(StringTable.Lookup(303856986));
    }

    public string LowerLimitHeader
    {
        // Each header joins a table string, the current unit text and a closing table string. It
        // is rebuilt on every read, so it follows unit changes once a notification is raised.
        get { return StringTable.Lookup(303851916) + DepthUnitConverter.GetDepthSuffix(null) + StringTable.Lookup(303939858); }
    }

    public string UpperLimitHeader
    {
        get { return StringTable.Lookup(303851934) + DepthUnitConverter.GetDepthSuffix(null) + StringTable.Lookup(303939858); }
    }

    public string VolumeHeader
    {
        get { return StringTable.Lookup(303857003) + DepthUnitConverter.VolumeUnitAbbreviation() + StringTable.Lookup(303939858); }
    }

    public string AreaHeader
    {
        get { return StringTable.Lookup(303857018) + DepthUnitConverter.AreaUnitAbbreviation() + StringTable.Lookup(303939858); }
    }

    public ObservableCollection<MeasurementUnitsViewModel> Items
    {
        get { return items ?? (items = new ObservableCollection<MeasurementUnitsViewModel>()); }
    }

    public List<MeasurementUnitsViewModel> SelectedItems
    {
        get { return selectedItems ?? (selectedItems = new List<MeasurementUnitsViewModel>()); }
    }

    public RelayCommand CopyToClipboard
    {
        // Returns a new command on each read. Copying is enabled only while Items is non-empty.
        get { return new RelayCommand(OnCopyAll, CanCopyAll); }
    }

    private void CopyAll()
    {
        CopyRows(new List<MeasurementUnitsViewModel>(Items));
    }

    private void CopyRows(List<MeasurementUnitsViewModel> rows)
    {
        // Each row produces four values formatted with one table format string and the invariant
        // culture, so decimal marks do not depend on the user's locale.
        var text = string.Empty;
        for (var i = 0; i < rows.Count; i++)
        {
            var row = rows[i];
            text = text
                + row.LowerLimitInUnits.ToString(StringTable.Lookup(303939759), CultureInfo.InvariantCulture)
                + StringTable.Lookup(303939802)
                + row.UpperLimitInUnits.ToString(StringTable.Lookup(303939759), CultureInfo.InvariantCulture)
                + StringTable.Lookup(303939802)
                + row.VolumeInUnits.ToString(StringTable.Lookup(303939759), CultureInfo.InvariantCulture)
                + StringTable.Lookup(303939802)
                + row.AreaInUnits.ToString(StringTable.Lookup(303939759), CultureInfo.InvariantCulture);

            // The row separator goes between rows only, so no separator trails the last row. An
            // empty list yields empty text, which is still written.
            if (i < rows.Count - 1)
                text += StringTable.Lookup(303945127);
        }

        // The clipboard can be held by another process, so a failed write is retried up to 10
        // times with 10 ms pauses. If every attempt fails, nothing is copied and no error is
        // raised.
        for (var attempt = 0; attempt < 10; attempt++)
        {
            try
            {
                System.Windows.Clipboard.SetText(text);
                break;
            }
            catch
            {
                Thread.Sleep(10);
            }
        }
    }

    private void CopySelected()
    {
        CopyRows(SelectedItems);
    }

    /// <summary>
    /// Builds a fresh menu each time. The copy-selected item appears only when something is
    /// selected, and otherwise the menu is empty.
    /// </summary>
    public void BuildContextMenu()
    {
        var menu = new ContextMenu();
        if (SelectedItems.Count > 0)
        {
            menu.Items.Add(new MenuItem
            {
                Header = StringTable.Lookup(303857015),
                Command = new RelayCommand(OnCopySelected)
            });
        }
        ContextMenu = menu;
    }

    public ContextMenu ContextMenu
    {
        get { return contextMenu; }
        private set
        {
            contextMenu = value;
            OnPropertyChanged(StringTable.Lookup(303893576));
        }
    }

    public bool Populated
    {
        get { return Items.Count > 0; }
    }

    private bool HasItems()
    {
        return Items.Count > 0;
    }

    private void OnCopyAll(object parameter)
    {
        CopyAll();
    }

    private bool CanCopyAll(object parameter)
    {
        return HasItems();
    }

    private void OnCopySelected(object parameter)
    {
        CopySelected();
    }
}
