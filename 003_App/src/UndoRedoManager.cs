using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LorroZo;
using LorroZo.Models;
using LorroZo.WeakEventListeners;

/// <summary>
///     Keeps the undo and redo stacks of undoable actions.
/// </summary>
public sealed class UndoRedoManager
{
    /// <summary>
    ///     event raised when the undo or redo stacks change
    /// </summary>
    private EventHandler<LayerChangedEventArgs> m_onUndoCommand;

    // Store commands

    /// <summary>
    ///     stack for the undo commands
    /// </summary>
    private readonly Stack<UndoableAction> m_undoStack;

    /// <summary>
    ///     stack for the redo commands
    /// </summary>
    private readonly Stack<UndoableAction> m_redoStack;

    /// <summary>
    /// weak event listening to the changes of another manager
    /// </summary>
    private WeakEventListener<LayerChangedEventArgs> m_onCommandWeakEventHandler;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="undoEventSource">manager whose changes are followed, or null</param>
    public UndoRedoManager(UndoRedoManager undoEventSource)
    {
        // The stacks are created before the listener is attached, because a followed manager may
        // raise an event as soon as the listener exists and OnCommandExecuted then reads both
        // stacks.
        m_redoStack = new Stack<UndoableAction>();
        m_undoStack = new Stack<UndoableAction>();

        //take an event source ( argument 1)
        //if it is not there nothing is listened to
        if (undoEventSource != null)
        {
            Follow(undoEventSource);
        }
    }

    /// <summary>
    /// Starts following a manager. Kept out of the constructor, so a manager that follows nothing
    /// never loads the WPF weak-event types.
    /// </summary>
    private void Follow(UndoRedoManager undoEventSource)
    {
        // create method that  delegate (argument 2) 
        m_onCommandWeakEventHandler = new WeakEventListener<LayerChangedEventArgs>(OnCommandExecuted);

        //this method will listen to the undoevent source(argument 1) and run onCommandexecuted (argument 2)
        UndoCommandEventManager.AddListener(undoEventSource, m_onCommandWeakEventHandler);
    }

    /// <summary>
    /// add the event handler then combine 
    /// </summary>
    /// <param name="Event">the added event</param>
    public void AddChangedHandler(EventHandler<LayerChangedEventArgs> Event)
    {
        // Lock-free add: the handler list is rebuilt from a snapshot and swapped in only if no
        // other thread changed it meanwhile; otherwise the loop retries with the newer list.
        EventHandler<LayerChangedEventArgs> comparand;
        EventHandler<LayerChangedEventArgs> value;
        do
        {
            comparand = m_onUndoCommand;
            value = (EventHandler<LayerChangedEventArgs>)Delegate.Combine(comparand, Event);
        } while ((object)Interlocked.CompareExchange(ref m_onUndoCommand, value, comparand) != comparand);
    }

    /// <summary>
    /// remove the event handler
    /// </summary>
    /// <param name="Event">the deleted event</param>
    public void RemoveChangedHandler(EventHandler<LayerChangedEventArgs> Event)
    {
        // Same retry pattern as AddChangedHandler; removing a handler that was never added leaves
        // the list unchanged.
        EventHandler<LayerChangedEventArgs> comparand;
        EventHandler<LayerChangedEventArgs> value;
        do
        {
            comparand = m_onUndoCommand;
            value = (EventHandler<LayerChangedEventArgs>)Delegate.Remove(comparand, Event);
        } while ((object)Interlocked.CompareExchange(ref m_onUndoCommand, value, comparand) != comparand);
    }

    private Stack<UndoableAction> GetUndoStack()
    {
        return m_undoStack;
    }

    private Stack<UndoableAction> GetRedoStack()
    {
        return m_redoStack;
    }

