/*
 * Shows one RDP session across several physical screens. Each monitor in the layout gets its own
 * borderless window, an input view and a Metal renderer that shows its slice of one shared frame
 * buffer. CreateWindows must run before InitializeRenderers, because renderers, inputViews and
 * activeMonitors are filled in the same order and are paired by index. Frame updates may arrive
 * off the UI thread and go through a lock shared with teardown. TearDown runs only once, is
 * deferred if it is called during setup, and does its native cleanup on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteConnections;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager;

public class MultiMonitorSessionController : IDisposable
{
	private readonly IRDPSession session;

	private readonly MonitorDefinition[] monitorLayout;

	private readonly EmbeddedFreeRDPAPIView keyboardDelegate;

	/// <summary>
	/// Minus the smallest monitor X, so the left-most monitor lands at buffer x 0. With monitors at
	/// X = -1920 and 0 the offset is 1920, giving buffer x 0 and 1920. It stays 0 for an empty
	/// layout.
	/// </summary>
	private readonly int bufferOffsetX;

	private readonly int bufferOffsetY;

	private readonly List<NSWindow> windows = [];

	private readonly List<ViewportMetalRendererView> renderers = [];

	private readonly List<MultiMonitorInputView> inputViews = [];

	private readonly List<MonitorDefinition> activeMonitors = [];

	private NSApplicationPresentationOptions previousPresentationOptions;

	private NSObject screenParametersObserver;

	/// <summary>
	/// Holds 0 while the controller is live and 1 once TearDown has claimed it. It is read and set
	/// with Interlocked so that callbacks queued to the UI thread see teardown.
	/// </summary>
	private int disposed;

	private readonly object renderersLock = new object();

	/// <summary>
	/// While this is set, TearDown only sets pendingTearDown, and CreateWindows runs the teardown
	/// once its loop has finished.
	/// </summary>
	private volatile bool settingUp;

	private volatile bool pendingTearDown;

	public string ConnectionName { get; set; }

	public Action OnUserRequestedClose { get; set; }

	public MultiMonitorSessionController(IRDPSession session, MonitorDefinition[] monitorLayout, EmbeddedFreeRDPAPIView keyboardDelegate)
	{
		this.session = session;
		this.monitorLayout = monitorLayout ?? Array.Empty<MonitorDefinition>();
		this.keyboardDelegate = keyboardDelegate;
		if (this.monitorLayout.Length != 0)
		{
			bufferOffsetX = -this.monitorLayout.Min((MonitorDefinition m) => m.X);
			bufferOffsetY = -this.monitorLayout.Min((MonitorDefinition m) => m.Y);
		}
	}

	/// <summary>
	/// Set as each input view's focus callback, so focusing one monitor window brings all of them
	/// forward.
	/// </summary>
	public void RaiseAllWindows()
	{
		foreach (NSWindow item in windows)
		{
			item.OrderFrontRegardless();
		}
	}

	public void CreateWindows()
	{
		settingUp = true;
		NSScreen[] screens = NSScreen.Screens;
		if (screens == null || screens.Length == 0)
		{
			settingUp = false;
			return;
		}
		List<CGRect> targetFrames = new List<CGRect>();
		List<uint> screenIndices = new List<uint>();
		int nextMonitorNumber = 2;
		for (int i = 0; i < monitorLayout.Length; i++)
		{
			MonitorDefinition md = monitorLayout[i];
			// Skips a monitor whose screen index is not present on this machine. Its definition is
			// not added to activeMonitors, which keeps the three lists aligned.
			if (!(md.OrigScreen >= screens.Length))
			{
				NSScreen screen = screens[(int)md.OrigScreen];
				CGRect frame = screen.Frame;
				NSWindow monitorWindow = new KeyableWindow(CGRect.Empty, NSWindowStyle.Borderless, NSBackingStore.Buffered, deferCreation: false);
				monitorWindow.IsOpaque = true;
				monitorWindow.BackgroundColor = NSColor.Black;
				monitorWindow.AcceptsMouseMovedEvents = true;
				monitorWindow.HidesOnDeactivate = false;
				monitorWindow.Level = NSWindowLevel.Normal;
				monitorWindow.CollectionBehavior = NSWindowCollectionBehavior.FullScreenNone;
				monitorWindow.SetFrame(frame, display: true);
				targetFrames.Add(frame);
				screenIndices.Add(md.OrigScreen);
				CGRect rect = new CGRect(md.X + bufferOffsetX, md.Y + bufferOffsetY, md.Width, md.Height);
				MultiMonitorInputView multiMonitorInputView = new MultiMonitorInputView(new CGRect(0.0, 0.0, frame.Width, frame.Height), rect, session);
				multiMonitorInputView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
				multiMonitorInputView.OnCloseRequested = UserRequestedClose;
				multiMonitorInputView.OnWindowFocused = RaiseAllWindows;
				multiMonitorInputView.KeyboardDelegate = keyboardDelegate;
				// The primary monitor is numbered 1 and the others 2, 3, … in layout order. For a
				// layout of secondary, primary, secondary the numbers are 2, 1, 3.
				int monitorNumber;
				if (!md.IsPrimary)
				{
					monitorNumber = nextMonitorNumber;
					nextMonitorNumber = monitorNumber + 1;
				}
				else
				{
					monitorNumber = 1;
				}
				int value = monitorNumber;
				string text = $"{UIResources.lblMonitor} {value} ({md.Width}x{md.Height})";
				string monitorTitle = (string.IsNullOrEmpty(ConnectionName) ? text : (ConnectionName + " — " + text));
				multiMonitorInputView.MonitorTitle = monitorTitle;
				multiMonitorInputView.ShowToolbarInitially = md.IsPrimary;
				multiMonitorInputView.StartPinned = md.IsPrimary;
				inputViews.Add(multiMonitorInputView);
				ViewportMetalRendererView viewportMetalRendererView = new ViewportMetalRendererView();
				((NSView)viewportMetalRendererView).Frame = new CGRect(0.0, 0.0, frame.Width, frame.Height);
				((NSView)viewportMetalRendererView).AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
				// The drawable matches the monitor's pixel size from the layout, not the screen
				// frame, so the renderer works at session resolution.
				viewportMetalRendererView.DrawableSize = new CGSize(rect.Width, rect.Height);
				renderers.Add(viewportMetalRendererView);
				activeMonitors.Add(md);
				((NSView)multiMonitorInputView).AddSubview((NSView)(object)viewportMetalRendererView);
				monitorWindow.ContentView = (NSView)(object)multiMonitorInputView;
				monitorWindow.OrderFront(null);
				monitorWindow.MakeFirstResponder((NSResponder)(object)multiMonitorInputView);
				windows.Add(monitorWindow);
			}
		}
		if (windows.Count > 0)
		{
			windows.Last().MakeKeyWindow();
		}
		// Captured before the deferred change below, so TearDown can restore what the application
		// had.
		previousPresentationOptions = NSApplication.SharedApplication.PresentationOptions;
		settingUp = false;
		if (pendingTearDown)
		{
			pendingTearDown = false;
			TearDown();
			return;
		}
		// Copies are taken so the queued block is not affected when TearDown clears the lists.
		List<NSWindow> windowsCopy = new List<NSWindow>(windows);
		List<uint> screenIndicesCopy = new List<uint>(screenIndices);
		((NSObject)NSRunLoop.Main).BeginInvokeOnMainThread((Action)delegate
		{
			if (Interlocked.CompareExchange(ref disposed, 0, 0) != 0)
			{
				return;
			}
			NSApplication.SharedApplication.PresentationOptions = NSApplicationPresentationOptions.HideDock | NSApplicationPresentationOptions.AutoHideMenuBar;
			NSScreen[] screens2 = NSScreen.Screens;
			for (int j = 0; j < windowsCopy.Count; j++)
			{
				// Re-reads each screen's frame after the dock and menu bar options change. It
				// falls back to the frame captured during setup if that screen index is no longer
				// present.
				CGRect cGRect = ((screens2 != null && j < screenIndicesCopy.Count && screenIndicesCopy[j] < screens2.Length) ? screens2[(int)screenIndicesCopy[j]].Frame : targetFrames[j]);
				windowsCopy[j].SetFrame(cGRect, display: true);
			}
			// Checked again so that a teardown during this block does not leave an observer
			// registered.
			if (Interlocked.CompareExchange(ref disposed, 0, 0) == 0)
			{
				screenParametersObserver = NSNotificationCenter.DefaultCenter.AddObserver(NSApplication.DidChangeScreenParametersNotification, OnScreenParametersChanged);
			}
		});
	}

	/// <summary>
	/// Gives each renderer the whole shared buffer plus its crop rectangle, clipped to the buffer
	/// bounds. With totalWidth 3000, cropX 1920 and width 1920, the width is cut to 1080.
	/// </summary>
	public void InitializeRenderers(IMemoryBuffer buffer, int totalWidth, int totalHeight)
	{
		for (int i = 0; i < renderers.Count && i < activeMonitors.Count; i++)
		{
			MonitorDefinition monitorDefinition = activeMonitors[i];
			int cropX = monitorDefinition.X + bufferOffsetX;
			int cropY = monitorDefinition.Y + bufferOffsetY;
			int width = monitorDefinition.Width;
			int height = monitorDefinition.Height;
			if (cropX + width > totalWidth)
			{
				width = totalWidth - cropX;
			}
			if (cropY + height > totalHeight)
			{
				height = totalHeight - cropY;
			}
			CGRect cropRect = new CGRect(cropX, cropY, width, height);
			renderers[i].Initialize(buffer, totalWidth, totalHeight, cropRect);
		}
	}

	public void OnRegionUpdated(int x, int y, int width, int height)
	{
		ViewportMetalRendererView[] currentRenderers;
		// The lock keeps TearDown from clearing or disposing renderers while they are being sent
		// the update.
		lock (renderersLock)
		{
			currentRenderers = renderers.ToArray();
			if (currentRenderers.Length == 0)
			{
				return;
			}
			CGRect rect = new CGRect(x, y, width, height);
			ViewportMetalRendererView[] renderersToUpdate = currentRenderers;
			foreach (ViewportMetalRendererView viewportMetalRendererView in renderersToUpdate)
			{
				// Every renderer gets the same rectangle in full-buffer coordinates.
				viewportMetalRendererView.RegionUpdated(rect);
			}
		}
		// The redraw is queued to the UI thread and skipped once teardown has started. It uses the
		// snapshot so it never touches the cleared list.
		Kernel.UIService.Invoke((Action)delegate
		{
			if (Interlocked.CompareExchange(ref disposed, 0, 0) != 0)
			{
				return;
			}
			ViewportMetalRendererView[] renderersToRedraw = currentRenderers;
			foreach (ViewportMetalRendererView rendererToRedraw in renderersToRedraw)
			{
				((NSView)rendererToRedraw).NeedsDisplay = true;
			}
		});
	}

	public void TearDown()
	{
		if (settingUp)
		{
			pendingTearDown = true;
			return;
		}
		// Only the first caller that gets past the setup check does the teardown. Later calls,
		// including Dispose, return here.
		if (Interlocked.CompareExchange(ref disposed, 1, 0) != 0)
		{
			return;
		}
		// State is snapshotted and the lists are cleared at once on the calling thread, so other
		// methods see an empty controller before the native cleanup runs.
		List<NSWindow> windowsToClose = new List<NSWindow>(windows);
		List<ViewportMetalRendererView> renderersToDispose = new List<ViewportMetalRendererView>(renderers);
		List<MultiMonitorInputView> inputsToCancel = new List<MultiMonitorInputView>(inputViews);
		NSApplicationPresentationOptions optionsToRestore = previousPresentationOptions;
		NSObject observerToRemove = screenParametersObserver;
		screenParametersObserver = null;
		windows.Clear();
		lock (renderersLock)
		{
			renderers.Clear();
		}
		inputViews.Clear();
		activeMonitors.Clear();
		// The observer is removed, timers cancelled, renderers disposed under the lock and windows
		// closed, all on the UI thread. The saved presentation options are restored last.
		Kernel.UIService.Invoke((Action)delegate
		{
			if (observerToRemove != null)
			{
				NSNotificationCenter.DefaultCenter.RemoveObserver(observerToRemove);
			}
			foreach (MultiMonitorInputView item in inputsToCancel)
			{
				item.CancelPendingTimers();
			}
			lock (renderersLock)
			{
				foreach (ViewportMetalRendererView rendererToDispose in renderersToDispose)
				{
					((NSObject)rendererToDispose).Dispose();
				}
			}
			foreach (NSWindow windowToClose in windowsToClose)
			{
				windowToClose.OrderOut(null);
				windowToClose.Close();
			}
			NSApplication.SharedApplication.PresentationOptions = optionsToRestore;
		});
	}

	public void Dispose()
	{
		TearDown();
	}

	/// <summary>
	/// Asks for confirmation as a sheet on the key window if it is one of these windows, otherwise
	/// on the first window. With no windows, it tears down and reports the close without asking.
	/// </summary>
	private void UserRequestedClose()
	{
		NSWindow sheetWindow = NSApplication.SharedApplication.KeyWindow;
		if (sheetWindow == null || !windows.Contains(sheetWindow))
		{
			sheetWindow = ((windows.Count > 0) ? windows[0] : null);
		}
		if (sheetWindow == null)
		{
			TearDown();
			OnUserRequestedClose?.Invoke();
			return;
		}
		string msg = string.Format(MsgResources.DoYouReallyWantToCloseTheSessionX, ConnectionName ?? string.Empty);
		NSAlert alert = new NSAlert();
		alert.MessageText = msg;
		alert.AddButton(UIResources.lblYes);
		alert.AddButton(UIResources.lblNo);
		alert.BeginSheetForResponse(sheetWindow, delegate(nint response)
		{
			// 1000 is AppKit's code for the first button added, which is the Yes button.
			if (response == 1000)
			{
				TearDown();
				OnUserRequestedClose?.Invoke();
			}
		});
	}

	/// <summary>
	/// Any change to the screen setup ends the session, because each window is bound to a screen
	/// index.
	/// </summary>
	private void OnScreenParametersChanged(NSNotification notification)
	{
		TearDown();
		OnUserRequestedClose?.Invoke();
	}

	private class KeyableWindow : NSWindow
	{
		public KeyableWindow(CGRect contentRect, NSWindowStyle aStyle, NSBackingStore bufferingType, bool deferCreation)
			: base(contentRect, aStyle, bufferingType, deferCreation)
		{
		}

		/// <summary>
		/// AppKit does not let a borderless window become key by default. This override lets the
		/// monitor windows receive keyboard input.
		/// </summary>
		public override bool CanBecomeKeyWindow => true;
	}
}
