using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client
{
	/// <summary>
	/// Base of the front end's views. Each constructor runs Initialize. Release frees what the view
	/// holds once: the first call answers true, later ones false, so an override frees its own
	/// resources only after the base answered true.
	/// </summary>
	[Register("BaseView")]
	public partial class BaseView : NSView
	{
		/// <summary>
		/// The binding pages make to a control's hidden state.
		/// </summary>
		public const string BindingKeyHidden = "hidden";

		private bool released;

		public BaseView()
		{
			Initialize();
		}

		public BaseView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		public BaseView(NativeHandle handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public BaseView(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		public BaseView(CGRect frameRect) : base(frameRect)
		{
			Initialize();
		}

		/// <summary>
		/// Raised once the view is in a window, and when a live resize ends.
		/// </summary>
		public event Action DidMoveToWindow;

		public event Action DidEndLiveResize;

		/// <summary>
		/// Offered each key equivalent first; a handler that answers true has handled it.
		/// </summary>
		public event Func<NSEvent, bool> DidPerformKeyEquivalent;

		protected virtual void Initialize()
		{
		}

		public override void ViewDidMoveToWindow()
		{
			base.ViewDidMoveToWindow();
			DidMoveToWindow?.Invoke();
		}

		public override bool PerformKeyEquivalent(NSEvent theEvent)
		{
			return (DidPerformKeyEquivalent?.Invoke(theEvent) ?? false) || base.PerformKeyEquivalent(theEvent);
		}

		public override void ViewDidEndLiveResize()
		{
			base.ViewDidEndLiveResize();
			DidEndLiveResize?.Invoke();
		}

		/// <summary>
		/// The observations this view makes; Release ends them.
		/// </summary>
		public ObservingHandler ObservingHandler { get; } = new ObservingHandler();

		/// <summary>
		/// The event handlers this view subscribes; Release unsubscribes them.
		/// </summary>
		public EventSubscriptionHandler EventSubscriptionHandler { get; } = new EventSubscriptionHandler();

		/// <summary>Whether Release has run.</summary>
		public bool Released => released;

		public virtual bool Release()
		{
			if (released)
			{
				return false;
			}

			released = true;
			ObservingHandler.Clear();
			EventSubscriptionHandler.Clear();
			return true;
		}
	}
}
