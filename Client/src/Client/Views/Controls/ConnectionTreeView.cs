/*
 * Shows the connections of a ConnectionEngine in a GTK tree and reports what the user has
 * selected. Rows live in a TreeStore wrapped by a TreeModelFilter, so selected paths come from the
 * filter and are converted to store iterators before they are compared with the stored root
 * iterators. Each row keeps an image, a name and a tag in fixed model columns. The tag is either a
 * Connection or a StringTag for a group, and most selection properties decide what was picked by
 * testing that tag. The constructor wires the input and selection events, and LoadEngine or
 * ClearEngine sets the engine that the properties query.
 */
using Client.Managers;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gdk;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using ColorTranslator = Daldevel.Drawing.ColorTranslator;
using Color = Daldevel.Drawing.Color;

namespace Client.Views.Controls
{
    public partial class ConnectionTreeView : TreeView, ITreeConnectionSource, IConnectionSource, IConnectionSourceEx, IEngine
    {
        /// <summary>
        /// Model column indexes passed to GetValue and SetAttributes: the row image, the display
        /// name and the tag object that tells what a row stands for. CONN_MODEL_ID_IMAGE also
        /// indexes Columns when the image column is rebuilt.
        /// </summary>
        public const int CONN_MODEL_ID_IMAGE = 0;
        public const int CONN_MODEL_ID_NAME = 1;
        public const int CONN_MODEL_ID_TAG = 2;

        /// <summary>
        /// Numbers that tell apart the four root sections: sessions, credentials, tools and global.
        /// </summary>
        public const int SESSION_ROOT_TAG = 0;
        public const int CREDENTIAL_ROOT_TAG = 1;
        public const int TOOL_ROOT_TAG = 2;
        public const int GLOBAL_ROOT_TAG = 3;

        /// <summary>
        /// Maps a parent iterator to that parent's group rows, keyed by string, so a group row
        /// under a given parent can be found without walking the store.
        /// </summary>
        private readonly Dictionary<TreeIter, Dictionary<string, TreeIter>> groupNodes = [];

        private readonly ListViewInfo listInfo;
        /// <summary>
        /// Both are fixed at construction. Navigation mode controls whether headers appear and
        /// whether the ColumnsChanged handler does anything. showSelectCheckBox adds a toggle
        /// renderer to the image column.
        /// </summary>
        private readonly bool isNavigationTreeMode;
        private readonly bool showSelectCheckBox;

        private Connection connectionToRename;
        private FavoriteFolder favoriteFolderToRename;

        private bool escapePressed;
        private bool isRenaming;
        private bool firstLoadDone;
        private bool forceRefreshConnectionView;
        private bool canDragDrop;
        private bool dragCancelled;

        private bool isClickWaiting;
        private bool reachActivateHandler;
        private bool shouldDoButtonReleaseEvent;

        private Tuple<object, ButtonPressEventArgs> storedButtonPressedArgs;

        private Guid? previousConnectionGuid;
        /// <summary>
        /// Starts as an empty array rather than null, so code that reads it before any selection
        /// change can loop over it without a null check.
        /// </summary>
        private Gtk.TreePath[] selectedPaths = new Gtk.TreePath[0];

        private RepositoryEntity customRepository;

        /// <summary>
        /// Passes a null ListViewInfo, so column setup gets no column infos and the defaults apply:
        /// navigation mode on, checkboxes off.
        /// </summary>
        public ConnectionTreeView(ConnectionSourceContext context, IntPtr raw) : this(context, null, raw)
        {
        }

