/*
 * Shows connection entries in a GTK tree and turns the rows the user selects into Connection
 * objects for the rest of the client. The model is a TreeModelFilter over a TreeStore. Column 2 of
 * each row holds either a Connection or a StringTag naming a group, and the selection properties
 * read it to decide whether to return the entry, the group's members or a group connection. Which
 * ConnectionEngine supplies data depends on ViewMode. The constructor wires input and selection
 * events and rebuilds the first column's icon and checkbox renderers whenever the columns change.
 * Static helpers pick each row's overlay icon and text colour from connection state and options.
 */
using Client.Deprecated.Tools.Windows;
using Client.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Daldevel.Cadeau;
using Daldevel.Drawing;
using Daldevel.Licensing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Configurations.DwmLiveConfiguration;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Business.Terminals;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Vnc;
using GLib;
using Gtk;
using Gdk;
using Action = System.Action;
using Color = Daldevel.Drawing.Color;
using ColumnInfo = Daldevel.RemoteDesktopManager.ColumnInfo;
using Delegate = System.Delegate;
using File = System.IO.File;
using Task = System.Threading.Tasks.Task;
using Thread = System.Threading.Thread;

namespace Client.Views.Controls;

public partial class ConnectionTreeView : TreeView, ITreeConnectionSource
{
    /// <summary>
    /// Indices into the tree model: the tag column is read by every selection property, and a
    /// Connection in it marks an entry row while a StringTag marks a group row.
    /// </summary>
    public const int CONN_MODEL_ID_IMAGE = 0;
    public const int CONN_MODEL_ID_NAME = 1;
    public const int CONN_MODEL_ID_TAG = 2;
    public const int SESSION_ROOT_TAG = 0;
    public const int CREDENTIAL_ROOT_TAG = 1;
    public const int TOOL_ROOT_TAG = 2;
    public const int GLOBAL_ROOT_TAG = 3;
    /// <summary>
    /// For each parent iter, a lookup from a string key to one of its child iters.
    /// </summary>
    private readonly Dictionary<TreeIter, Dictionary<string, TreeIter>> groupNodes = new();
    private readonly ListViewInfo listInfo;
    /// <summary>
    /// Controls whether headers can be shown and whether the ColumnsChanged handler rebuilds the
    /// image column; the constructor always overwrites this default.
    /// </summary>
    private readonly bool isNavigationTreeMode = true;

    #region Private Fields

    /// <summary>
    /// When true, a toggle renderer bound to model columns 6 and 7 is kept in the image column next
    /// to the icon.
    /// </summary>
    private readonly bool showSelectCheckBox;
    public Daldevel.RemoteDesktopManager.ConnectionViewMode Mode { get; set; }
    private Connection connectionToRename;
    private FavoriteFolder favoriteFolderToRename;
    private bool escapePressed = false;
    private bool isRenaming = false;

    private bool firstLoadDone;

    // Used to force connection view rebuild even if the tab + mode are the same than previous load
    private bool forceRefreshConnectionView;
    private bool canDragDrop;
    private bool dragCancelled;
    private bool isClickWaiting;
    private bool reachActivateHandler;
    public bool DisableLoadSubConnectionInTreeView { get; set; }
    public bool DisableRecursiveNodeChecking { get; set; }

    /// <summary>
    ///     The tree view checks latest change date and names of subconnection when displaying hasSubconnection node
    ///     if version is the same, it doesn't prepare connection list base on change date.  (avoid reload subconnection when connection version is the same)
    ///     This avoid using it.
    /// </summary>
    public bool ForceSubConnectionCheckSync { get; set; }

    private bool shouldDoButtonReleaseEvent;
    private Tuple<object, ButtonPressEventArgs> storedButtonPressedArgs;

    #endregion

    #region Properties

    private Guid? previousConnectionGuid = null;

    private TreePath[] selectedPaths;

    #region Public Properties

    public ConnectionSourceContext ConnectionSourceContext { get; }

    private ConnectionEngine customEngine;

    private Daldevel.RemoteDesktopManager.Business.Entities.RepositoryEntity customRepository;

