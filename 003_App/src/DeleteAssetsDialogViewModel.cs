/*
 * Backs a dialog that deletes selected assets. The constructor sorts the current selection into
 * one visual asset per supported asset type, and each of these becomes a row the user can mark. OK
 * updates each marked item, removes it from the list, sets DialogResult to true and closes the
 * dialog. Cancel closes the dialog and sets DialogResult to false. Both commands change IsOpen and
 * DialogResult with notifications, so a bound view sees the dialog close and can read the outcome.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LorroZo.UserControls;

public sealed class DeleteAssetsDialogViewModel : ViewModelBase2
{
    private readonly ObservableCollection<AssetItem> m_deleteItems;
    private bool? m_dialogResult;
    private string m_name;
    private string m_title;
    private bool m_isOpen;

    public DeleteAssetsDialogViewModel(AssetSelectionManager selection)
    {
        m_deleteItems = new ObservableCollection<AssetItem>();
        var assetTypes = new List<Type>
        {
            typeof(VisualAssetTrackAsset),
            typeof(VisualAssetWaypoint),
            typeof(VisualAssetProjectAsset)
        };

        // Types are matched exactly with GetType, so a subclass of a listed type is not picked up.
        // Rows follow the order of assetTypes, and a type with no selected assets gets no row.
        foreach (var assetType in assetTypes)
        {
            List<SelectableItem> assets = selection.GetSelectedAssets()
                .Where(asset => asset.GetType() == assetType)
                .ToList();

            // The focused SelectedAsset joins the group of its own type; when it is null the
            // conditional yields null, which matches no type.
            if (selection.SelectedAsset?.GetType() == assetType)
                assets.Add(selection.SelectedAsset);

            if (assets.Count > 0)
                DeleteItems.Add(VisualAssetFactory.CreateVisualAsset(assetType, assets));
        }
    }

    public ObservableCollection<AssetItem> DeleteItems
    {
        get { return m_deleteItems; }
    }

    public RelayCommand CancelCommand
    {
        get { return new RelayCommand(OnCancel); }
    }

    private void Cancel()
    {
        IsOpen = false;
        DialogResult = false;
    }

    public RelayCommand OKCommand
    {
        get { return new RelayCommand(OnOk); }
    }

    public bool? DialogResult
    {
        get { return m_dialogResult; }
        set
        {
            m_dialogResult = value;
            OnPropertyChanged(StringTable.Lookup(303858685));
        }
    }

    private void DeleteMarked()
    {
        var deleted = new List<AssetItem>();
        // Marked items are gathered first and removed in a second loop, because removing from
        // DeleteItems while the Where query enumerates it would throw.
        foreach (var item in DeleteItems.Where(item => item.DeleteItem))
        {
            item.Update();
            deleted.Add(item);
        }

        foreach (var item in deleted)
        {
            DeleteItems.Remove(item);
        }

        DialogResult = true;
        IsOpen = false;
    }

    public string Name
    {
        get { return m_name; }
        set
        {
            m_name = value;
            OnPropertyChanged(StringTable.Lookup(303940424));
        }
    }

    public string Title
    {
        get { return m_title; }
        set { m_title = value; }
    }

    public bool IsOpen
    {
        get { return m_isOpen; }
        set
        {
            m_isOpen = value;
            OnPropertyChanged(StringTable.Lookup(303864558));
        }
    }

    private void OnCancel(object parameter)
    {
        Cancel();
    }

    private void OnOk(object parameter)
    {
        DeleteMarked();
    }
}