        public ConnectionTreeView(ConnectionSourceContext context, ListViewInfo listViewInfo,
            IntPtr raw, bool isNavigationTreeMode = true, bool showSelectCheckBox = false) : base(raw)
        {
            // The store holds every row. The view only shows the rows that the filter keeps
            // visible, so store iterators and view iterators are not interchangeable.
            TreeModelFilter model = new TreeModelFilter(new TreeStore(ConnectionTreeTypes), null);
            Model = model;

            this.ConnectionSourceContext = context;
            this.listInfo = listViewInfo;
            this.isNavigationTreeMode = isNavigationTreeMode;
            this.showSelectCheckBox = showSelectCheckBox;

            InitializeTreeViewColumns(listViewInfo?.Infos, showSelectCheckBox);

            // Headers are shown, clickable and reorderable only when the option is on and the view
            // is in navigation mode. A non-navigation view never shows them.
            HeadersClickable = Reorderable = HeadersVisible = OptionManager.Options.ShowHeaderTreeView && this.isNavigationTreeMode;

            ButtonPressEvent += OnButtonPressed;
            ButtonReleaseEvent += OnButtonReleased;
            KeyReleaseEvent += OnKeyReleased;
            RowActivated += OnRowActivated;
            Selection.Changed += OnTreeSelectionChanged;
            // The popup-menu signal, raised from the keyboard, reuses the right-click callback, so
            // mouse and keyboard open the same menu.
            this.PopupMenu += (o, args) => { this.OnTreeRightClick?.Invoke(this); };

            // In navigation mode, after columns are added, removed or reordered, the icon and
            // checkbox renderers are moved into whatever column is now first, so a header drag
            // keeps the icon at the left.
            this.ColumnsChanged += delegate (object sender, EventArgs args)
            {
                if (!this.isNavigationTreeMode)
                {
                    return;
                }

                // With no columns, or no image column recorded yet, there is nothing to move.
                // Resetting it to null makes later changes return here too until the image column
                // is set again.
                if (this.Columns.IsEmpty() || this.CurrentImageColumn == null)
                {
                    this.CurrentImageColumn = null;
                    return;
                }

                if (this.showSelectCheckBox)
                {
                    // The old toggle is removed and disposed rather than moved, because a fresh
                    // toggle with its own Toggled handler is created below.
                    int index = Array.FindIndex(this.CurrentImageColumn.Cells, renderer => renderer is CellRendererToggle);
                    if (index != -1)
                    {
                        CellRendererToggle toggleRenderer = this.CurrentImageColumn.Cells[index] as CellRendererToggle;
                        this.CurrentImageColumn.CellArea.Remove(toggleRenderer);
                        toggleRenderer?.Dispose();
                    }
                }

                // The old pixbuf renderer's position is kept so that the new renderer is placed at
                // the same slot in the new first column.
                int pixBufIndex = Array.FindIndex(this.CurrentImageColumn.Cells, renderer => renderer is CellRendererPixbuf);
                CellRendererPixbuf pixBufRenderer = this.CurrentImageColumn.Cells[pixBufIndex] as CellRendererPixbuf;
                this.CurrentImageColumn.CellArea.Remove(pixBufRenderer);
                pixBufRenderer?.Dispose();

                this.CurrentImageColumn = Columns[CONN_MODEL_ID_IMAGE];
                CellRendererPixbuf imageRenderer = new CellRendererPixbuf();
                this.CurrentImageColumn.PackStart(imageRenderer, false);
                this.CurrentImageColumn.SetAttributes(imageRenderer, "pixbuf", ConnectionTreeViewColumnID.Image);
                this.CurrentImageColumn.Reorder(imageRenderer, pixBufIndex);

                if (this.showSelectCheckBox)
                {
                    CellRendererToggle selectionRenderer = new CellRendererToggle();
                    selectionRenderer.Mode = CellRendererMode.Activatable;
                    selectionRenderer.Toggled += OnToggleSelected;
                    this.CurrentImageColumn.PackStart(selectionRenderer, false);
                    // The checkbox can be clicked only where the Editable model column allows it,
                    // and it shows as checked from the Selected column.
                    this.CurrentImageColumn.SetAttributes(selectionRenderer, "activatable", ConnectionTreeViewColumnID.Editable, "active", ConnectionTreeViewColumnID.Selected);
                    // Position 0 puts the checkbox before the icon.
                    this.CurrentImageColumn.Reorder(selectionRenderer, 0);
                }

            };


            this.ConnectionTreeStateHelper = new ConnectionTreeStateHelper(this);

            if (Model is TreeModelFilter filter)
            {
                // The filter reads each row's visibility from model column 3. A row with false
                // there is hidden together with all its children.
                filter.VisibleColumn = 3;
            }

            // When the GTK theme name changes, the view is refreshed, because the foreground
            // colours come from the style context.
            GLib.NotifyHandler themeHandler = delegate
            {
                this.RefreshView(false);
            };
            Gtk.Settings.Default.AddNotification("gtk-theme-name", themeHandler);
            // The handler is removed on destroy, so the global settings object stops calling into
            // a destroyed view.
            this.Destroyed += delegate
            {
                Gtk.Settings.Default.RemoveNotification("gtk-theme-name", themeHandler);
            };
        }

        /// <summary>
        /// Engine used to load the connections
        /// </summary>
        public ConnectionEngine Engine { get; private set; }