    /// <summary>
    /// Returns the stored engine if one was set. Otherwise in Custom mode it returns null, because
    /// Engine calls back into CustomEngine in that mode and would otherwise recurse forever. In any
    /// other mode it caches Engine into the field, so a later switch to Custom keeps returning that
    /// cached engine.
    /// </summary>
    private ConnectionEngine CustomEngine
    {
        get
        {
            return customEngine ?? (ViewMode == Daldevel.RemoteDesktopManager.ConnectionViewMode.Custom ? null : (customEngine = Engine));
        }
        set
        {
            customEngine = value;
        }
    }

    /// <summary>
    /// Any view mode not listed falls back to the data source engine.
    /// </summary>
    private ConnectionEngine Engine
    {
        get
        {
            switch(ViewMode)
            {
                case Daldevel.RemoteDesktopManager.ConnectionViewMode.Custom:
                    return CustomEngine;

                case Daldevel.RemoteDesktopManager.ConnectionViewMode.Private:
                    return EngineCurrencyManager.PrivateVaultEngine;

                case Daldevel.RemoteDesktopManager.ConnectionViewMode.Global:
                    return EngineCurrencyManager.GlobalEngine;

                default:
                    return EngineCurrencyManager.DataSourceEngine;
            }
        }
    }

    public bool IsCustomFolderMode => CustomFolderManager is not null;

    /// <summary>
    /// Takes the first of CurrentConnections, which rebuilds its list from the selection on every
    /// read; null when nothing usable is selected.
    /// </summary>
    public Connection CurrentConnection
    {
        get
        {
            var connections = CurrentConnections;

            if (connections.Length == 0)
            {
                return null;
            }

            return connections[0];
        }
    }

    public CustomFolderManager CustomFolderManager { get; set; }

