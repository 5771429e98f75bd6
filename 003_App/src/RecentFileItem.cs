/*
 * One recent-file entry: it shows the file's name and an icon chosen by its type, and its command
 * hands the full path to the open callback given at construction.
 */
using System;
using System.IO;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo;

public sealed class RecentFileItem
{
    private readonly RecentFileDetails details;

    private ImageSource imageSource;

    private readonly Action<string> openFile;

    public RecentFileItem(RecentFileDetails details, Action<string> openFile)
    {
        this.details = details;
        this.openFile = openFile;
    }

    /// <summary>
    /// Each read builds a new RelayCommand around OnButtonClicked.
    /// </summary>
    public ICommand ButtonClicked => new RelayCommand(new Action<object>(OnButtonClicked));

    public string FullFilename => details.FileName;

    public string Filename => Path.GetFileName(details.FileName);

    public ImageSource ImageSource
    {
        get
        {
            // The icon is built on first read and cached; types other than Folder or Workspace
            // leave it null, so the check repeats on every read.
            if (imageSource == null)
            {
                if (details.FileType == eFileType.Folder)
                    imageSource = new BitmapImage(new Uri(StringTable.Lookup(303848449)));
                else if (details.FileType == eFileType.Workspace)
                    imageSource = new BitmapImage(new Uri(StringTable.Lookup(303872135)));
            }
            return imageSource;
        }
    }

    private void OnButtonClicked(object parameter)
    {
        openFile.Invoke(FullFilename);
    }
}
