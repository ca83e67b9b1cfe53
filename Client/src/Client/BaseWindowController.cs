using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client
{
	/// <summary>
	/// Base of the front end's window controllers. Each constructor runs Initialize, so nib-loaded
	/// and code-created controllers are set up the same way. OnWindowShown is raised each time
	/// the window comes on screen (its occlusion state turns visible), however it was ordered
	/// front. CloseModal ends the modal session the window runs in
	/// and closes it. Release frees what the controller holds once: the first call answers true,
	/// later ones false.
	/// </summary>
	[Register("BaseWindowController")]
	public partial class BaseWindowController : NSWindowController
	{
		private bool released;

		public BaseWindowController(IntPtr handle) : base(handle)
		{
			ObserveWindowShown();
			Initialize();
		}

		public BaseWindowController(NativeHandle handle) : base(handle)
		{
			ObserveWindowShown();
			Initialize();
		}

		[Export("initWithCoder:")]
		public BaseWindowController(NSCoder coder) : base(coder)
		{
			ObserveWindowShown();
			Initialize();
		}

		public BaseWindowController(string windowNibName) : base(windowNibName)
		{
			ObserveWindowShown();
			Initialize();
		}

		public event EventHandler OnWindowShown;

		/// <summary>
		/// The observations this controller makes; Release ends them.
		/// </summary>
		public ObservingHandler ObservingHandler { get; } = new ObservingHandler();

		/// <summary>
		/// What the window's frame adds to its content: the title bar and borders.
		/// </summary>
		public virtual CGSize WindowDecorationSize
		{
			get
			{
				var frame = Window.Frame;
				var content = Window.ContentRectFor(frame);
				return new CGSize(frame.Width - content.Width, frame.Height - content.Height);
			}
		}

		/// <summary>
		/// What the window adds around its content view as it is laid out now.
		/// </summary>
		public CGSize WindowChromeSize
		{
			get
			{
				var frame = Window.Frame;
				var content = Window.ContentView?.Frame ?? frame;
				return new CGSize(frame.Width - content.Width, frame.Height - content.Height);
			}
		}

		protected virtual void Initialize()
		{
		}

		private NSObject windowShownObserver;

		private void ObserveWindowShown()
		{
			windowShownObserver = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidChangeOcclusionStateNotification, notification =>
			{
				if (notification.Object is NSWindow window && window.WindowController == this && window.OcclusionState.HasFlag(NSWindowOcclusionState.Visible))
				{
					OnWindowShown?.Invoke(this, EventArgs.Empty);
				}
			});
		}

		/// <summary>
		/// Ends the modal session and closes the window; sender is what asked for it.
		/// </summary>
		protected virtual void CloseModal(NSObject sender)
		{
			NSApplication.SharedApplication.StopModal();
			Window.Close();
		}

		public virtual bool Release()
		{
			if (released)
			{
				return false;
			}

			released = true;
			ObservingHandler.Clear();
			NSNotificationCenter.DefaultCenter.RemoveObserver(windowShownObserver);
			return true;
		}
	}
}
