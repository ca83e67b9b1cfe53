/*
 * Provides the GTK event-box base for views that show a connection inside a notebook tab or an
 * undocked window. Each constructor settles the engine and calls Initialize, which hooks realize,
 * size-allocation and hierarchy events and prepares a disabled 500 ms close timer. A subclass that
 * sets UseAsyncConnect has OnConnect run on a BackgroundWorker, started from a size allocation and
 * guarded by a timeout timer. Unless that run finishes uncancelled, error-free and
 * OnConnectCompleted returns true, the view is closed through EmbeddedViewManager. Fullscreen
 * follows the top-level window's state, and the notebook tabs show when the pointer reaches the
 * top edge. Most members are empty virtual hooks for subclasses.
 */
using System;
using System.ComponentModel;
using System.Timers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Enums;
using Client.Interfaces;
using Client.Utils;
using Client.Utils.ActionHandler;
using Client.Views.Controls;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using static Client.Utils.WidgetUtils;
using EventMask = Gdk.EventMask;
using Image = Gdk.Pixbuf;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;
using IFormConnectionContainer = Client.Interfaces.IFormConnectionContainer;
using RecorderManager = Daldevel.RemoteDesktopManager.Managers.RecorderManager;

namespace Client.Views.Embedded;
using TabPage = Client.Views.Controls.TabPage;
#nullable enable

public abstract class BaseEmbeddedView : EventBox, IEmbeddedView, IBaseEmbeddedView, IEngine
{
    /// <summary>
    /// Created disabled in Initialize and enabled by LateClose(); its Elapsed handler disables it
    /// again, so each request closes at most once.
    /// </summary>
    private Timer? lateCloseTimer;
    /// <summary>
    /// Stays null until ConnectAsync runs, and OnSizeAllocated relies on that to start the async
    /// connect only once.
    /// </summary>
    private BackgroundWorker? backgroundWorkerConnect;
    /// <summary>
    /// Cancels the worker after AsyncTimeout milliseconds if the connect is still running.
    /// </summary>
    private Timer? connectTimer;
    /// <summary>
    /// Copy of the last captured thumbnail, reused while the content is not focused; it is disposed
    /// when replaced and in Terminate.
    /// </summary>
    private Image? lastThumbnailImage;
    /// <summary>
    /// Notebook tab visibility while in fullscreen: ToggleFullScreen seeds it and MotionEvent
    /// updates it.
    /// </summary>
    private bool tabsVisible;
    private bool isFullscreen;
    /// <summary>
    /// Set during Undock so OnHierarchyChanged does not re-sync fullscreen while the tab moves
    /// between windows.
    /// </summary>
    private bool isUpdatingWindowState;
    private string? title;

    /// <summary>
    /// Constructors that take raw wrap an existing native widget through base(raw), and the others
    /// create a new one; the forms without an engine pass ConnectionEngine.Dummy.
    /// </summary>
    protected BaseEmbeddedView(EmbeddedConnectionResult? result, IntPtr raw) : this(ConnectionEngine.Dummy, result, raw) { }
    protected BaseEmbeddedView(ConnectionEngine? engine, IntPtr raw) : this(engine, null, raw) { }
    protected BaseEmbeddedView(IntPtr raw) : this(ConnectionEngine.Dummy, raw) { }

    /// <summary>
    /// A null engine falls back to the current UI engine, and Connection is copied from the result
    /// when one is given; Initialize must run in every construction path.
    /// </summary>
    protected BaseEmbeddedView(ConnectionEngine? engine, EmbeddedConnectionResult? result, IntPtr raw) : base(raw)
    {
        Engine = engine ?? EngineCurrencyManager.CurrentUIEngine;
        ConnectionResult = result;
        if (result is not null)
        {
            Connection = result.Connection;
        }
        Initialize();
    }

    protected BaseEmbeddedView(ConnectionEngine? engine, EmbeddedConnectionResult? result = null)
    {
        Engine = engine ?? EngineCurrencyManager.CurrentUIEngine;
        ConnectionResult = result;
        if (result is not null)
        {
            Connection = result.Connection;
        }
        Initialize();
    }

