/*
 * Creates a new project, optionally after asking for its name in a modal dialog, then stores it,
 * registers it with the workspace and makes its view active. The command form can always run and
 * takes the prompted path with a default name from the lookup table. The static method can also be
 * called directly with prompt false to skip the dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using LorroZo.Models;
using Views;

public sealed class OpenProjectCommand : ICommand
{
    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter)
    {
        return true;
    }

    public void Execute(object parameter)
    {
        OpenProject(StringTable.Lookup(303941652), true);
    }

    public static Project OpenProject(string name, bool prompt)
    {
        // Stays null when the dialog is cancelled, so callers get null and no project is created.
        Project project = null;
        if (prompt)
        {
            var item = new LabeledItem
            {
                Title = StringTable.Lookup(303941348),
                Header = StringTable.Lookup(303941258),
                Name = name
            };
            var dialog = new NameInputDialog
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = item
            };

            (Application.Current.MainWindow as MainWindow2).BeginBusy();
            // ShowDialog returns a nullable bool, and only an explicit true counts as accepted;
            // the main window is marked busy for as long as the dialog is open.
            if (dialog.ShowDialog() == true)
                project = CreateProject(item.Name);
            (Application.Current.MainWindow as MainWindow2).EndBusy();
        }
        else
        {
            project = CreateProject(name);
        }
        return project;
    }

    private static Project CreateProject(string name)
    {
        var project = new Project(name, 0L);
        var repository = new ProjectRepository(WorkspaceManager.Instance.DB);
        // The record is inserted and then reloaded by its new id, so the returned object is the
        // repository's loaded form rather than the one built here.
        long id = repository.Insert(project);
        project = repository.Load(id) as Project;
        WorkspaceManager.Instance.AddAsset(project);
        // The project is added to the workspace before its view model is looked up and made
        // active.
        MainViewHost.Instance.ActiveViewModel = MainViewModel.FindViewModel(project, true);
        return project;
    }
}
