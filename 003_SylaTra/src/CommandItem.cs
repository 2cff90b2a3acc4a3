/*
 * Abstract undo/redo entry; subclasses define Undo, Redo, and how Merge treats a newer item and
 * what it returns.
 */
namespace SylaTra
{
    /// <summary>
    /// 历史记录，记录变化的时候，记录手笔的新增、删除和移动
    /// </summary>
    public abstract class CommandItem
    {
        protected CommandItem()
        {
        }

        public abstract void Undo();

        public abstract void Redo();

        public abstract bool Merge(CommandItem newitem);
    }
}