    protected BaseEmbeddedView(EmbeddedConnectionResult? result = null) : this(ConnectionEngine.Dummy, result) { }

    public virtual bool CanClose => true;
    public virtual bool CanLiveDisplay => false;
    public virtual bool CanTypeClipboard => false;
    public virtual bool Connected => false;
    public Connection? Connection { get; set; }
    public EmbeddedConnectionResult? ConnectionResult { get; set; }
    public IFormConnectionContainer? EmbeddedContainer { get; set; }
    public new int Height => AllocatedHeight;
    public bool IsDetached { get; protected set; }
    public bool IsDetachRequested { get; protected set; }
    public virtual bool IsRDP => false;
    public ConnectionEngine Engine { get; private set; }
    public void ClearEngine(bool doOnEngineChanged = true) { Engine = ConnectionEngine.Dummy; if (doOnEngineChanged) DoEngineChanged(); }
    /// <summary>
    /// The first read caches TabTitle if it is non-empty, else Name, else an empty string (TabTitle
    /// "" and Name "Srv" give "Srv"), so later Connection changes do not show until the setter
    /// runs. The setter relabels the undocked window and its tab, or the main container's tab.
    /// </summary>
    public virtual string? Title { get => title ??= !string.IsNullOrEmpty(Connection?.TabTitle) ? Connection!.TabTitle : Connection?.Name ?? string.Empty; protected set { title = value; if (EmbeddedViewManager.IsUndocked(this)) { ((Gtk.Window)Toplevel!).Title = value; this.GetParentOfType<Notebook>()?.SetTabLabelText(this, value); } else if (EmbeddedViewManager.MainTabContainer.Children.Contains(this)) EmbeddedViewManager.MainTabContainer.SetTabLabelText(this, value); } }
    public virtual string CustomTooltip => string.Empty;
    public new int Width => AllocatedWidth;
    protected DisplayStyle DisplayStyle { get; set; }

    /// <summary>
    /// Timeout is in milliseconds, so 15000 cancels a connect still running after 15 seconds.
    /// </summary>
    protected virtual bool UseAsyncConnect => false;
    protected virtual int AsyncTimeout => 15000;

    /// <summary>
    /// Replaces the engine and pushes it down to the child engine controls through DoEngineChanged.
    /// </summary>
    public void LoadEngine(ConnectionEngine engine)
    {
        Engine = engine;
        DoEngineChanged();
    }

    public virtual void OnEngineChanged() { }
    public virtual void Attach() { }
    public virtual void Close() { }
    public virtual bool Connect() => true;
    public virtual Widget? Detach() => null;

    /// <summary>
    /// Cancellation is requested only while the worker is busy; CancelAsync only raises a flag, so
    /// CancelConnect lets the subclass break off its connect. The timer is stopped in every case so
    /// a later timeout cannot fire.
    /// </summary>
    public virtual void Disconnect()
    {
        if (backgroundWorkerConnect?.WorkerSupportsCancellation is true && backgroundWorkerConnect.IsBusy)
        {
            backgroundWorkerConnect.CancelAsync();
            CancelConnect();
        }

        connectTimer?.Stop();
    }

    public virtual void DispatchInput(INPUT[] inputs) { }
    public virtual void ExecuteSpecialCommand(string name) { }
    public virtual void FocusContent() { }

    /// <summary>
    /// Expects the view to sit inside a Notebook and a TabPage. It moves that page into a new
    /// notebook in an undocked window, sized to the view's current allocation.
    /// </summary>
    public Gtk.Window Undock()
    {
        isUpdatingWindowState = true;

        Gtk.Window undockedWindow = EmbeddedViewManager.GetUndockedWindow();
        Notebook newNotebook = EmbeddedViewManager.InsertNewNotebookInWindow(undockedWindow);
        Notebook oldNotebook = this.GetParentOfType<Notebook>()!;
        TabPage oldTabPage = this.GetParentOfType<TabPage>()!;

        undockedWindow.SetDefaultSize(Allocation.Width, Allocation.Height);

        // GTK allows one parent, so the page must leave the old notebook before it is appended to
        // the new one.
        oldNotebook.DetachTab(oldTabPage);

        newNotebook.AppendPage(oldTabPage, oldTabPage.Header);
        newNotebook.SetTabDetachable(oldTabPage, true);
        newNotebook.SetTabReorderable(oldTabPage, true);

        undockedWindow.ShowAll();

        isUpdatingWindowState = false;
        return undockedWindow;
    }