        public ConnectionViewMode Mode { get; set; }

        public bool DisableLoadSubConnectionInTreeView { get; set; }
        public bool DisableRecursiveNodeChecking { get; set; }
        public bool ForceSubConnectionCheckSync { get; set; }
        public ConnectionSourceContext ConnectionSourceContext { get; }

        /// <summary>
        /// True as soon as a CustomFolderManager is assigned, whatever UseCustomFolders says.
        /// </summary>
        public bool IsCustomFolderMode
        {
            get { return this.CustomFolderManager != null; }
        }

        public Connection? CurrentConnection
        {
            // Item2 of the first entry from the selection walk that leaves group rows out.
            get { return GetCurrentConnectionsEnumerable(false).FirstOrDefault().Item2; }
        }

        public CustomFolderManager? CustomFolderManager { get; set; }

        public Connection[]? CurrentConnections
        {
            get
            {
                // Entries whose Item2 is null are dropped before the array is built.
                return GetCurrentConnectionsEnumerable(false).Select(t => t.Item2).SkipNulls().ToArray();
            }
        }

        /// <summary>
        /// Custom folders are off in two cases: legacy favorites are on, or the favorite filter
        /// applies and the filter text is not empty. For example, with FavoriteApplyFilter on and
        /// the filter text set, this gives false; with empty filter text it gives true unless
        /// UseLegacyFavorites is set.
        /// </summary>
        public bool UseCustomFolders =>
            (OptionManager.Options.FavoriteApplyFilter && !string.IsNullOrEmpty(FilterManager.Filter)) || OptionManager.Options.UseLegacyFavorites
            ? false
            : true;

        public Connection[]? CurrentConnectionsWithGroups
        {
            get
            {
                return GetCurrentConnectionsEnumerable(true).Select(t => t.Item2).SkipNulls().ToArray();
            }
        }

        public Connection? CurrentConnectionWithGroup
        {
            // Same as CurrentConnection, but the selection walk also includes group rows.
            get { return GetCurrentConnectionsEnumerable(true).FirstOrDefault().Item2; }
        }

        public Connection CurrentFocusedConnection
        {
            get
            {
                // Returns null when nothing, not even a group, is selected. It returns the
                // group-inclusive result only when this view is the main form's tree source and
                // group details are shown; otherwise it returns CurrentConnection.
                Connection cg = CurrentConnectionWithGroup;

                if (cg == null)
                    return null;

                if (UIService.FrmMain.TreeSource != this || !UIService.IsShowGroupDetails)
                    return CurrentConnection;
                else
                    return cg;
            }
        }

        public string? CurrentGroup
        {
            get
            {
                // An empty string means the connection root itself is selected, and null means no
                // group could be read. A selected group row yields its StringTag value; otherwise
                // the selected connection's GroupMain is used.
                if (IsConnectionRootSelected)
                {
                    return string.Empty;
                }

                if (IsGroupSelected)
                {
                    var paths = Selection.GetSelectedRows();

                    if (paths.IsEmpty())
                        return null;

                    // Only the first selected row is examined.
                    if (Model.GetIter(out TreeIter iter, paths[0]))
                    {
                        var o = Model.GetValue(iter, CONN_MODEL_ID_TAG);

                        return (o as StringTag)?.Value;
                    }
                }

                return CurrentConnection?.GroupMain;
            }
        }

        public Connection? CurrentGroupConnection
        {
            get
            {
                if (!IsGroupSelected)
                    return null;

                var group = this.CurrentGroup;
                // The lookup order is a real group connection from FindConnectionGroup first.
                // After that comes a virtual group from the engine outside Type view mode, or one
                // built by ConnectionManager in Type view mode.
                var currentConnectionGroup = FindConnectionGroup(group, true);

                if (currentConnectionGroup != null)
                    return currentConnectionGroup;

                if (UIService.ViewMode != Daldevel.RemoteDesktopManager.ViewMode.Type)
                    return Engine.GetVirtualGroupConnection(group);

                return ConnectionManager.CreateVirtualGroupConnection(Engine, group);
            }
        }

