using System.Windows.Input;

namespace LorroZo.RoutedCommands
{
    /// <summary>
    /// The routed commands that menus raise and the view models register in their command sinks.
    /// </summary>
    public static class RoutedUICommands
    {
        public static readonly RoutedUICommand Edit = new RoutedUICommand("Edit", "Edit", typeof(RoutedUICommands));

        public static readonly RoutedUICommand EditGeometry = new RoutedUICommand("Edit Geometry", "EditGeometry", typeof(RoutedUICommands));

        public static readonly RoutedUICommand CommitEdit = new RoutedUICommand("Commit Edit", "CommitEdit", typeof(RoutedUICommands));

        public static readonly RoutedUICommand CancelEdit = new RoutedUICommand("Cancel Edit", "CancelEdit", typeof(RoutedUICommands));

        public static readonly RoutedUICommand ImportMapLayer = new RoutedUICommand("Import Map Layer", "ImportMapLayer", typeof(RoutedUICommands));

        public static readonly RoutedUICommand MoveForward = new RoutedUICommand("Move Forward", "MoveForward", typeof(RoutedUICommands));

        public static readonly RoutedUICommand MoveBack = new RoutedUICommand("Move Back", "MoveBack", typeof(RoutedUICommands));
    }
}
