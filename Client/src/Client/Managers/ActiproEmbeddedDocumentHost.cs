/*
 * Maps GTK page widgets onto documents of a docking view model. Each inserted page gets a
 * generated name, content built from its embedded view, and callbacks that send activation, close,
 * tab-group moves and reconnects back to that page. The pages list holds tab order, and
 * currentPage is an index into it. The dictionaries are keyed by page widget; InsertPage fills
 * them and Remove clears them. Tab-header icon and title changes are moved onto the Avalonia UI
 * thread before the view model is updated, and inserts and removals ask the main form to refresh
 * its control states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Interfaces;
using Client.Views.Controls;
using Client.Views.Embedded;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.Helpers;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels.Docking;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using EmbeddedARDView = Client.Views.Embedded.EmbeddedARDView;

namespace Client.Managers;
using TabPage = Client.Views.Controls.TabPage;

public sealed class ActiproEmbeddedDocumentHost : IEmbeddedDocumentHost
{
    private readonly DockingHostViewModel viewModel;
    /// <summary>
    /// Pre-incremented when naming a document, so the first name ends in 1 and no name is reused
    /// after a removal.
    /// </summary>
    private int nextDocumentId;
    /// <summary>
    /// Content registered through SetDirectContent; CreateDocumentContent uses it ahead of anything
    /// built from the page.
    /// </summary>
    private readonly Dictionary<Widget, Control> directContents = [];
    private readonly Dictionary<Widget, DockingHostDocument> documents = [];
    /// <summary>
    /// Keeps the header and the exact delegate instances attached to it, so Remove can detach those
    /// same delegates.
    /// </summary>
    private readonly Dictionary<Widget, (TabHeader header, EventHandler iconChangedHandler, EventHandler titleChangedHandler)> headerSubscriptions = [];
    /// <summary>
    /// Tab order as this host sees it; PageNum, CurrentPage and CurrentPageWidget all index into
    /// this list.
    /// </summary>
    private readonly List<Widget> pages = [];
    /// <summary>
    /// -1 means no page is current.
    /// </summary>
    private int currentPage = -1;

    public ActiproEmbeddedDocumentHost(DockingHostViewModel viewModel)
    {
        this.viewModel = viewModel;
        // When a document enters or leaves full screen, the main form re-evaluates its control
        // states.
        this.viewModel.DocumentFullScreenChanged += (_, _) => ((IMainForm)UIManager.FrmMain)?.SetControlStates();
    }

    public event EventHandler CurrentPageChanged;

    public Widget[] Children => pages.ToArray();

    public int CurrentPage
    {
        get => currentPage;
        set
        {
            // Out-of-range values are ignored without an error.
            if (value < 0 || value >= pages.Count)
            {
                return;
            }

            var page = pages[value];
            // The index is stored before the view model is asked to activate the document; this
            // setter does not raise CurrentPageChanged itself.
            currentPage = value;
            viewModel.ActivateDocument(documents[page].Name);
        }
    }

    public Widget CurrentPageWidget => currentPage >= 0 && currentPage < pages.Count ? pages[currentPage] : null;

    public int AppendPage(Widget page, Widget tabLabel)
    {
        return InsertPage(page, tabLabel, pages.Count);
    }

    public bool ContainsNotebook(Notebook notebook)
    {
        return false;
    }

    public void FloatPage(Widget page, UndockMode mode = UndockMode.Default)
    {
        if (documents.TryGetValue(page, out var document))
        {
            viewModel.RequestDocumentFloat(document.Name, mode);
        }
    }

    public int InsertPage(Widget page, Widget tabLabel, int position)
    {
        // A page that is already hosted is not added a second time; its current index is returned
        // instead.
        if (documents.ContainsKey(page))
        {
            return PageNum(page);
        }

        // Clamping keeps the position in range: with 3 pages, position 7 becomes 3 (an append) and
        // -2 becomes 0.
        var index = Math.Clamp(position, 0, pages.Count);
        var header = tabLabel as TabHeader;
        // A label that is not a TabHeader gives the dashboard caption as title, no close button
        // and no icon.
        var title = header != null ? header.Title : UIResources.lblDashboard;
        var tabGroupName = ResolveTabGroupName(page);
        var content = CreateDocumentContent(page);
        var name = $"linux-document-{++nextDocumentId}";
        // Only an RDP view supplies a connection here; for every other page the two connection-bar
        // arguments are null.
        var connection = (page as TabPage)?.EmbeddedView is EmbeddedRDPView rdpView ? rdpView.Connection : null;

        // The flag after the content is true only for a dashboard view placed at index 0. The
        // callbacks that follow handle activation, close through the header, tab-group moves and
        // reconnect; the last one does nothing.
        var document = viewModel.AddDocument(
            name,
            title,
            header?.CanClose == true,
            BuildDocumentIcon(header),
            content,
            index == 0 && page is EmbeddedDashboardView,
            tabGroupName,
            connection?.DisplayConnectionBar,
            connection?.RDP.BarPinned,
            () => ActivatePage(page),
            () => header?.RequestClose(),
            tabGroup => MoveToTabGroup(page, tabGroup),
            () => Reconnect(page),
            () => { });

        if (header != null)
        {
            EventHandler iconChangedHandler = (_, _) => RequestDocumentIconUpdate(name, header);
            EventHandler titleChangedHandler = (_, _) => RequestDocumentTitleUpdate(name, header, page);

            // The delegates are stored before they are attached, so Remove can unsubscribe the
            // very same instances.
            headerSubscriptions[page] = (header, iconChangedHandler, titleChangedHandler);
            header.ImageChanged += iconChangedHandler;
            header.TitleChanged += titleChangedHandler;
        }

        pages.Insert(index, page);
        // Keeps currentPage on the same page after the shift. For example, if page 2 is current
        // and a page is inserted at 1, currentPage becomes 3.
        if (currentPage >= index)
        {
            currentPage++;
        }

        // This must happen before ReorderDocuments below, which looks up the name of every page,
        // including this new one.
        documents.Add(page, document);

        if (header != null)
        {
            UpdateDocumentTabPresentation(name, header, page);
        }

        // Sends the complete name list in pages order, so the view model's document order matches
        // this host's.
        viewModel.ReorderDocuments(pages.Select(item => documents[item].Name).ToArray());
        // The new page becomes current and gets focus; CurrentPageChanged is raised only if the
        // index actually changed.
        ActivatePage(page);

        ((IMainForm)UIManager.FrmMain)?.SetControlStates();

        return index;
    }

    public bool IsPageFullScreen(Widget page)
    {
        return documents.TryGetValue(page, out var document) && viewModel.IsDocumentFullScreen(document.Name);
    }

    public int PageNum(Widget page)
    {
        return pages.IndexOf(page);
    }

    public void RefreshDocumentPresentations()
    {
        foreach (var page in pages)
        {
            if (documents.TryGetValue(page, out var document) &&
                headerSubscriptions.TryGetValue(page, out var subscription))
            {
                RequestDocumentTitleUpdate(document.Name, subscription.header, page);
            }
        }
    }

    public bool Remove(Widget page)
    {
        // A page that is not hosted returns false and changes nothing.
        if (!documents.Remove(page, out var document))
        {
            return false;
        }

        var index = pages.IndexOf(page);
        pages.Remove(page);
        directContents.Remove(page);

        if (headerSubscriptions.Remove(page, out var subscription))
        {
            subscription.header.ImageChanged -= subscription.iconChangedHandler;
            subscription.header.TitleChanged -= subscription.titleChangedHandler;
        }

        // GTK-backed content releases its hosted widget before the document is removed from the
        // view model.
        if (document.Content is GtkNativeControlHost nativeContentHost)
        {
            nativeContentHost.ReleaseContent();
        }

        viewModel.RemoveDocument(document.Name);

        // With no pages left, currentPage becomes -1. Otherwise the page now at the removed index
        // is selected, or the last page if the removed page was last: removing index 4 of 5 pages
        // gives Math.Min(4, 3) = 3. The event is raised in both branches, because even when the
        // index number stays the same, the page at that index has changed.
        if (pages.Count == 0)
        {
            currentPage = -1;
            CurrentPageChanged?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            CurrentPage = Math.Min(index, pages.Count - 1);
            CurrentPageChanged?.Invoke(this, EventArgs.Empty);
        }

        ((IMainForm)UIManager.FrmMain)?.SetControlStates();

        return true;
    }

    public void SetDirectContent(Widget page, Control content)
    {
        directContents[page] = content;
    }

    public void SetPageFullScreen(Widget page, bool isFullScreen, bool workArea = false)
    {
        if (!documents.TryGetValue(page, out var document))
        {
            return;
        }

        if (isFullScreen)
        {
            viewModel.RequestDocumentFullScreen(document.Name, workArea);
        }
        else
        {
            viewModel.RequestDocumentFullScreenExit(document.Name);
        }
    }

    public void SetTabDetachable(Widget page, bool detachable)
    {
    }

    public void SetTabLabelText(Widget page, string text)
    {
        if (documents.TryGetValue(page, out var document))
        {
            viewModel.UpdateDocumentTitle(document.Name, text);
        }
    }

    public void SetTabReorderable(Widget page, bool reorderable)
    {
    }

    public void ShowAll()
    {
        foreach (var page in pages)
        {
            page.ShowAll();
        }
    }

    /// <summary>
    /// A null header or a header with no image gives no icon; otherwise the image is converted to
    /// an Avalonia bitmap.
    /// </summary>
    private static object BuildDocumentIcon(TabHeader header)
    {
        var image = (Daldevel.Drawing.Image)header?.Image;
        return image == null ? null : AvaloniaImageHelper.ToBitmap(image);
    }

    /// <summary>
    /// Reached through the tab-group callback given to AddDocument. Setting Force mode makes the
    /// connection keep the chosen group name instead of inheriting one.
    /// </summary>
    private static void MoveToTabGroup(Widget page, string tabGroupName)
    {
        if ((page as TabPage)?.EmbeddedView is not { } view)
        {
            return;
        }

        var connection = view.Connection;
        if (connection is null)
        {
            return;
        }

        connection.TabGroupMode = TabGroupMode.Force;
        connection.GroupTab = tabGroupName;
    }

    /// <summary>
    /// Returns an empty string when there is no group. A connection whose mode is not Inherit uses
    /// its own GroupTab. Otherwise the inherited groups are scanned from the end of the array
    /// backward, and the first one whose effective mode is Force supplies the name.
    /// </summary>
    private static string ResolveTabGroupName(Widget page)
    {
        if ((page as TabPage)?.EmbeddedView is not { } view)
        {
            return string.Empty;
        }

        var connection = view.Connection;
        if (connection is null)
        {
            return string.Empty;
        }

        if (connection.TabGroupMode != TabGroupMode.Inherit)
        {
            return connection.GroupTab ?? string.Empty;
        }

        var engine = view.Engine;
        var inheritedGroups = engine.GetInheritedGroups(connection, true);

        for (var i = inheritedGroups.Length - 1; i >= 0; i--)
        {
            var candidate = inheritedGroups[i];
            if (engine.HasOverride(candidate, OverrideMode.Tab))
            {
                // A group that has a tab override is checked through a clone with that override
                // applied, so the override is evaluated without being applied to the inherited
                // group object itself.
                candidate = candidate.Clone(true, false);
                engine.ApplyOverride(candidate, OverrideMode.Tab, false);
            }

            if (candidate.TabGroupMode == TabGroupMode.Force)
            {
                // Variables in the chosen group name are expanded against that group.
                return engine.ReplaceVariables(candidate.GroupTab ?? string.Empty, candidate, printObsoleteMessage: false, unsafeEval: false);
            }
        }

        return string.Empty;
    }

    private void ActivatePage(Widget page)
    {
        // A page that is not hosted is ignored. Focus is moved on every call, but the event fires
        // only when the index changes.
        var index = pages.IndexOf(page);

        if (index < 0)
        {
            return;
        }

        var changed = currentPage != index;
        currentPage = index;
        FocusNativeContent(page);

        if (changed)
        {
            CurrentPageChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Checks run in this order: registered direct content first, then a page that builds its own
    /// Avalonia content, then a TabPage's embedded view by its type. RDP views get a dedicated
    /// session view. Other known views are wrapped in a GtkNativeControlHost together with their
    /// focusable widget, and anything else is wrapped with no focus target.
    /// </summary>
    private object CreateDocumentContent(Widget page)
    {
        if (directContents.TryGetValue(page, out var directContent))
        {
            return directContent;
        }

        if (page is IEmbeddedAvaloniaDocumentView embeddedDocumentView)
        {
            return embeddedDocumentView.CreateDocumentContent();
        }

        if (page is TabPage tabPage)
        {
            var view = tabPage.EmbeddedView;

            if (view is IEmbeddedAvaloniaDocumentView avaloniaDocumentView)
            {
                return avaloniaDocumentView.CreateDocumentContent();
            }

            if (view is EmbeddedRDPView rdpView)
            {
                return new EmbeddedFreeRdpSessionView(rdpView);
            }

            if (view is EmbeddedWebBrowserView webBrowserView)
            {
                return new GtkNativeControlHost(page, (IGtkNativeControlFocusSource)webBrowserView);
            }

            if (view is EmbeddedXtermView xtermView)
            {
                return new GtkNativeControlHost(page, xtermView.Terminal);
            }

            if (view is EmbeddedARDView ardView)
            {
                return new GtkNativeControlHost(page, ardView.SessionControl);
            }

            if (view is EmbeddedVNCView vncView)
            {
                return new GtkNativeControlHost(page, vncView.SessionControl);
            }

            return new GtkNativeControlHost(page, (Widget)null);
        }

        if (page is EmbeddedWebBrowserView webBrowserViewFromPage)
        {
            return new GtkNativeControlHost(page, (IGtkNativeControlFocusSource)webBrowserViewFromPage);
        }

        return new GtkNativeControlHost(page, (Widget)null);
    }

    private void FocusNativeContent(Widget page)
    {
        // Only terminal and web-browser views get focus here, whether they are the page itself or
        // a TabPage's embedded view; every other page returns early.
        BaseEmbeddedView focusView = null;

        if (page is EmbeddedXtermView activeXtermView)
        {
            focusView = activeXtermView;
        }
        else if (page is EmbeddedWebBrowserView activeWebBrowserView)
        {
            focusView = activeWebBrowserView;
        }
        else if (page is TabPage tabPage)
        {
            if (tabPage.EmbeddedView is EmbeddedXtermView embeddedXtermView)
            {
                focusView = embeddedXtermView;
            }
            else if (tabPage.EmbeddedView is EmbeddedWebBrowserView embeddedWebBrowserView)
            {
                focusView = embeddedWebBrowserView;
            }
        }

        if (focusView is null)
        {
            return;
        }

        // The view is focused first, and then the native host that wraps it, if the document's
        // content is one.
        focusView.FocusContent();

        if (documents.TryGetValue(page, out var document) && document.Content is GtkNativeControlHost nativeContentHost)
        {
            nativeContentHost.FocusContent();
        }
    }

    private void Reconnect(Widget page)
    {
        if ((page as TabPage)?.EmbeddedView is not { } view)
        {
            return;
        }

        var connection = view.Connection;
        if (connection is null)
        {
            return;
        }

        ActionManager.Reconnect(view.Engine, connection);
    }

    private void RequestDocumentIconUpdate(string name, TabHeader header)
    {
        // Header events may fire on another thread. In that case the update is posted to the UI
        // thread at background priority; otherwise it runs at once.
        if (Dispatcher.UIThread.CheckAccess())
        {
            viewModel.UpdateDocumentIcon(name, BuildDocumentIcon(header));
        }
        else
        {
            Dispatcher.UIThread.Post(() => viewModel.UpdateDocumentIcon(name, BuildDocumentIcon(header)), DispatcherPriority.Background);
        }
    }

    private void RequestDocumentTitleUpdate(string name, TabHeader header, Widget page)
    {
        // Follows the same threading rule as RequestDocumentIconUpdate, applied to the whole tab
        // presentation.
        if (Dispatcher.UIThread.CheckAccess())
        {
            UpdateDocumentTabPresentation(name, header, page);
        }
        else
        {
            Dispatcher.UIThread.Post(() => UpdateDocumentTabPresentation(name, header, page), DispatcherPriority.Background);
        }
    }

    private void UpdateDocumentTabPresentation(string name, TabHeader header, Widget page)
    {
        var tabPage = page as TabPage;
        var connection = tabPage?.Connection;
        var isReadOnlyEditor = DocumentTypeManager.IsEditor(connection) && connection?.Document.ReadOnly == true;
        // The engine's current copy of the connection is used for the badge, falling back to the
        // page's own connection when the lookup returns null.
        var documentConnection = connection is not null
            ? tabPage?.Engine.FindConnection(connection.ID) ?? connection
            : null;
        // The second argument is always false here.
        var tabPresentation = DockingHostDocumentTabPresentationBuilder.Create(
            header.TabTitle,
            false,
            isReadOnlyEditor,
            header.StatusText,
            header.IsBroadcasting,
            accent: ConnectionBadgeBuilder.Create(tabPage?.Engine, documentConnection));

        viewModel.UpdateDocumentTabPresentation(name, header.TabTitle, tabPresentation);
    }
}
