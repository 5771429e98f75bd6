/*
 * Adds a fixed list of background images to a project's map layer manager, opening a project first
 * when none was supplied. CanExecute always returns true, so the command is always enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LorroZo.Models;
using LorroZo.ViewModels;
using Views;

internal sealed class ApplyBackgroundImagesCommand : ICommand {
    private Project Project;

    private readonly List<BackgroundImage> _images;

    internal ApplyBackgroundImagesCommand(Project project, IEnumerable<BackgroundImage> images) {
        Project = project;
        // The constructor copies the incoming sequence into its own list, so later changes to the
        // caller's collection do not change what gets added.
        _images = new List<BackgroundImage>(images);
    }

    public bool CanExecute(object parameter) {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object parameter) {
        if (Project == null) {
            
            // Storing the opened project in the field means later executions reuse it instead of
            // opening another.
            Project = OpenProjectCommand.OpenProject(StringTable.Lookup(303941652), true);
            
            
        }
        if (Project != null) {
            
           var pvm = MainViewModel.FindViewModel(Project, true) as ProjectViewModel;
           
           // Nothing is added when no view model is found or it is not a ProjectViewModel.
           pvm?.ContourMapViewModel.ProjectMapLayerManagerViewModel.AddBackgroundImages(_images);
        }
    }
}
