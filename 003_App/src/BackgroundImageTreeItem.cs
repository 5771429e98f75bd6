/*
 * Tree node for a background image. Its context menu, built on top of the base one, lets the user
 * reassign the selected backgrounds to a new or existing project. When at most one item is
 * selected, it also offers a colour-mapping dialog and a one-to-one view in the master view. The
 * tooltip is a rendered preview of the model.
 */
using LorroZo.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Views;

public sealed class BackgroundImageTreeItem : TreeNodeViewModel
{
    ////-----------------------------------------------------------
    public BackgroundImageTreeItem(BackgroundImage model, FolderBrowserModel treeViewModel) : base(model, treeViewModel, true, true)
    {
    }
    public override void CreateContextMenu()
    {
        // The base items come first. Single-selection items are added only when fewer than two
        // tree items are selected.
        base.CreateContextMenu();
        if (TreeViewModel.SelectedItems.Count < 2)
        {
            ContextMenu.Items.Add(new Separator());
            ContextMenu.Items.Add(new MenuItem() { Header = "Continuous Colors...", Command = new RelayCommand(SetColorMapProperties) });
        }

        // Cast throws if any selected model is not a BackgroundImage. The submenu appears only
        // when at least one is selected.
        List<BackgroundImage> list = TreeViewModel.GetSelectedModels(false).Cast<BackgroundImage>().ToList();
        if (list.Count > 0)
        {
            // The header gets "(s)" only for more than one image. One image gives "Background...",
            // and three give "Background(s)...".
            MenuItem menuItem = new MenuItem()
            {
                Header = "Change Project(s) for Selected Background" + (list.Count > 1 ? "(s)" : string.Empty) + "...",
                Icon = new Image()
                {
                    Source = new BitmapImage(new System.Uri("/LorroZo;component/Images/theme-16x16.ico", System.UriKind.Relative)),
                    Height = 16,
                    Width = 16
                },
                IsEnabled = list.Count > 0
            };
            // A null project asks ApplyBackgroundImagesCommand to target a new project. The other
            // entries target existing ones.
            menuItem.Items.Add(new MenuItem() { Header = $"New Project", Command = new ApplyBackgroundImagesCommand(null, list), Icon = new Image() { Source = new BitmapImage(new System.Uri("/LorroZo;component/Images/document_new-24x24.png", System.UriKind.Relative)), Height = 16, Width = 16 } });
            // Adds one entry for each Project registered in the workspace. All entries share the
            // same selected image list.
            foreach (Project nProjectModel in WorkspaceManager.Instance.WorkspaceAssets[typeof(Project)])
            {
                menuItem.Items.Add(new MenuItem { Header = nProjectModel.Name, Command = new ApplyBackgroundImagesCommand(nProjectModel, list) });
            }
            ContextMenu.Items.Add(menuItem);
        }

        if (TreeViewModel.SelectedItems.Count < 2)
        {
            ContextMenu.Items.Add(new Separator());
            ContextMenu.Items.Add(new MenuItem() { Header = "One to one", Command = new RelayCommand(o => ShowInMasterView()), Icon = new Image() { Source = new BitmapImage(new System.Uri(@"/LorroZo;component/Images/zoom_1_1-24x24.png", System.UriKind.Relative)), Height = 16, Width = 16 } });
            OnPropertyChanged("");
        }
    }
    protected void ShowInMasterView()
    {
        // Switches to the master view first, so that SelectAndFrame acts on the view the user will
        // see.
        MainViewHost.Instance.ActiveViewModel = Views.MainViewModel.Instance.MasterViewViewModel;
        Views.MainViewModel.Instance.MasterViewViewModel.SelectAndFrame(Model, (Model as BackgroundImage).Extent);
    }
    /// <summary>
    /// A new Image is created on every read, so each tooltip shows a fresh preview.
    /// </summary>
    public override object ToolTipValue =>   new Image() { Source = VisualAssetImageFactory.GetVisualImageSource(Model) };

    private void SetColorMapProperties(object parameter)
    {
        BackgroundImage backgroundImage = Model as BackgroundImage;
        LabeledItem labeledItem = new LabeledItem
        {
            Title = "Continuous Color Mapping Scheme",
            Header = "Theme for: " + backgroundImage.Name,
            Name = backgroundImage.Name
        };
        // Name is prefilled with the image name. The user's edit is read back from labeledItem
        // after the dialog closes.
        NameInputDialog dialog = new NameInputDialog
        {
            Owner = Application.Current.MainWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            DataContext = labeledItem
        };
        ((Application.Current.MainWindow as MainWindow2)).BeginBusy();
        // Modal, so the busy state stays on until the dialog closes.
        bool? flag = dialog.ShowDialog();
        // The saver runs only on OK. A null or false result skips it.
        if (flag == true)
        {
            new BackgroundImageSaver(backgroundImage, labeledItem.Name).getExecute().Invoke();
        }
        ((Application.Current.MainWindow as MainWindow2)).EndBusy();
    }
}
