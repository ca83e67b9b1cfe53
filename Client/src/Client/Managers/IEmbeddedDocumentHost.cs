/*
 * Declares the operations a notebook-style page container exposes: appending, inserting, removing
 * and locating pages by widget, tracking the current page with a change event, and setting per-tab
 * label text, reordering and detaching.
 */
using System;
using Gtk;

namespace Client.Managers
{
    public interface IEmbeddedDocumentHost
    {
        event EventHandler CurrentPageChanged;
        Widget[] Children { get; }
        int CurrentPage { get; set; }
        Widget CurrentPageWidget { get; }
        int AppendPage(Widget page, Widget tabLabel);
        bool ContainsNotebook(Notebook notebook);
        int InsertPage(Widget page, Widget tabLabel, int position);
        int PageNum(Widget page);
        bool Remove(Widget page);
        void SetTabDetachable(Widget page, bool detachable);
        void SetTabLabelText(Widget page, string text);
        void SetTabReorderable(Widget page, bool reorderable);
        void ShowAll();
    }
}