    /// <summary>
    /// Marks the tab container's currently shown page according to the DisconnectedTabBehavior
    /// option: a "Disconnected" suffix, a cross image, or both; any other value leaves the tab
    /// unchanged.
    /// </summary>
    protected void NotifyDisconnected()
    {
        TabPage? tab = EmbeddedViewManager.GetTabContainerForView(this).CurrentPageWidget as TabPage;

        switch (OptionManager.Options.DisconnectedTabBehavior)
        {
            case DisconnectedTabBehavior.Message:
                EmbeddedViewManager.GetTabHeader(tab!).ChangeTextSuffix(" - " + UIResources.lblDisconnected);
                break;
            case DisconnectedTabBehavior.Cross:
                Daldevel.Drawing.Image crossImage = ImageResources.GetRibbonSmall(SvgNames.Disconnected);
                EmbeddedViewManager.GetTabHeader(tab!).SetImage(crossImage);
                break;
            case DisconnectedTabBehavior.Both:
                TabHeader tabHeader = EmbeddedViewManager.GetTabHeader(tab!);
                Daldevel.Drawing.Image dImage = ImageResources.GetRibbonSmall(SvgNames.Disconnected);
                tabHeader.SetImage(dImage);
                tabHeader.ChangeTextSuffix(" - " + UIResources.lblDisconnected);
                break;
        }
    }

    /// <summary>
    /// isFullscreen makes the motion handler attach only when entering fullscreen and detach only
    /// when leaving, so repeated calls with the same value add no duplicates. Without a parent
    /// notebook nothing changes.
    /// </summary>
    public void ToggleFullScreen(bool value)
    {
        Gtk.Window? window = this.GetParentOfType<Gtk.Window>();
        Notebook? notebook = this.GetParentOfType<Notebook>();

        if (notebook is null) return;

        // The handler goes on the first descendant that already receives pointer motion, falling
        // back to this view.
        Widget widgetWithEvents = this.Find(w => w.Events.HasFlag(EventMask.PointerMotionMask)) ?? this;

        tabsVisible = notebook.ShowTabs;

        if (value)
        {
            if (!isFullscreen)
            {
                widgetWithEvents.MotionNotifyEvent += MotionEvent;
            }
        }
        else
        {
            if (isFullscreen)
            {
                widgetWithEvents.MotionNotifyEvent -= MotionEvent;
            }
        }

        // Returning false makes the timeout run once. Leaving fullscreen also maximizes the
        // window.
        GLib.Timeout.Add(100, () => // Since these are triggered by widget events, add a small delay for the window state to settle
        {
            if (value)
            {
                if (!window.IsFullscreen())
                {
                    window!.Fullscreen();
                }
            }
            else
            {
                if (window.IsFullscreen())
                {
                    window!.Unfullscreen();
                    window.Maximize();
                }
            }

            return false;
        });

        isFullscreen = value;
    }

    public bool IsContentFocused() => this.IsChildFocused();

    public virtual Menu GetEmbeddedMenu() => UIManager.EmbeddedMenuManager.GetActionsMenu(Engine, this);
    public virtual MenuItem[] GetSpecialCommands() => Array.Empty<MenuItem>();

    /// <summary>
    /// When the content is unfocused, the cached image (or a black screen if none exists yet) is
    /// scaled to the requested size. When it is focused, a fresh pixbuf is captured and a copy
    /// replaces the cache, keeping the cache apart from the returned image.
    /// </summary>
    public virtual ThumbnailInfo GetThumbnail(int width, int height)
    {
        if (!this.IsChildFocused())
        {
            if (lastThumbnailImage is null)
            {
                lastThumbnailImage = RecorderManager.InsertBlackScreen(width, height);
            }

            return new ThumbnailInfo(this, lastThumbnailImage.ScaleSimple(width, height, InterpType.Bilinear));
        }

        Image image = this.GetPixbuf(width, height);
        lastThumbnailImage?.Dispose();
        lastThumbnailImage = image.Copy();


        return new ThumbnailInfo(this, image);
    }

