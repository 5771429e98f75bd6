using LorroZo.Models;

public sealed class BackgroundImageSaver : UndoableAction
{
    public BackgroundImageSaver(BackgroundImage backgroundImage, string newName)
    {
        // The rename and its database update are handed to SetExecuteHandler together, so both run as one
        // undoable step.
        SetExecuteHandler(() =>
        {
            backgroundImage.Name = newName;
            new ImageRepository(WorkspaceManager.Instance.DB).UpdateName(backgroundImage);
        });
    }
}
