using System.Collections.Generic;
using Xunit;

namespace LorroZo.Tests.Undo
{
    public class UndoRedoManagerTests
    {
        private sealed class LoggedAction : UndoableAction
        {
            public LoggedAction(List<string> log, string name)
            {
                Description = name;
                SetExecuteHandler(() => log.Add("do " + name));
                SetUndoHandler(() => log.Add("undo " + name));
            }
        }

        [Fact]
        public void Undo_takes_back_the_last_action_first_and_redo_replays_in_order()
        {
            var log = new List<string>();
            var manager = new UndoRedoManager(null);
            manager.Execute(new LoggedAction(log, "a"));
            manager.Execute(new LoggedAction(log, "b"));

            manager.Undo();
            manager.Undo();
            manager.Redo();
            manager.Redo();

            Assert.Equal(new[] { "do a", "do b", "undo b", "undo a", "do a", "do b" }, log);
        }

        [Fact]
        public void A_new_action_drops_the_undone_ones()
        {
            var log = new List<string>();
            var manager = new UndoRedoManager(null);
            manager.Execute(new LoggedAction(log, "a"));
            manager.Undo();
            manager.Execute(new LoggedAction(log, "b"));

            Assert.False(manager.CanRedo());
            Assert.Equal("b", manager.GetUndoDescription());
        }
    }
}