        public Connection[]? CurrentSelection
        {
            get
            {
                // Returns an empty array when nothing is selected. Group rows are resolved to
                // their group connections through the engine.
                TreePath[] paths = Selection.GetSelectedRows();
                if (paths.IsEmpty())
                    return Array.Empty<Connection>();

                List<Connection> connections = new List<Connection>();
                foreach (var path in paths)
                {
                    if (Model.GetIter(out TreeIter iter, path))
                    {
                        var o = Model.GetValue(iter, CONN_MODEL_ID_TAG);

                        // A row whose tag is not a Connection is treated as a group row. Rows
                        // whose StringTag is missing or has an empty value add nothing.
                        if (!(o is Connection connection))
                        {
                            var group = (o as StringTag)?.Value;

                            if (!string.IsNullOrEmpty(@group))
                            {
                                connection = Engine.FindConnectionGroup(group);
                                connections.Add(connection);
                            }
                        }
                        else if (!connections.Exists(c => c == connection))
                        {
                            connections.Add(connection);
                        }
                    }
                }

                return connections.ToArray();
            }
        }

        public bool IsConnectionRootSelected
        {
            get
            {
                TreePath[] paths = Selection.GetSelectedRows();
                if (paths.IsEmpty())
                    return false;

                // Uses SessionsRoot when it is set and falls back to GlobalRoot. The result is
                // false when neither exists or nothing is selected.
                TreeIter root = SessionsRoot;
                if (root.Equals(TreeIter.Zero))
                {
                    root = GlobalRoot;

                    if (root.Equals(TreeIter.Zero))
                    {
                        return false;
                    }
                }

                if (Model.GetIter(out TreeIter iter, paths[0]))
                {
                    // The selected iterator belongs to the filter, so it is converted to a store
                    // iterator before it is compared with the root iterators.
                    root = ConnectionModelFilter.ConvertIterToChildIter(iter);
                    return root.Equals(SessionsRoot.Equals(TreeIter.Zero) ? GlobalRoot : SessionsRoot);
                }

                return false;
            }
        }

        public bool IsFavorites
        {
            get
            {
                // Favorites-only filtering counts only when this view follows the option filter.
                if (!this.UseOptionFilter)
                    return false;

                return OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter;
            }
        }

        public bool IsFiltered
        {
            get
            {
                // A view that ignores the option filter counts as filtered only through its own
                // CustomFilterString. Otherwise, favorites-only mode or a non-empty global filter
                // text makes it filtered.
                if (!this.UseOptionFilter)
                {
                    return !string.IsNullOrEmpty(this.CustomFilterString);
                }

                if (this.IsFavorites)
                {
                    return true;
                }

                return !string.IsNullOrEmpty(FilterManager.Filter);
            }
        }

        public bool IsGroupSelected
        {
            get
            {
                // PowerShell view mode never reports a group selection. In other modes, the first
                // selected row decides: it is a group when its tag is a StringTag.
                if (this.ViewMode == ConnectionViewMode.PowerShell)
                    return false;

                TreePath[] paths = Selection.GetSelectedRows();
                if (paths.IsEmpty())
                    return false;

                if (Model.GetIter(out TreeIter iter, paths[0]))
                {
                    var o = Model.GetValue(iter, CONN_MODEL_ID_TAG);

                    return o is StringTag;
                }

                return false;
            }
        }

        public Action<IConnectionSource> OnDoubleClick { get; set; }

        public Action<IConnectionSource> OnTreeRightClick { get; set; }

        public Action<TreeViewColumn> OnHeaderRightClick { get; set; }

        public Action<IConnectionSource> OnSelectionChange { get; set; }

        public Action<IConnectionSource> OnFocusIn { get; set; }

        public ConnectionRootType RootType { get; }

        [DefaultValue(false)]
        public bool ShowNameWithParent { get; set; }

        public string CustomFilterString { get; set; } = string.Empty;

        public bool ShowCredentialGroupOnly { get; set; }

        public bool ShowSessionGroupOnly { get; set; }

        public bool ShowSessionToolGroupOnly { get; set; }

        public bool UseOptionFilter { get; set; } = true;

        public bool IgnoreSubConnection { get; set; }

        public bool ShowGroupOnly
        {
            // True if any of the three group-only flags is set.
            get { return this.ShowCredentialGroupOnly || this.ShowSessionGroupOnly || this.ShowSessionToolGroupOnly; }
        }

        public ConnectionViewMode ViewMode { get; set; }

        protected bool LoadCredentialsInSessions
        {
            // Credentials are loaded among the sessions unless the view shows only credential
            // groups.
            get { return !this.ShowCredentialGroupOnly; }
        }

