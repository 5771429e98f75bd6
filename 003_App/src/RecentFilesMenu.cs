/*
 * Keeps a recent-files menu in step with its backing list, and each entry in that list gets a
 * display item that opens the file through the supplied callback. Adding a file moves it to the
 * top, replacing any earlier entry with the same name, and trims both lists to 25 entries.
 */
using LorroZo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

public sealed class RecentFilesMenu: ViewModelBase2
{
    private readonly Action<string> _openFile;
    private RecentFileList source;
    private string m_Header;
    private ObservableCollection<RecentFileItem> recentfiles;
    public RecentFilesMenu(string header, RecentFileList recentfiles,Action<string> openFile)
    {
        Header = header;
        FileList = recentfiles;
        _openFile = openFile;
        RecentFileDetails = new ObservableCollection<RecentFileItem>();
        foreach(var file in recentfiles.RecentFiles)
        {
            RecentFileDetails.Add(new RecentFileItem(file, openFile));
        }
    }
    public RecentFileList FileList
    {
        get { return source;}
        private set { source = value;}
    }
    public string Header
    {
        get { return m_Header; }
        private set { m_Header = value; }
    }
    public ObservableCollection<RecentFileItem> RecentFileDetails
    {
        get { return recentfiles;}
        set { recentfiles = value; }
    }
    private void RemoveRecentFile(RecentFileDetails recentfile)
    {
        this.FileList.RecentFiles.Remove(recentfile);
        // The display item is matched by exact name, while AddRecentFile matches backing entries
        // without regard to case.
        var recentFile = this.RecentFileDetails.FirstOrDefault(i => i.FullFilename == recentfile.FileName);
        if(recentFile != null)
        {
            this.RecentFileDetails.Remove(recentFile);
        }
    }
    public void AddRecentFile(string filename, eFileType filetype)
    {
        // Both names are lowercased, so adding "C:\Data\File1" when "c:\data\file1" is already
        // listed removes the old entry before the new one goes to the top.
        var recentFile = this.FileList.RecentFiles.FirstOrDefault(i => i.FileName.ToLower() == filename.ToLower());
        if(recentFile != null)
        {
            this.RemoveRecentFile(recentFile);
        }
        var newFile = new RecentFileDetails { FileName = filename, FileType = filetype };
        this.FileList.RecentFiles.Insert(0, newFile);
            this.RecentFileDetails.Insert(0, new RecentFileItem(newFile, _openFile));
        // Entries past the first 25 are collected first and removed afterwards, so the list is not
        // changed while it is being indexed; both FileList and RecentFileDetails are trimmed.
        List<RecentFileDetails> _toRemove = new List<RecentFileDetails>();
        // For example, with 25 entries, adding a new name gives 26, and index 25, the oldest, is
        // removed.
        for(int i = 25; i < this.FileList.RecentFiles.Count; i++)
        {
            _toRemove.Add(this.FileList.RecentFiles[i]);
        }
        foreach (var file in _toRemove)
        {
            this.RemoveRecentFile(file);
        }
    }
}
