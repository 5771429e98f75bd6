/*
 * Keeps a fixed table from routed commands to optional icon URIs, filled once in the static
 * constructor, and builds menu items for those commands. CreateMenuItem refuses any command not in
 * the table, binds the item's command target to a property of the enclosing ContextMenu, and adds
 * a 16 by 16 icon only when the table holds a URI for the command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LorroZo.RoutedCommands;

public static class CommandIconCatalog
{
    /// <summary>
    /// The keys are the only commands CreateMenuItem accepts; a null value marks a known command
    /// that gets no icon, as with SelectAll and EditGeometry.
    /// </summary>
    private static readonly Dictionary<RoutedUICommand, Uri> CommandIcons;

    static CommandIconCatalog()
    {
        CommandIcons = new Dictionary<RoutedUICommand, Uri>
        {
            [ApplicationCommands.Delete] = new Uri(StringTable.Lookup(303865348)),
            [ApplicationCommands.Copy] = new Uri(StringTable.Lookup(303865538)),
            [ApplicationCommands.Cut] = new Uri(StringTable.Lookup(303865483)),
            [ApplicationCommands.Paste] = new Uri(StringTable.Lookup(303865523)),
            [ApplicationCommands.Save] = new Uri(StringTable.Lookup(303884105)),
            [ApplicationCommands.New] = new Uri(StringTable.Lookup(303865721)),
            [ApplicationCommands.SelectAll] = null,
            [RoutedUICommands.Edit] = new Uri(StringTable.Lookup(303857730)),
            [RoutedUICommands.EditGeometry] = null,
            [RoutedUICommands.ImportMapLayer] = new Uri(StringTable.Lookup(303865633))
        };
    }

    public static MenuItem CreateMenuItem(RoutedUICommand command, string header)
    {
        if (!CommandIcons.ContainsKey(command))
        {
            throw new ArgumentOutOfRangeException(StringTable.Lookup(303865824));
        }
        MenuItem item = new MenuItem { Command = command };
        // FindAncestor with level 1 resolves against the nearest ContextMenu above the item, so
        // the command target comes from that menu and not from keyboard focus.
        Binding binding = new Binding(StringTable.Lookup(303865855))
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ContextMenu), 1)
        };
        item.SetBinding(MenuItem.CommandTargetProperty, binding);
        if (CommandIcons[command] != null)
        {
            item.Icon = new Image
            {
                Source = new BitmapImage(CommandIcons[command]),
                Width = 16d,
                Height = 16d
            };
        }
        if (header != null)
        {
            item.Header = header;
        }
        return item;
    }
}