    /// <summary>
    /// Listens to the changes of the followed manager. 
    /// The redo and undo are pushed and popped in the stacks but the undos are popped and add to the redos and vice versa
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnCommandExecuted(object sender, LayerChangedEventArgs e)
    {
        // Mirrors the followed manager's stacks. Redo and Undo move the top item between stacks
        // without running it, so both managers must stay in step; if this manager's source stack
        // is empty, Pop throws InvalidOperationException.
        switch (e.GetChangeKind())
        {
            //if redo
            case LayerChangedEventArgs.ChangeKind.Redo:
                //pop the redo from the redo stack
                //then push it to the undo
                GetUndoStack().Push(GetRedoStack().Pop());
                // A Redo event carries no command, so the command is taken from this manager's own
                // redo stack.
                break;
            //if undo
            case LayerChangedEventArgs.ChangeKind.Undo:
                //pop the undo from the undo stack
                //then push it to the redo
                GetRedoStack().Push(GetUndoStack().Pop());
                // An Undo event carries no command either; the top of this manager's undo stack is
                // moved to redo.
                break;
            //there is a new undo command
            case LayerChangedEventArgs.ChangeKind.NewCommand:
                // push it to the undo stack and drop the redos, as the followed manager does
                GetUndoStack().Push(e.GetLayer());
                GetRedoStack().Clear();
                break;
            // Any other change kind is treated as an error rather than being ignored.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// executes the command and stores it for undo when it can be undone
    /// </summary>
    /// <param name="command">the command to execute</param>
    public void Execute(UndoableAction command)
    {
        //execute the command then...
        command.getExecute()();

        //if there is something to undo add it to the undo list
        if (command.getUndo() != null)
        {
            //add to the undo list first (redo is added in the undo method)
            GetUndoStack().Push(command);

            //event method is raised to send info to the stacks that a new undo command is there. the state is newcommand.
            OnChanged(new LayerChangedEventArgs(LayerChangedEventArgs.ChangeKind.NewCommand, command));

        }

        //clear all redo from the redo stack
        GetRedoStack().Clear();
    }

    /// <summary>
    /// method to undo
    /// </summary>
    public void Undo()
    {
        // if there aren't any undo commands then exit the method
        if (GetUndoStack().Count <= 0)
            return;
        //otherwise pull out the undo command 
        var command = GetUndoStack().Pop();

        //run the undo action of the command
        command.getUndo()();

        //push it to the redo stack
        GetRedoStack().Push(command);

        //event method is raised to send info to the stacks that a command was undone. the state is Undo.
        OnChanged(new LayerChangedEventArgs(LayerChangedEventArgs.ChangeKind.Undo, null));
    }

    /// <summary>
    /// repeat last undone command
    /// </summary>
    public void Redo()
    {
        // if there aren't any redo commands then exit the method
        if (GetRedoStack().Count <= 0)
            return;

        // otherwise pull out the redo command
        var command = GetRedoStack().Pop();

        // run the command again
        command.getExecute()();

        //push it to the undo stack
        GetUndoStack().Push(command);

        //event method is raised to send info to the stacks that a command was redone. the state is redo.
        OnChanged(new LayerChangedEventArgs(LayerChangedEventArgs.ChangeKind.Redo, null));
    }

    /// <summary>
    /// Get the description of the undo command for the header
    /// </summary>
    /// <returns>the name of the undo header</returns>
    public string GetUndoDescription()
    {
        // An empty stack gives an empty description, so the menu header falls back to the resource
        // text.
        if (GetUndoStack().Count == 0)
            return string.Empty;

        return GetUndoStack().Peek().Description;
    }

    /// <summary>
    /// Get the description of the redo command for the header
    /// </summary>
    /// <returns>the name of the redo header</returns>
    public string GetRedoDescription()
    {
        if (GetRedoStack().Count == 0)
            return string.Empty;

        return GetRedoStack().Peek().Description;
    }

    /// <summary>
    /// bool check to see if there are undo commands
    /// </summary>
    /// <returns>if there is an undo command</returns>
    public bool CanUndo()
    {
        return GetUndoStack().Count > 0;
    }

    /// <summary>
    /// bool check to see if there are Redo commands
    /// </summary>
    /// <returns>if there is an redo command</returns>
    public bool CanRedo()
    {
        return GetRedoStack().Count > 0;
    }

    /// <summary>
    /// Creates menu items that can be used in the wpf UI. 
    /// </summary>
    /// <returns>list of menu items that are created</returns>
    public IEnumerable<object> CreateMenuItems()
    {
        return new List<object>{
                new MenuItem
                {
                    // With an action on the stack the header reads, for example, "Undo " followed
                    // by that action's description; otherwise it uses the localised default text.
                    Header = CanUndo() ? "Undo " + GetUndoDescription() : ResourceProvider.GetString("LID_RM_Undo"),
                    Command = ApplicationCommands.Undo,
                    Icon = new Image
                    {
                        Source = new BitmapImage(new Uri(ResourceIdentifierCreator.CreateIcon(1,1,1,BlurEffectTypeEnum.Standard))),
                        Height=16,
                        Width=16,
                    },
                },
                new MenuItem
                {
                    Header = CanRedo() ? "Redo " + GetRedoDescription() :  ResourceProvider.GetString("LID_RM_Redo"), Command = ApplicationCommands.Redo,
                    Icon = new Image
                    {
                        Source = new BitmapImage(new Uri(ResourceIdentifierCreator.CreateIcon(1,2,1,BlurEffectTypeEnum.Standard))),
                        Height=16,
                        Width=16,
                    },
                }
         };
    }

    /// <summary>
    /// raises the changed event
    /// </summary>
    /// <param name="e">the change</param>
    protected void OnChanged(LayerChangedEventArgs e)
    {
        // The field is read once, so a handler removed on another thread during the call cannot
        // leave a null delegate to invoke.
        m_onUndoCommand?.Invoke(this, e);
    }
}
