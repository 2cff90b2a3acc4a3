using System.Collections.Generic;

namespace SylaTra
{
    /// <summary>
    /// 撤销/重做栈。Enqueue 只记录已执行的命令，不执行它
    /// </summary>
    public class CommandStack
    {
        private Stack<CommandItem> _undoStack = new Stack<CommandItem>();
        private Stack<CommandItem> _redoStack = new Stack<CommandItem>();

        public bool CanUndo
        {
            get { return _undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return _redoStack.Count > 0; }
        }

        /// <summary>
        /// A new command folds into the top one when it can. Either way the redo history is
        /// dropped, because it no longer follows from the current state.
        /// </summary>
        public void Enqueue(CommandItem item)
        {
            if (_undoStack.Count == 0 || !_undoStack.Peek().Merge(item))
                _undoStack.Push(item);
            _redoStack.Clear();
        }

        public void Undo()
        {
            if (_undoStack.Count == 0)
                return;
            CommandItem item = _undoStack.Pop();
            item.Undo();
            _redoStack.Push(item);
        }

        public void Redo()
        {
            if (_redoStack.Count == 0)
                return;
            CommandItem item = _redoStack.Pop();
            item.Redo();
            _undoStack.Push(item);
        }
    }
}