    /// <summary>
    /// Each selected row yields either its own Connection or, for a group row, the connections
    /// GetGroupConnections finds under it. The first list found goes in as is. Later entries are
    /// added only if the same reference is not already present, so selecting a group and one of its
    /// members returns that member once.
    /// </summary>
    public Connection[] CurrentConnections
    {
        get
        {
            var result = new List<Connection>();
            var paths = Selection.GetSelectedRows();
            if (paths.IsEmpty()) return result.ToArray();

            foreach (var path in paths)
            {
                if (Model.GetIter(out var iter, path))
                {
                    var connection = Model.GetValue(iter, CONN_MODEL_ID_TAG) as Connection;
                    if (connection == null)
                    {
                        var connections = GetGroupConnections(Model, iter);
                        if (result.Count == 0)
                        {
                            result.AddRange(connections);
                        }
                        else
                        {
                            foreach (var conn in connections)
                            {
                                if (!result.Exists(c => c == conn))
                                {
                                    result.Add(conn);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Locate entries are left out of the result unless custom folder mode is
                        // on.
                        if ((IsCustomFolderMode || connection.ConnectionType != Daldevel.RemoteDesktopManager.ConnectionType.Locate) && !result.Exists(c => c == connection))
                        {
                            result.Add(connection);
                        }
                    }
                }
            }

            return result.ToArray();
        }
    }

    /// <summary>
    /// True only when legacy favorites are off and the filter does not apply to favorites or is
    /// empty. For example, FavoriteApplyFilter on with filter text "abc" gives false.
    /// </summary>
    public bool UseCustomFolders => (!OptionManager.Options.FavoriteApplyFilter || string.IsNullOrEmpty(FilterManager.Filter)) && !OptionManager.Options.UseLegacyFavorites;

    /// <summary>
    /// Differs from CurrentConnections in three ways: group rows call GetGroupConnections with
    /// true, Locate entries are kept, and a selected entry row also brings in the connections found
    /// under it.
    /// </summary>
    public Connection[] CurrentConnectionsWithGroups
    {
        get
        {
            var result = new List<Connection>();
            var paths = Selection.GetSelectedRows();
            if (paths.IsEmpty()) return result.ToArray();

            foreach (var path in paths)
            {
                Connection connection;
                if (Model.GetIter(out var iter, path))
                {
                    var o = Model.GetValue(iter, CONN_MODEL_ID_TAG);
                    connection = o as Connection;
                    if (connection == null)
                    {
                        var connections = GetGroupConnections(Model, iter, true);
                        if (result.Count == 0)
                        {
                            result.AddRange(connections);
                        }
                        else
                        {
                            foreach (var conn in connections)
                            {
                                if (!result.Exists(c => c == conn))
                                {
                                    result.Add(conn);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!result.Exists(c => c == connection))
                        {
                            result.Add(connection);
                            // Children found under an entry row are appended directly, with no
                            // reference check against what is already in the result.
                            result.AddRange(GetGroupConnections(Model, iter));
                        }
                    }
                }
            }

            return result.ToArray();
        }
    }

    /// <summary>
    /// Reads CurrentConnectionsWithGroups again for the value, so the selection is walked once per
    /// read.
    /// </summary>
    public Connection CurrentConnectionWithGroup
    {
        get
        {
            if (CurrentConnectionsWithGroups.Length == 0)
            {
                return null;
            }

            return CurrentConnectionsWithGroups[0];
        }
    }

    /// <summary>
    /// Only when this tree is the main form's tree source and group details are shown can a group
    /// or Locate entry from the wider list come back. In every other case the Locate-filtered
    /// CurrentConnection is returned.
    /// </summary>
    public Connection CurrentFocusedConnection
    {
        get
        {
            if (CurrentConnectionsWithGroups.IsNullOrEmpty())
            {
                return null;
            }

            if (UIService.FrmMain.TreeSource == this && UIService.IsShowGroupDetails)
            {
                return CurrentConnectionsWithGroups[0];
            }

            return CurrentConnection;
        }
    }

    /// <summary>
    /// Yields an empty string for the sessions or global root, the StringTag text of the first
    /// selected group row, or otherwise the selected connection's GroupMain. It is null when no
    /// connection is selected.
    /// </summary>
    public string CurrentGroup
    {
        get
        {
            if (IsConnectionRootSelected)
            {
                return string.Empty;
            }

            if (IsGroupSelected)
            {
                var paths = Selection.GetSelectedRows();
                if (paths.IsEmpty()) return null;

                TreeIter iter;

                if (Model.GetIter(out iter, paths[0]))
                {
                    var o = Model.GetValue(iter, CONN_MODEL_ID_TAG);
                    return (o as StringTag)?.Value;
                }
            }

            return CurrentConnection?.GroupMain;
        }
    }

    /// <summary>
    /// An existing group connection is preferred. If none is found, a virtual one is made for the
    /// path: through ConnectionManager in the global UI view mode, otherwise through the current
    /// Engine.
    /// </summary>
    public Connection CurrentGroupConnection
    {
        get
        {
            if (!IsGroupSelected)
            {
                return null;
            }

            var groupPath = CurrentGroup;

            var o = FindConnectionGroup(groupPath, true);

            if (o != null)
            {
                return o;
            }

            if (UIService.ViewMode == Daldevel.RemoteDesktopManager.ViewMode.Global)
            {
                return ConnectionManager.CreateVirtualGroupConnection(groupPath);
            }

            return Engine.GetVirtualGroupConnection(groupPath);
        }
    }

    /// <summary>
    /// Unlike CurrentConnections, a group row maps to one group connection looked up by path in
    /// CurrentUIEngine, not to its members. That lookup result is added without a duplicate check.
    /// Rows whose tag is neither a Connection nor a non-empty StringTag are skipped.
    /// </summary>
    public Connection[] CurrentSelection
    {
        get
        {
            var result = new List<Connection>();
            var paths = Selection.GetSelectedRows();
            if (paths.IsEmpty()) return Array.Empty<Connection>();

            foreach (var path in paths)
            {
                if (Model.GetIter(out var iter, path))
                {
                    var o = Model.GetValue(iter, CONN_MODEL_ID_TAG);

                    if (o is not Connection connection)
                    {
                        var groupPath = (o as StringTag)?.Value;
                        if (!String.IsNullOrEmpty(groupPath))
                        {
                            connection = EngineCurrencyManager.CurrentUIEngine.FindConnectionGroup(groupPath);
                            result.Add(connection);
                        }
                    }
                    else
                    {
                        if (!result.Exists((c) => c == connection))
                        {
                            result.Add(connection);
                        }
                    }
                }
            }

            return result.ToArray();
        }
    }

    #endregion
    #endregion

    #region Constructors and Init

    /// <summary>
    /// Builds a tree with no column info, outside navigation mode and without checkboxes, so
    /// headers stay hidden and the ColumnsChanged handler returns at once.
    /// </summary>
    public ConnectionTreeView(ConnectionSourceContext context, nint raw) : this(context, null, raw, false, false)
    {
    }

    public ConnectionTreeView(ConnectionSourceContext context, ListViewInfo listViewInfo, nint raw, bool isNavigationTreeMode = true, bool showSelectCheckBox = false) : base(raw)
    {
        // ConnectionStore and ConnectionModelFilter cast this model back. Replacing Model with
        // another type makes both of them null.
        this.Model = new TreeModelFilter(new TreeStore(ConnectionTreeTypes), null);

        ConnectionSourceContext = context;
        listInfo = listViewInfo;
        this.isNavigationTreeMode = isNavigationTreeMode;
        this.showSelectCheckBox = showSelectCheckBox;

        // GTK fixed-height mode expects every column to use fixed sizing, which the name column
        // sets.
        FixedHeightMode = true;

        InitializeTreeViewColumns(listViewInfo?.Infos, showSelectCheckBox);

        // Headers are shown, clickable and reorderable only when the option is on and the tree is
        // in navigation mode.
        HeadersClickable = Reorderable = HeadersVisible = OptionManager.Options.ShowHeaderTreeView && isNavigationTreeMode;

        ButtonPressEvent += OnButtonPressed;
        ButtonReleaseEvent += OnButtonReleased;
        KeyReleaseEvent += OnKeyReleased;
        this.RowActivated += OnRowActivated;
        Selection.Changed += OnTreeSelectionChanged;
        // GTK raises PopupMenu for keyboard menu requests, so those reach the same right-click
        // callback as the mouse.
        PopupMenu += (o, args) => OnTreeRightClick?.Invoke(this);

        // Runs after columns are added, removed or reordered. It moves the icon renderer, and the
        // checkbox if enabled, into whichever column is now first. Until CurrentImageColumn has
        // been set, each change only keeps it null.
        ColumnsChanged += (sender, args) =>
        {
            if (!isNavigationTreeMode)
            {
                return;
            }

            if (base.Columns.IsEmpty() || CurrentImageColumn == null)
            {
                CurrentImageColumn = null;
                return;
            }

            if (showSelectCheckBox)
            {
                var checkbox = Array.FindIndex(CurrentImageColumn.Cells, renderer => renderer is CellRendererToggle);
                if (checkbox!=-1)
                {
                    // Ok, TreeViewColumn.Reorder(widget, position) is bugged, remove previous renderer and add a new one.
                    var checkboxToReplace = CurrentImageColumn.Cells[checkbox] as CellRendererToggle;
                    CurrentImageColumn.CellArea.Remove(checkboxToReplace);
                    checkboxToReplace?.Dispose();
                }
            }

            // Looked up after any toggle has been removed, so the index counts only the remaining
            // cells of the old image column.
            var index = Array.FindIndex(CurrentImageColumn.Cells, renderer => renderer is CellRendererPixbuf);
            // Ok, TreeViewColumn.Reorder(widget, position) is bugged, remove previous renderer and add a new one.
            var toReplace = CurrentImageColumn.Cells[index] as CellRendererPixbuf;
            CurrentImageColumn.CellArea.Remove(toReplace);
            toReplace?.Dispose();
            CurrentImageColumn = Columns[0];
            var rendererPixbuf = new CellRendererPixbuf();
            CurrentImageColumn.PackStart(rendererPixbuf, false);
            CurrentImageColumn.SetAttributes(rendererPixbuf, "pixbuf", ConnectionTreeViewColumnID.Image);
            // The new icon renderer takes the same cell position it had in the previous image
            // column.
            CurrentImageColumn.Reorder(rendererPixbuf, index);

            if (showSelectCheckBox)
            {
                var rendererToggle = new CellRendererToggle(); // This must be done AFTER PackStart image renderer, so it is displayed after
                rendererToggle.Mode = CellRendererMode.Activatable;
                rendererToggle.Toggled += OnToggleSelected;
                CurrentImageColumn.PackStart(rendererToggle, false);
                CurrentImageColumn.SetAttributes(rendererToggle, "activatable", 6, "active", 7); // Columns "IsSelectableCheckBox" and "IsSelected"
                // Moving the toggle to position 0 places the checkbox before the icon.
                CurrentImageColumn.Reorder(rendererToggle, 0);
            }
        };

        ConnectionTreeStateHelper = new ConnectionTreeStateHelper(this);

        if (Model is TreeModelFilter treeModelFilter)
        {
            // The filter hides each row whose model column 3 is false. Every Model iter and path
            // used here is therefore in filter coordinates, not store coordinates.
            treeModelFilter.VisibleColumn = 3; // Ensure row is visible
        }

        // Theme tends to stay dark for all windows when changed, forcing refresh seems to fix this. Not sure why.
        Gtk.Settings.Default.AddSignalHandler("notify::gtk-theme-name", new EventHandler((object _, EventArgs _) =>
        {
            // Rebuilds the view each time the GTK theme name setting changes.
            RefreshView(false);
        }));
    }

    #endregion

    [System.ComponentModel.DefaultValue(false)]
    public bool ShowNameWithParent { get; set; }

    public bool ShowCredentialGroupOnly { get; set; }
    public bool ShowSessionGroupOnly { get; set; }
    public bool ShowSessionToolGroupOnly { get; set; }
    public string CustomFilterString { get; set; } = string.Empty;

    public bool UseOptionFilter { get; set; } = true;

    public bool IgnoreSubConnection { get; set; }

    #region Private Properties

    /// <summary>
    /// True if any one of the three group-only flags is set.
    /// </summary>
    public bool ShowGroupOnly
    {
        get => ShowCredentialGroupOnly || ShowSessionGroupOnly || ShowSessionToolGroupOnly;
    }

    public ConnectionViewMode ViewMode { get; set; }

    /// <summary>
    /// Credentials are loaded into session trees unless the tree shows credential groups only.
    /// </summary>
    protected bool LoadCredentialsInSessions => !ShowCredentialGroupOnly;

    public Daldevel.RemoteDesktopManager.ConnectionRootType RootType { get; }

    #endregion

    #region Private static property

    private static bool IsUnlicensed => !RegistrationManager.IsReady();

    private static bool ShiftPressed => KeyboardManager.ShiftPressed;

    #endregion

    /// <summary>
    /// The store under the filter; null if Model is not a filter over a TreeStore.
    /// </summary>
    private Gtk.TreeStore ConnectionStore => (Model as TreeModelFilter)?.ChildModel as TreeStore;
    private TreeViewColumn CurrentImageColumn { get; set; }
    private TreeModelFilter ConnectionModelFilter => Model as TreeModelFilter;

    /// <summary>
    /// Root rows as iters of the underlying store, not the filter; TreeIter.Zero means that root is
    /// absent.
    /// </summary>
    private TreeIter SessionsRoot { get; set; }
    private TreeIter GlobalRoot { get; set; }
    private TreeIter CredentialsRoot { get; set; }
    private TreeIter SessionToolsRoot { get; set; }
    private ConnectionTreeStateHelper ConnectionTreeStateHelper { get; }

    public System.Action<IConnectionSource> OnDoubleClick { get; set; }
    public System.Action<IConnectionSource> OnTreeRightClick { get; set; }
    public System.Action<TreeViewColumn> OnHeaderRightClick { get; set; }
    public System.Action<IConnectionSource> OnSelectionChange { get; set; }
    public System.Action<IConnectionSource> OnFocusIn { get; set; }


    /// <summary>
    /// First row visible through the filter, or TreeIter.Zero when the filter shows no rows.
    /// </summary>
    private TreeIter FirstVisibleItem
    {
        get
        {
            if (!ConnectionModelFilter.GetIterFirst(out var result))
            {
                return TreeIter.Zero;
            }

            return result;
        }
    }

    /// <summary>
    /// Chooses SessionsRoot, or GlobalRoot when there is no sessions root, and returns false if
    /// both are absent. It then converts the first selected filter iter to a store iter and
    /// compares it with that root. Selecting a child of the root therefore gives false.
    /// </summary>
    public bool IsConnectionRootSelected
    {
        get
        {
            var paths = Selection.GetSelectedRows();
            if (paths.IsEmpty())
            {
                return false;
            }

            var root = SessionsRoot;

            if (SessionsRoot.Equals(TreeIter.Zero))
            {
                root = GlobalRoot;

                if (root.Equals(TreeIter.Zero))
                {
                    return false;
                }
            }

            // This may fail when iter doesn't have focus. So we check if one is null to ensure we try whatever we have
            if (Model.GetIter(out var iter, paths[0]))
            {
                var childIter = ConnectionModelFilter.ConvertIterToChildIter(iter);
                return childIter.Equals(!SessionsRoot.Equals(TreeIter.Zero) ? SessionsRoot : GlobalRoot);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The favorites-only option is honoured only while the tree follows the option filter.
    /// </summary>
    public bool IsFavorites
    {
        get
        {
            if (!UseOptionFilter)
            {
                return false;
            }
            else
            {
                return OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter;
            }
        }
    }

    /// <summary>
    /// With a custom filter, only CustomFilterString counts. With the option filter, the
    /// favorites-only option or any global filter text counts.
    /// </summary>
    public bool IsFiltered
    {
        get
        {
            if (!UseOptionFilter)
            {
                return !string.IsNullOrEmpty(CustomFilterString);
            }
            else
            {
                if (IsFavorites)
                {
                    return true;
                }
                else
                {
                    return !string.IsNullOrEmpty(FilterManager.Filter);
                }
            }
        }
    }

    /// <summary>
    /// Always false in Credential view mode. Otherwise only the first selected row is checked for a
    /// StringTag.
    /// </summary>
    public bool IsGroupSelected
    {
        get
        {
            if (ViewMode == Daldevel.RemoteDesktopManager.ConnectionViewMode.Credential)
            {
                return false;
            }

            var paths = Selection.GetSelectedRows();
            if (paths.IsEmpty())
            {
                return false;
            }

            return Model.GetIter(out var iter, paths[0]) && Model.GetValue(iter, CONN_MODEL_ID_TAG) is StringTag;
        }
    }

    #region Private Methods

    #region Private static methods

    /// <summary>
    /// A null connection returns the given image unchanged. The overlay is drawn on a copy, so
    /// neither the pixbuf passed in nor the one from GetSmallImage is drawn on in place. The
    /// overlay is composited at the origin, unscaled and fully opaque.
    /// </summary>
    private static Gdk.Pixbuf GetEntryImage(Connection connection, Gdk.Pixbuf image = null)
    {
        if(connection is null)
        {
            return image;
        }

        if(image is null)
        {
            image = (Gdk.Pixbuf)connection.GetSmallImage();
        }

        var overlay = GetEntryOverlay(connection);
        if(overlay is not null)
        {
            image = image.Copy();
            overlay.Composite(image, 0, 0, image.Width, image.Height, 0, 0, 1, 1, InterpType.Nearest, 255);
        }

        return image;
    }

    /// <summary>
    /// Returns one overlay, checked in priority order: sealed, then checked out, locked for edit
    /// elsewhere, running elsewhere, shortcut, jump and favorite. A sealed favorite shortcut
    /// therefore shows only the seal. The connection must not be null; GetEntryImage checks that
    /// first.
    /// </summary>
    private static Gdk.Pixbuf GetEntryOverlay(Connection connection)
    {
        //Sealed always displayed
        if (connection.SealState == Daldevel.RemoteDesktopManager.SealState.Sealed)
        {
            return ImageResources.SealOverlaySmall;
        }

        //Checked out icon displayed first
        if (ConnectionStateManager.IsCheckedOut(connection, false))
        {
            // Green when the current user holds the checkout, red for anyone else.
            return ConnectionStateManager.IsCheckOutFromCurrentUser(connection) ? ImageResources.CheckOutGreenOverlaySmall : ImageResources.CheckOutRedOverlaySmall;
        }
        else if (ConnectionStateManager.IsLockEditElsewhere(connection))
        {
            return ImageResources.LockEditOverlaySmall;
        }
        else if (ConnectionStateManager.IsRunningElsewhere(connection))
        {
            return ImageResources.RunningOverlaySmall;
        }

        switch (OptionManager.Options.ShortcutOverlayMode)
        {
            case ShortcutOverlayMode.AllShortcuts:
                if (connection.IsShortcut)
                {
                    return ImageResources.ShortcutOverlaySmall;
                }
                break;
            // In this mode, the shortcut that is the root is left without the overlay.
            case ShortcutOverlayMode.AllNonRootShortcuts:
                if (connection.IsShortcut && !connection.IsShortcutRoot)
                {
                    return ImageResources.ShortcutOverlaySmall;
                }
                break;
        }

        var jmpMode = OptionManager.Options.JumpDisplayClue;
        // Whether a jump entry is connected is not checked here; either mode shows the clue.
        if ((jmpMode == JumpDisplayClue.OnlyWhenConnected || jmpMode == JumpDisplayClue.Always) && connection.IsJump)
        {
            return ImageResources.JumpOverlaySmall;
        }

        return OptionManager.Options.ShowFavoriteInConnectionList && connection.FavoriteStatus != FavoriteStatus.None ? connection.FavoriteImage : null;
    }

    /// <summary>
    /// A custom text colour wins when the style is ChangeText and a colour string is set. Otherwise
    /// the status decides: connected by IP is orange, unable to connect is red, unknown or SSL
    /// issue is gray, and anything else uses the theme foreground.
    /// </summary>
    private Gdk.RGBA GetForegroundColor(Connection connection = null)
    {
        if (connection is { ForeColorStyle: ConnectionForeColorStyle.ChangeText } && !string.IsNullOrEmpty(connection.ForeColor))
        {
            return (Gdk.RGBA)connection.ForeColor.FromHtml();
        }

        Gdk.RGBA themeColor = default;

        // If the theme defines no theme_fg_color, the style context's normal-state colour is used.
        if (!StyleContext.LookupColor("theme_fg_color", out themeColor))
        {
            themeColor = StyleContext.GetColor(StateFlags.Normal);
        }

        var connectionStatus = ConnectionStatusManager.GetConnectionStatusBehavior(connection);

        return connectionStatus == ConnectionStatusBehavior.ConnectedIsIP ? ThemeManager.ColorOrange
                        : connectionStatus == ConnectionStatusBehavior.UnableToConnect ? ThemeManager.ColorRed
                        : connectionStatus == ConnectionStatusBehavior.Unknown || connectionStatus == ConnectionStatusBehavior.SSLIssue ? Color.Gray
                        : themeColor;

    }
    #endregion

    /// <summary>
    /// Creates the name column, whose renderer takes its text and its per-row editable flag from
    /// the model, so in-place renaming is allowed only on rows marked editable.
    /// </summary>
    private void InitializeNameColumn()
    {
        CellRendererText nameRenderer = new()
        {
            SingleParagraphMode = true
        };

        nameRenderer.EditingStarted += OnEditStarted;

        TreeViewColumn nameColumnInfo = new()
        {
            Title = ColumnTitleDictionary[ConnectionTreeViewColumnID.Name],
            Resizable = true,
            Sizing = TreeViewColumnSizing.Fixed,
            FixedWidth = -1,
            Clickable = true,
            Reorderable = true,
            MinWidth = 25,
        };

        nameColumnInfo.PackEnd(nameRenderer, false);
        nameColumnInfo.SetAttributes(nameRenderer

            , "text", ConnectionTreeViewColumnID.Name
            , "editable", ConnectionTreeViewColumnID.Editable);

        // Position 1 keeps the name after the first column, which the ColumnsChanged handler
        // treats as the image column. Inserting a column also fires that handler.
        base.InsertColumn(nameColumnInfo, 1);
    }

    #endregion
}
