/*
 * Base GTK widget for embedded connection views, from which concrete views override the virtual
 * hooks (Connect, OnConnect, OnConnectCompleted, CancelConnect, Resize and others). It takes the
 * connection and its engine from the given result, keeps the tab or window title in step, moves
 * its tab into a new undocked window and handles fullscreen by showing the notebook tabs when the
 * pointer nears the top edge. An async connect starts on the first size allocation: a
 * BackgroundWorker runs OnConnect while a timeout timer cancels it if it runs too long. A failed
 * or cancelled connect closes the view, and LateClose closes the connection result about half a
 * second later.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using Client.Interfaces;
using Client.Enums;
using Client.Menus;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Utils;
using Client.Views.Controls;
using AppView = Daldevel.RemoteDesktopManager.Managers.IBaseEmbeddedView;

namespace Client.Views.Embedded
{
	/// <summary>
	/// Base for all embedded connection views
	/// </summary>
	/// <seealso cref="IEmbeddedView" />
	public abstract class BaseEmbeddedView : Gtk.EventBox, IEmbeddedView, AppView
	{
		#region Fields

		/// <summary>
		/// Created disabled in Initialize and enabled by LateClose; its Elapsed handler fires on a
		/// thread-pool thread, so the close is handed to ThreadManager.Invoke.
		/// </summary>
		private Timer lateCloseTimer;

		/// <summary>
		/// Stays null until ConnectAsync runs, and OnSizeAllocated uses that null to start the
		/// async connect only once; Reconnect replaces it with a new worker.
		/// </summary>
		private BackgroundWorker backgroundWorkerConnect;
		/// <summary>
		/// Timeout for the async connect, in AsyncTimeout milliseconds (15000 by default), which
		/// cancels the worker if it is still busy.
		/// </summary>
		private Timer connectTimer;

		/// <summary>
		/// Copy of the last real capture, shown instead of a live capture while the view is not
		/// focused; it is disposed when replaced and in Terminate.
		/// </summary>
		private Gdk.Pixbuf lastThumbnailImage;

		/// <summary>
		/// Local mirror of the parent notebook's ShowTabs, which MotionEvent flips while in
		/// fullscreen.
		/// </summary>
		private bool tabsVisible;
		/// <summary>
		/// Records whether MotionEvent is subscribed, so ToggleFullScreen adds or removes the
		/// handler only on a real state change.
		/// </summary>
		private bool isFullscreen;
		/// <summary>
		/// Set while Undock moves the tab, so OnHierarchyChanged ignores the hierarchy events that
		/// the move raises.
		/// </summary>
		private bool isUpdatingWindowState;

		private string title;

		#endregion

		#region Constructors

		/// <summary>
		/// Both constructors resolve the engine when a connection result is given.
		/// </summary>
		protected BaseEmbeddedView(EmbeddedConnectionResult result, IntPtr raw):base(raw)
		{
			ConnectionResult = result;

			// With a null result, Connection and Engine stay null and Title falls back to an empty
			// string.
			if (result != null)
			{
				Connection = result.Connection;
				Engine = EngineCurrencyManager.EngineOrDefault(Connection);
			}

			Initialize();
		}

		protected BaseEmbeddedView(EmbeddedConnectionResult result = null)
		{
			ConnectionResult = result;

			if (result != null)
			{
				Connection = result.Connection;
				Engine = EngineCurrencyManager.EngineOrDefault(Connection);
			}

			Initialize();
		}

		/// <summary>
		/// Wraps an existing native widget with no connection result.
		/// </summary>
		protected BaseEmbeddedView(IntPtr raw) : this (null, raw) { } 

		#endregion

		#region Properties

		public virtual bool CanClose => true;

		public virtual bool CanLiveDisplay => false;

		public virtual bool CanTypeClipboard => false;

		public virtual bool Connected => false;

		/// <summary>
		/// Gets or sets the connection.
		/// </summary>
		/// <value>
		/// The connection.
		/// </value>
		public Connection Connection { get; set; }

		/// <summary>
		/// Gets or sets the connection engine used
		/// </summary>
		public ConnectionEngine Engine { get; set; }

		public EmbeddedConnectionResult ConnectionResult { get; set; }

		/// <summary>
		/// Gets or sets the embedded container.
		/// </summary>
		/// <value>
		/// The embedded container.
		/// </value>
		public IFormConnectionContainer EmbeddedContainer { get; set; }

		public int Height => AllocatedHeight;

		public bool IsDetached { get; protected set; }

		public bool IsDetachRequested { get; protected set; }

		public virtual bool IsRDP => false;

		public virtual string Title
		{
			get
			{
				// Cached on first read as TabTitle if it is not empty, else Name, else empty; e.g.
				// TabTitle "" and Name "Srv" give "Srv". Later changes to Connection are not
				// picked up until the setter runs.
				return title ??= string.IsNullOrEmpty(Connection?.TabTitle) ? Connection?.Name ?? string.Empty : Connection.TabTitle;
			}
			protected set
			{
				title = value;
				// An undocked view updates both its window title and its tab label in that
				// window's notebook, a view in the main container updates only the tab label, and
				// otherwise the value is only stored.
				if (EmbeddedViewManager.IsUndocked(this))
				{
					((Gtk.Window)Toplevel).Title = value;
					this.GetParentOfType<Gtk.Notebook>()?.SetTabLabelText(this, value);
				}
				else if (EmbeddedViewManager.MainTabContainer.Children.Contains(this))
				{
					EmbeddedViewManager.MainTabContainer.SetTabLabelText(this, value);
				}
			}
		}

		public virtual string CustomTooltip => string.Empty;

		public int Width => AllocatedWidth;

		protected DisplayStyle DisplayStyle { get; set; }

		/// <summary>
		/// Defines whether or not the connection should be made asynchronously.
		/// </summary>
		protected virtual bool UseAsyncConnect => false;

		/// <summary>
		/// Milliseconds, passed to connectTimer in ConnectAsync.
		/// </summary>
		protected virtual int AsyncTimeout => 15000;

		#endregion

		#region Public Methods

		/// <summary>
		/// Attaches this embedded view.
		/// </summary>
		public virtual void Attach()
		{
		}

		/// <summary>
		/// Closes connection.
		/// </summary>
		public virtual void Close()
		{
		}

		/// <summary>
		/// Connects to the host using the embedded view
		/// </summary>
		public virtual bool Connect()
		{
			return true;
		}

		/// <summary>
		/// Detaches this embedded view its window.
		/// </summary>
		public virtual Gtk.Widget Detach()
		{
			return null;
		}

		/// <summary>
		/// Disconnects the currently connected connection
		/// </summary>
		public virtual void Disconnect()
		{
			// Cancellation applies only while an async connect is running; CancelAsync only sets
			// CancellationPending, so CancelConnect lets the subclass abort the OnConnect in
			// progress.
			if (backgroundWorkerConnect is { WorkerSupportsCancellation: true, IsBusy: true })
			{
				backgroundWorkerConnect.CancelAsync();
				CancelConnect();
			}

			// Stopped so the timeout cannot cancel anything after a disconnect.
			connectTimer?.Stop();
			
			return;
		}

		public virtual void DispatchInput(INPUT[] inputs)
		{
		}

		public virtual void Reconnect()
		{
			Disconnect();
			// Blocks the calling thread for 500 ms between disconnecting and connecting again.
			System.Threading.Thread.Sleep(500);

			// Each async reconnect builds a new worker and a new timeout timer.
			if (UseAsyncConnect)
			{
				ConnectAsync();
				return;
			}

			Connect();
		}

		public virtual void ExecuteSpecialCommand(string name)
		{
		}

		public virtual void FocusContent()
		{
		}

		public Gtk.Window Undock()
		{
			isUpdatingWindowState = true;

			var undockedWindow = EmbeddedViewManager.GetUndockedWindow();
			var notebook = EmbeddedViewManager.InsertNewNotebookInWindow(undockedWindow);
			var oldNoteBook = this.GetParentOfType<Gtk.Notebook>();
			var tab = this.GetParentOfType<TabPage>();

			// The new window starts at the view's current allocated size.
			undockedWindow.SetDefaultSize(Allocation.Width, Allocation.Height);
			// The TabPage holding this view moves to the new window's notebook and keeps its
			// header.
			oldNoteBook.DetachTab(tab);
			notebook.AppendPage(tab, tab.Header);
			notebook.SetTabDetachable(tab, true);
			notebook.SetTabReorderable(tab, true);

			undockedWindow.ShowAll();
			isUpdatingWindowState = false;

			return undockedWindow;
		}

		public void ToggleFullScreen(bool value)
		{
			var window = this.GetParentOfType<Gtk.Window>();
			var notebook = this.GetParentOfType<Gtk.Notebook>();

			if (notebook == null)
			{
				return;
			}

			// Motion is tracked on a descendant that requests pointer-motion events, found by
			// Find, or else on this view, which Initialize set to receive them.
			var widget = this.Find(w => w.Events.HasFlag(Gdk.EventMask.PointerMotionMask)) ?? this;

			// Resynced from the notebook because tabs may have been changed outside MotionEvent.
			tabsVisible = notebook.ShowTabs;

			// The handler is added only when entering fullscreen and removed only when leaving it,
			// so repeated calls do not stack handlers; removal with a new delegate works because
			// delegates compare by target and method.
			if (value)
			{
				if (!isFullscreen)
				{
					widget.MotionNotifyEvent += new Gtk.MotionNotifyEventHandler(MotionEvent);
				}
			}
			else if (isFullscreen)
			{
				widget.MotionNotifyEvent -= new Gtk.MotionNotifyEventHandler(MotionEvent);
			}

			// The window change waits 100 ms, and returning false makes the timeout run once;
			// leaving fullscreen also maximizes the window.
			GLib.Timeout.Add(100, () =>
			{
				if (value)
				{
					if (!window.IsFullscreen())
					{
						window.Fullscreen();
					}
				}
				else if (window.IsFullscreen())
				{
					window.Unfullscreen();
					window.Maximize();
				}

				return false;
			});

			// Set at once, even though the window itself changes only after the timeout.
			isFullscreen = value;
		}

		public bool IsContentFocused()
		{
			return WidgetUtils.IsChildFocused(this);
		}

		public virtual EmbeddedMenu GetEmbeddedMenu()
		{
			return new EmbeddedMenu(this);
		}

		public virtual Gtk.MenuItem[] GetSpecialCommands()
		{
			return Array.Empty<Gtk.MenuItem>();
		}

		public virtual ThumbnailInfo GetThumbnail(int width, int height)
		{
			// When unfocused, a black screen of the requested size is cached the first time, e.g.
			// 200x150; after that the cached image is copied and scaled, and the unscaled copy is
			// disposed.
			if (!WidgetUtils.IsChildFocused(this))
			{
				lastThumbnailImage ??= RecorderManager.InsertBlackScreen(width, height);
				var copy = lastThumbnailImage.Copy();
				var scaled = copy.ScaleSimple(width, height, Gdk.InterpType.Bilinear);
				copy.Dispose();
				return new ThumbnailInfo(this, scaled);
			}

			// A focused view captures live, and a copy is kept for later unfocused calls.
			var image = this.GetPixbuf(width, height);
			lastThumbnailImage?.Dispose();
			lastThumbnailImage = image.Copy();
			return new ThumbnailInfo(this, image);
		}

		public virtual void LogOffMacro()
		{
		}

		public void RequestDetach()
		{
			IsDetachRequested = true;
		}

		public virtual bool Setup(Connection connection, OpenConnectionMode mode)
		{
			return true;
		}

		public virtual void Terminate()
		{
			lastThumbnailImage?.Dispose();
		}

		protected void ShowEmbeddedError(string message)
		{
			ThreadManager.Invoke(() =>
			{
				var connect = Child;
				Remove(connect);

				// The current child is replaced by this box, which holds a word-wrapped label and
				// is sized to the view's present allocation.
				var box = new Gtk.Box(Gtk.Orientation.Horizontal, 5)
				{
					RedrawOnAllocate = true,
					HeightRequest = Allocation.Height,
					WidthRequest = Allocation.Width,
					Halign = Gtk.Align.Fill,
					Valign = Gtk.Align.Fill,
					Hexpand = true,
					Vexpand = true,
					HexpandSet = true,
					VexpandSet = true,
					Visible = true,
				};

				box.Add(new Gtk.Label(message)
				{
					Halign = Gtk.Align.Fill,
					Valign = Gtk.Align.Fill,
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
				// Allocated at once so the error fills the view without waiting for the next
				// layout pass.
				box.SizeAllocate(Allocation);
			});
		}
		#endregion

		protected virtual void CancelConnect()
		{
		}

		protected virtual void OnConnect()
		{
		}

		//Return success boolean
		protected virtual bool OnConnectCompleted()
		{
			return true;
		}

		protected virtual void Resize(Gdk.Rectangle newSize)
		{
		}

		protected void LateClose()
		{
			// Only arms the timer; the close itself happens about 500 ms later in the Elapsed
			// handler.
			lateCloseTimer.Enabled = true;
		}

		private void ConnectAsync()
		{
			backgroundWorkerConnect = new BackgroundWorker { WorkerSupportsCancellation = true };
			backgroundWorkerConnect.DoWork += Background_Connect;
			backgroundWorkerConnect.RunWorkerCompleted += Background_ConnectCompleted;
			backgroundWorkerConnect.RunWorkerAsync();

			// Created after the worker starts; its Elapsed handler runs on a thread-pool thread.
			connectTimer = new Timer(AsyncTimeout);
			connectTimer.Elapsed += (sender, e) =>
			{
				// Stopped first so the timeout fires only once, then it cancels the same way
				// Disconnect does.
				connectTimer.Stop();
				if (backgroundWorkerConnect.IsBusy)
				{
					backgroundWorkerConnect.CancelAsync();
					CancelConnect();
				}

				return;
			};
			connectTimer.Start();
		}
		private void Initialize()
		{
			// Lets this view receive motion events, so it can be the fallback target in
			// ToggleFullScreen.
			AddEvents((int)Gdk.EventMask.PointerMotionMask);

			Realized += OnRealized;
			SizeAllocated += OnSizeAllocated;

			lateCloseTimer = new Timer(500) {Enabled = false};
			lateCloseTimer.Elapsed += LateClose;

			HierarchyChanged += OnHierarchyChanged;
		}

		private void OnHierarchyChanged(object sender, Gtk.HierarchyChangedArgs args)
		{
			try
			{
				// Ignored when the view has no window or while Undock runs; otherwise the motion
				// handler is brought in line with whether the new window is fullscreen.
				if (Toplevel is not Gtk.Window window || isUpdatingWindowState)
				{
					return;
				}

				ToggleFullScreen(window.IsFullscreen());
			}
			catch(GLib.MissingIntPtrCtorException)
			{
				// Not sure why this is happending; but the issue is with Toplevel that 
				// does not have a raw attribute. For some reason; it is basing its
				// downcast on the Type and not the instance.
			}
		}

		/// <summary>
		/// ConnectBefore runs this handler before the widget's default motion handling.
		/// </summary>
		[GLib.ConnectBefore]
		private void MotionEvent(object sender, Gtk.MotionNotifyEventArgs args)
		{
			var pos = args.Event.Y;
			// Y below 1 shows the tabs and Y above 5 hides them, while the 1–5 band keeps the
			// current state; e.g. 0.5 with tabs hidden shows them, 3 changes nothing, 8 hides
			// them.
			tabsVisible = pos switch
			{
				< 1 when !tabsVisible => this.GetParentOfType<Gtk.Notebook>().ShowTabs = tabsVisible = true,
				> 5 when tabsVisible => this.GetParentOfType<Gtk.Notebook>().ShowTabs = tabsVisible = false,
				_ => tabsVisible
			};
		}

		private void Background_Connect(object sender, DoWorkEventArgs e)
		{
			// Runs on the worker thread, and cancellation is checked only after it returns.
			OnConnect();
			if (backgroundWorkerConnect.WorkerSupportsCancellation && backgroundWorkerConnect.CancellationPending)
			{
				connectTimer?.Stop();
				e.Cancel = true;
				// The worker is still busy here, so Disconnect calls CancelAsync and CancelConnect
				// again and stops the timer.
				Disconnect();
			}
		}

		private void Background_ConnectCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			connectTimer?.Stop();

			// A cancelled or failed connect counts as a failure, so the view is closed on the UI thread.
			bool connectResult = false;
			if (!e.Cancelled && e.Error == null)
			{
				// Only a run that was neither cancelled nor faulted reaches the subclass, and its
				// false result closes the view as well.
				connectResult = OnConnectCompleted();
			}

			if (!connectResult)
			{
				ThreadManager.Invoke(() =>
				{
					EmbeddedViewManager.Close(this);
				});
			}
		}

		private void LateClose(object sender, EventArgs e)
		{
			// Checked because Elapsed can still be raised after the timer was disabled; a
			// connection whose PinEmbeddedMode is True is left open.
			if (lateCloseTimer.Enabled)
			{
				lateCloseTimer.Enabled = false;
				if (Connection.PinEmbeddedMode != DefaultBoolean.True)
				{
					ThreadManager.Invoke(() =>
					{
						ConnectionResult?.Close();
					});
				}
			}
		}

		private void OnRealized(object sender, EventArgs args)
		{
			// Takes focus on realization, then runs the parameterless OnRealized virtual.
			HasFocus = true;
			OnRealized();
		}

		private void OnSizeAllocated(object sender, Gtk.SizeAllocatedArgs args)
		{
			OnSizeAllocated(args.Allocation);

			// The async connect starts on the first allocation, once the view has a size, and that
			// allocation skips Resize; later allocations go to Resize.
			if (UseAsyncConnect && backgroundWorkerConnect == null)
			{
				ConnectAsync();
				return;
			}

			Resize(args.Allocation);
		}
	}
}
