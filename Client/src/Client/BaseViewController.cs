using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client
{
	/// <summary>
	/// Base of the front end's view controllers. Each constructor runs Initialize, as the macOS
	/// templates do, so nib-loaded and code-created controllers are set up the same way. A dialog
	/// that hosts the controller (DialogHost) asks it before closing: OnBeforeOKClick,
	/// OnBeforeCancelClick and OnBeforeOtherClick answer whether the dialog may close. Release frees
	/// what the controller holds once: the first call answers true, later ones false.
	/// </summary>
	[Register("BaseViewController")]
	public partial class BaseViewController : NSViewController
	{
		/// <summary>
		/// The name a settings page's kind descriptor (BaseSettingsViewController.ConnectionTypeDescriptor) is bound by.
		/// </summary>
		public const string ConnectionTypeDescriptorProperty = "ConnectionTypeDescriptor";

		private bool released;

		public BaseViewController()
		{
			Initialize();
		}

		public BaseViewController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		public BaseViewController(NativeHandle handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public BaseViewController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		public BaseViewController(string nibName) : this(nibName, NSBundle.MainBundle)
		{
		}

		public BaseViewController(string nibName, NSBundle bundle) : base(nibName, bundle)
		{
			Initialize();
		}

		/// <summary>
		/// A controller with no nib name loads the nib named after its class when there is one; one built in code gets
		/// a plain view to build on: its LoadView calls this first, then fills View.
		/// </summary>
		public override void LoadView()
		{
			if (NibName == null)
			{
				base.LoadView();
				if (!ViewLoaded)
				{
					View = new NSView();
				}
			}
			else
			{
				base.LoadView();
			}
		}

		/// <summary>
		/// For controllers built in code (no nib): their LoadView gives the view its first frame here.
		/// </summary>
		protected void LoadView(CGRect frame)
		{
			View = new NSView(frame);
		}

		/// <summary>
		/// The controller's view under the name the generated controllers use (each casts it to its own view class).
		/// </summary>
		public NSView TypedView
		{
			get => View;
			set => View = value;
		}

		/// <summary>
		/// The dialog showing this controller, set by DialogHelper while it runs.
		/// </summary>
		public IDialogHost DialogHost { get; set; }

		/// <summary>
		/// True while a dialog shows this controller.
		/// </summary>
		public bool IsDialog => DialogHost != null;

		/// <summary>
		/// Saves the options this view keeps (its filters, columns, ...); the hosts call it when
		/// they close.
		/// </summary>
		public virtual void SaveOptions()
		{
		}

		/// <summary>
		/// Controls the dialog shows beside its own buttons.
		/// </summary>
		public virtual IEnumerable<NSControl> AdditionalDialogControls => Array.Empty<NSControl>();

		protected virtual void Initialize()
		{
		}

		public virtual bool OnBeforeOKClick()
		{
			return true;
		}

		protected virtual bool OnBeforeCancelClick()
		{
			return true;
		}

		public virtual bool OnBeforeOtherClick()
		{
			return true;
		}

		/// <summary>
		/// Called by the dialog when it closes.
		/// </summary>
		public virtual void OnClose()
		{
		}

		internal bool CanCancel() => OnBeforeCancelClick();

		/// <summary>
		/// Whether the controller's host may show a credentials tab beside it (embedded sessions do).
		/// </summary>
		public virtual bool AllowCredentialsTab => false;

		/// <summary>
		/// Whether the controller works in its parent's session (embedded sessions have their own).
		/// </summary>
		public virtual bool UseParentSession() => true;

		/// <summary>
		/// The observations this controller makes; Release ends them.
		/// </summary>
		public ObservingHandler ObservingHandler { get; } = new ObservingHandler();

		/// <summary>
		/// The event handlers this controller subscribes; Release unsubscribes them.
		/// </summary>
		public EventSubscriptionHandler EventSubscriptionHandler { get; } = new EventSubscriptionHandler();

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