    public virtual void LogOffMacro() { }

    /// <summary>
    /// Blocks the calling thread for 500 ms between disconnecting and connecting again by the same
    /// path a first connect uses.
    /// </summary>
    public virtual void Reconnect()
    {
        Disconnect();
        System.Threading.Thread.Sleep(500);

        if (UseAsyncConnect)
        {
            // Use async connect if implemented
            ConnectAsync();
        }
        else
        {
            Connect();
        }
    }

    public void RequestDetach() => IsDetachRequested = true;

    /// <summary>
    /// The engine is checked by reference, then loaded and propagated before Connection is set and
    /// the engine-less overload runs.
    /// </summary>
    public virtual bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
    {
        EngineCurrencyManager.AssertNotNull(ref engine, true);
        LoadEngine(engine);
        Connection = connection;
        return Setup(connection, mode);
    }

    /// <summary>
    /// The form without the engine that views of the other version override: the engine form ends with it, once the
    /// engine is loaded.
    /// </summary>
    public virtual bool Setup(Connection connection, OpenConnectionMode mode) => true;

    public virtual void Terminate()
    {
        lastThumbnailImage?.Dispose();
    }

    /// <summary>
    /// Every IEngine control under this view gets the current engine before the OnEngineChanged
    /// hook runs.
    /// </summary>
    internal void DoEngineChanged()
    {
        foreach (IEngine engine in Client.Windows.BaseWindow.GetAllEngineControls(this))
        {
            engine.LoadEngine(Engine);
        }

        OnEngineChanged();
    }

    /// <summary>
    /// Runs on the UI thread and replaces the current child with a box holding a word-wrapped
    /// message sized to the current allocation. Remove comes before Add because an EventBox holds a
    /// single child.
    /// </summary>
    protected void ShowEmbeddedError(string message) => ThreadManager.Invoke(() =>
    {
        Widget content = base.Child;
        Remove(content);

        Box box = new(Orientation.Horizontal, 5)
        {
            RedrawOnAllocate = true,
            HeightRequest = Allocation.Height,
            WidthRequest = Allocation.Width,
            Halign = Align.Fill,
            Valign = Align.Fill,
            Hexpand = true,
            Vexpand = true,
            HexpandSet = true,
            VexpandSet = true,
            Visible = true
        };
        box.Add(new Label(message)
        {
            Halign = Align.Fill,
            Valign = Align.Fill,
            WidthChars = 100,
            LineWrap = true,
            Wrap = true,
            LineWrapMode = Pango.WrapMode.Word,
            RedrawOnAllocate = true,
            Hexpand = true,
            Vexpand = true,
            HexpandSet = true,
            VexpandSet = true,
            Visible = true
        });

        box.ShowAll();
        Add(box);
        ShowAll();

        // Applies the view's current allocation to the new box at once.
        box.SizeAllocate(Allocation);
    });

    protected virtual void CancelConnect() { }
    protected virtual void OnConnect() { }
    protected virtual bool OnConnectCompleted() => true;
    protected virtual void Resize(Gdk.Rectangle newSize) { }

    /// <summary>
    /// Schedules a close about 500 ms later; the timer always exists after Initialize.
    /// </summary>
    protected void LateClose() => lateCloseTimer!.Enabled = true;

    /// <summary>
    /// Each call creates a new worker, which runs OnConnect off the UI thread. When the timer
    /// elapses it stops itself and, if the worker is still busy, requests cancellation and calls
    /// CancelConnect.
    /// </summary>
    private void ConnectAsync()
    {
        backgroundWorkerConnect = new BackgroundWorker
        {
            WorkerSupportsCancellation = true,
        };

        backgroundWorkerConnect.DoWork += Background_Connect;
        backgroundWorkerConnect.RunWorkerCompleted += Background_ConnectCompleted;
        backgroundWorkerConnect.RunWorkerAsync();

        connectTimer = new Timer(AsyncTimeout);
        connectTimer.Elapsed += (_, _) =>
        {
            connectTimer.Stop();
            if (backgroundWorkerConnect.IsBusy)
            {
                backgroundWorkerConnect.CancelAsync();
                CancelConnect();
            }
        };
        connectTimer.Start();
    }