        private static bool IsUnlicensed(ConnectionEngine engine)
        {
            // An engine counts as unlicensed whenever the registration manager says it is not
            // ready.
            return !RegistrationManager.IsReady(engine);
        }

        private static bool ShiftPressed
        {
            get { return KeyboardManager.ShiftPressed; }
        }

        /// <summary>
        /// Model containing all connections
        /// </summary>
        private TreeStore ConnectionStore
        {
            get
            {
                // Null when Model is not a TreeModelFilter.
                return (this.Model as TreeModelFilter)?.ChildModel as TreeStore;
            }
        }

        /// <summary>
        /// Column holding the entry image
        /// </summary>
        private TreeViewColumn CurrentImageColumn { get; set; }

        /// <summary>
        /// Model used to filter connections
        /// </summary>
        private TreeModelFilter ConnectionModelFilter
        {
            get
            {
                return this.Model as TreeModelFilter;
            }
        }

        private ConnectionTreeStateHelper ConnectionTreeStateHelper { get; }

        // Root to Sessions
        private TreeIter SessionsRoot { get; set; }

        // Root to Global
        private TreeIter GlobalRoot { get; set; }

        // Root to Credentials
        private TreeIter CredentialsRoot { get; set; }

        // Root to Session Tool
        private TreeIter SessionToolsRoot { get; set; }

        /// <summary>
        /// Copy of the root (sessions) of treestore (= topmost parent element)
        /// </summary>
        private TreeIter Root
        {
            get
            {
                // First top-level row of the store, whether visible or not. Returns TreeIter.Zero
                // when the store is empty.
                if (!this.ConnectionStore.GetIterFirst(out TreeIter iterRoot))
                {
                    return TreeIter.Zero;
                }

                return iterRoot;
            }
        }

        private TreeIter FirstVisibleItem
        {
            get
            {
                // First row visible through the filter. Returns TreeIter.Zero when the filter
                // shows nothing, even if the store has rows.
                if (!this.ConnectionModelFilter.GetIterFirst(out TreeIter iterRoot))
                {
                    return TreeIter.Zero;
                }

                return iterRoot;
            }
        }

        /// <summary>
        /// Empty tree view datasource
        /// </summary>
        public void ClearEngine(bool doOnEngineChanged = true)
        {
            // Sets the dummy engine rather than null, so properties that call into Engine still
            // have an object to call.
            this.Engine = ConnectionEngine.Dummy;
        }

        /// <summary>
        /// Load tree view using engine
        /// </summary>
        public void LoadEngine(ConnectionEngine engine)
        {
            // The engine goes through EngineCurrencyManager before it is stored. It is passed by
            // ref, so that call may replace it.
            EngineCurrencyManager.AssertNotNull(ref engine, false);
            this.Engine = engine;
        }

        private static Pixbuf? GetEntryImage(ConnectionEngine engine, Connection? connection, Pixbuf? image = null)
        {
            // A null connection returns the image argument unchanged. Otherwise the given image,
            // or the connection's small image, gets at most one overlay.
            if (connection == null)
            {
                return image;
            }


            if (image == null)
            {
                image = (Pixbuf)connection.GetSmallImage(engine);
            }

            Pixbuf overlay = GetEntryOverlay(engine, connection);
            if (overlay != null)
            {
                // The image is copied first because Composite writes into the destination pixbuf,
                // and the base image may be shared. The overlay is drawn 1:1 from the top-left
                // corner at full opacity, 255.
                image = image.Copy();
                overlay.Composite(image, 0, 0, image.Width, image.Height, 0, 0, 1, 1,
                    InterpType.Nearest, 255);
            }
            return image;
        }

        private static Pixbuf? GetEntryOverlay(ConnectionEngine engine, Connection connection)
        {
            // The first match in this order wins: sealed, checked out, locked for edit elsewhere,
            // running elsewhere, shortcut, jump, then favorite. For example, a sealed favorite
            // shows only the seal.
            if (connection.SealState == SealState.Sealed)
            {
                return (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.SealOverlay, ImagePaletteType.BlackAndWhiteInverted);
            }

            var checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection);
            if (checkoutInfo.IsCheckedOut)
            {
                // The checkout overlay is black-and-white inverted when the current user holds the
                // checkout and orange when someone else does.
                return (Pixbuf)(checkoutInfo.IsCheckedOutByMe(engine.Context.User.UserID)
                    ? ImageResources.GetSvgSmallImage(SvgNames.CheckOutOverlay, ImagePaletteType.BlackAndWhiteInverted)
                    : ImageResources.GetSvgSmallImage(SvgNames.CheckOutOverlay, ImagePaletteType.Orange));
            }

