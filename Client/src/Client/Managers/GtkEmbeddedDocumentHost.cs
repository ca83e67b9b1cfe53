/*
 * Adapts a GTK Notebook to the IEmbeddedDocumentHost interface by passing each page operation
 * straight to the notebook. Before a page is added, any view that can render through Avalonia is
 * asked to build its GTK content. Notebook page switches are raised again as CurrentPageChanged,
 * so callers get the same event that the docking-based host provides.
 */
using System;
using Client.Interfaces;
using Client.Views.Controls;
using Client.Views.Embedded;
using Gtk;

namespace Client.Managers;
using TabPage = Client.Views.Controls.TabPage;

public sealed class GtkEmbeddedDocumentHost : IEmbeddedDocumentHost
{
    private readonly Notebook notebook;
    public GtkEmbeddedDocumentHost(Notebook notebook)
    {
        this.notebook = notebook;
        // Every page switch in the notebook, including one caused by setting CurrentPage, is
        // raised again as CurrentPageChanged.
        this.notebook.SwitchPage += Notebook_OnSwitchPage;
    }
    public event EventHandler CurrentPageChanged;

    public Widget[] Children => notebook.Children;

    public int CurrentPage
    {
        get => notebook.CurrentPage;
        set => notebook.CurrentPage = value;
    }

    public Widget CurrentPageWidget => notebook.CurrentPageWidget;

    public int AppendPage(Widget page, Widget tabLabel)
    {
        EnsureLegacyGtkContent(page);
        return notebook.AppendPage(page, tabLabel);
    }

    public bool ContainsNotebook(Notebook notebook)
    {
        // True only when the given notebook is the one this host wraps.
        return this.notebook == notebook;
    }

    public int InsertPage(Widget page, Widget tabLabel, int position)
    {
        EnsureLegacyGtkContent(page);
        return notebook.InsertPage(page, tabLabel, position);
    }

    public int PageNum(Widget page)
    {
        return notebook.PageNum(page);
    }

    public bool Remove(Widget page)
    {
        // PageNum returns -1 for a page that is not in the notebook, so false is returned and the
        // notebook is left untouched.
        if (notebook.PageNum(page) < 0)
        {
            return false;
        }

        notebook.Remove(page);
        return true;
    }

    public void SetTabDetachable(Widget page, bool detachable)
    {
        notebook.SetTabDetachable(page, detachable);
    }

    public void SetTabLabelText(Widget page, string text)
    {
        notebook.SetTabLabelText(page, text);
    }

    public void SetTabReorderable(Widget page, bool reorderable)
    {
        notebook.SetTabReorderable(page, reorderable);
    }

    public void ShowAll()
    {
        notebook.ShowAll();
    }

    private static void EnsureLegacyGtkContent(Widget page)
    {
        // A page that is itself an Avalonia-capable view is checked first; otherwise a TabPage's
        // embedded view is checked. Pages that match neither are added unchanged.
        if (page is IEmbeddedAvaloniaDocumentView embeddedDocumentView)
        {
            embeddedDocumentView.EnsureLegacyGtkContent();
            return;
        }

        if (page is TabPage tabPage && tabPage.EmbeddedView is IEmbeddedAvaloniaDocumentView viewWithDocumentHost)
        {
            viewWithDocumentHost.EnsureLegacyGtkContent();
        }
    }

    private void Notebook_OnSwitchPage(object sender, SwitchPageArgs e)
    {
        CurrentPageChanged?.Invoke(this, EventArgs.Empty);
    }
}