    private void Initialize()
    {
        // Lets this view receive pointer motion when it is the fallback target in
        // ToggleFullScreen.
        AddEvents((int)EventMask.PointerMotionMask);
        Realized += OnRealized;
        SizeAllocated += OnSizeAllocated;
        lateCloseTimer = new Timer(500) { Enabled = false };
        lateCloseTimer.Elapsed += LateClose;
        HierarchyChanged += OnHierarchyChanged;
    }

    /// <summary>
    /// Re-syncs fullscreen with the window whenever the view lands in a new top-level window,
    /// except during Undock.
    /// </summary>
    private void OnHierarchyChanged(object sender, HierarchyChangedArgs args)
    {
        try
        {
            if (Toplevel is not Gtk.Window window || isUpdatingWindowState) return;
            ToggleFullScreen(window.IsFullscreen());
        }
        catch (GLib.MissingIntPtrCtorException)
        {
            // Hierarchy changed while disposing the window
        }
    }

    /// <summary>
    /// Y below 1 shows the tabs and Y above 5 hides them, while 1 to 5 keeps the current state so
    /// they do not flicker. Short-circuiting means ShowTabs is only assigned when the state
    /// changes: Y=0.5 with tabs hidden sets ShowTabs true, and Y=10 with tabs shown sets it false.
    /// </summary>
    [GLib.ConnectBefore]
    private void MotionEvent(object sender, MotionNotifyEventArgs args)
    {
        double mousePosY = args.Event.Y;

        tabsVisible = mousePosY switch
        {
            < 1 => tabsVisible || (this.GetParentOfType<Notebook>()!.ShowTabs = true),
            > 5 => tabsVisible && (this.GetParentOfType<Notebook>()!.ShowTabs = false),
            _ => tabsVisible
        };
    }

    /// <summary>
    /// Runs on the worker thread. Once OnConnect returns, a pending cancellation from Disconnect or
    /// the timeout marks the run cancelled and disconnects.
    /// </summary>
    private void Background_Connect(object sender, DoWorkEventArgs e)
    {
        OnConnect();
        if (backgroundWorkerConnect!.WorkerSupportsCancellation && backgroundWorkerConnect.CancellationPending)
        {
            connectTimer?.Stop();
            e.Cancel = true;
            Disconnect();
        }
    }

    /// <summary>
    /// OnConnectCompleted is called only for an uncancelled, error-free run. Any other outcome, or
    /// a false result, closes the view on the UI thread.
    /// </summary>
    private void Background_ConnectCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        connectTimer?.Stop();

        bool succeeded = false;

        if (!e.Cancelled && e.Error is null)
        {
            succeeded = OnConnectCompleted();
        }

        if (!succeeded)
        {
            ThreadManager.Invoke(() =>
            {
                EmbeddedViewManager.Close(this);
            });
        }
    }

    /// <summary>
    /// Elapsed runs off the UI thread; a connection pinned to embedded mode is not closed.
    /// </summary>
    private void LateClose(object sender, ElapsedEventArgs e)
    {
        if (lateCloseTimer!.Enabled)
        {
            lateCloseTimer.Enabled = false;
            if (Connection?.PinEmbeddedMode != DefaultBoolean.True)
            {
                ThreadManager.Invoke(() => ConnectionResult?.Close());
            }
        }
    }

    /// <summary>
    /// The view takes focus on realization before the parameterless OnRealized overload runs.
    /// </summary>
    private void OnRealized(object sender, EventArgs args)
    {
        HasFocus = true;
        OnRealized();
    }

    /// <summary>
    /// The first allocation with async connect enabled starts the connect instead of resizing, and
    /// later ones call Resize.
    /// </summary>
    private void OnSizeAllocated(object sender, SizeAllocatedArgs args)
    {
        OnSizeAllocated(args.Allocation);
        if (UseAsyncConnect && backgroundWorkerConnect is null)
        {
            // Use async connect if implemented else connect sync
            ConnectAsync();
        }
        else
        {
            Resize(args.Allocation);
        }
    }
}