            if (ConnectionStateManager.IsLockEditElsewhere(engine, connection))
            {
                return (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.LockEditOverlay, ImagePaletteType.Orange);
            }

            if (ConnectionStateManager.IsRunningElsewhere(engine, connection))
            {
                return (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.RunningOverlay, ImagePaletteType.Gray);
            }

            switch (OptionManager.Options.ShortcutOverlayMode)
            {
                case ShortcutOverlayMode.Always:
                    {
                        if (connection.IsShortcut)
                        {
                            return (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.ShortcutOverlay, ImagePaletteType.Gray);
                        }
                        break;
                    }
                // Children mode marks shortcut entries except the shortcut root.
                case ShortcutOverlayMode.Children:
                    {
                        if (connection.IsShortcut && !connection.IsShortcutRoot)
                        {
                            return (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.ShortcutOverlay, ImagePaletteType.Gray);
                        }
                        break;
                    }
            }

            switch (OptionManager.Options.JumpDisplayClue)
            {
                // Both ToAll and ToConnectionToJump show the jump overlay on jump entries. Any
                // other value shows no jump overlay.
                case JumpDisplayClue.ToAll:
                case JumpDisplayClue.ToConnectionToJump:
                    {
                        if (connection.IsJump)
                        {
                            return (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.JumpOverlay, ImagePaletteType.BlackAndWhiteInverted);
                        }
                        break;
                    }
            }

            // The favorite image is used only when the option is on and the connection has some
            // favorite status.
            if (OptionManager.Options.ShowFavoriteInConnectionList && connection.FavoriteStatus != FavoriteStatus.None)
            {
                return (Pixbuf)connection.FavoriteImage;
            }

            return null;
        }

        private RGBA GetForegroundColor(Connection connection = null)
        {
            // A custom foreground colour from the connection wins over everything else, provided
            // the style is Custom and the colour string is not empty.
            if (connection != null && connection.ForeColorStyle == ConnectionForeColorStyle.Custom && !string.IsNullOrEmpty(connection.ForeColor))
            {
                return (RGBA)ColorTranslator.FromHtml(connection.ForeColor);
            }

            // If the theme has no theme_fg_color, the style context's normal-state colour is used
            // instead.
            if (!this.StyleContext.LookupColor("theme_fg_color", out var fontColor))
            {
                fontColor = this.StyleContext.GetColor(Gtk.StateFlags.Normal);
            }

            // Status colours override the theme colour: orange for running elsewhere locally or
            // locked externally, red for running in another session, gray for jump or loading.
            switch (ConnectionStatusManager.GetConnectionStatusBehavior(connection))
            {
                case ConnectionStatusBehavior.RunningElsewhereLocally:
                case ConnectionStatusBehavior.LockExternal:
                    return (RGBA)ThemeManager.ColorOrange;

                case ConnectionStatusBehavior.RunningElsewhereSession:
                    return (RGBA)ThemeManager.ColorRed;

                case ConnectionStatusBehavior.Jump:
                case ConnectionStatusBehavior.Loading:
                    return (RGBA)Color.Gray;

                default:
                    return fontColor;
            }
        }

        /// <summary>
        /// Builds the single-line text column bound to the Name model column, editable per the
        /// Editable column, and inserts it at index CONN_MODEL_ID_NAME. With fixed sizing,
        /// FixedWidth -1 leaves the width unset.
        /// </summary>
        private void InitializeNameColumn()
        {
            Gtk.CellRendererText textCellRenderer = new Gtk.CellRendererText()
            {
                SingleParagraphMode = true,
            };
            textCellRenderer.EditingStarted += this.OnEditStarted;

            var column = new Gtk.TreeViewColumn()
            {
                Title = ColumnTitleDictionary[ConnectionTreeView.ConnectionTreeViewColumnID.Name],
                Resizable = true,
                Sizing = TreeViewColumnSizing.Fixed,
                FixedWidth = -1,
                Clickable = true,
                Reorderable = true,
                MinWidth = 25
            };

            column.PackEnd(textCellRenderer, false);
            column.SetAttributes(textCellRenderer,
                "text", ConnectionTreeViewColumnID.Name,
                "editable", ConnectionTreeViewColumnID.Editable);

            this.InsertColumn(column, CONN_MODEL_ID_NAME);
        }
    }
}
