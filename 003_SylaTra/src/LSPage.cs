/*
 * Declares the page listener callbacks (property changes, objects added or removed as lists, and
 * single-object edits), together with the editing modes and the two page kinds.
 */
using System;
using System.Collections.Generic;

namespace SylaTra
{
    public interface IPageListener
    {
        void OnPagePropertyChanged(SylaTraPage sender, String name, Object oldValue, Object newValue);
        /// <summary>
        /// Either list may hold several objects, so one call can report a batch of additions and
        /// removals together.
        /// </summary>
        void OnObjectListChanged(SylaTraPage sender, List<LSPageObject> added, List<LSPageObject> removed);
        void OnObjectModified(SylaTraPage sender, LSPageObject obj);
    }

    internal enum SylaTraEditingMode
    {
        Locked,
        Select,
        PointErase,
        ObjectErase,
        RectErase,
        AreaErase,
        MoveAll,
        EditText,
    }

    public enum SylaTraPageType
    {
        BoardPage,
        NotePage
    }
}
