/*
 * A self-loading view that edits one EquivalentUrlItem: Initialize loads its own nib with this
 * view as owner and pins the loaded topView to all four edges. The item is wrapped in a model
 * exposed as "item" for nib bindings, beside KVO-compliant flags. A tracking area rebuilt on each
 * frame change drives showDelete, and the Delete action forwards to OnDelete so the owner can
 * remove the view.
 */
using System;
using AppKit;
using Client.Scaffolds;
using CoreGraphics;
using Foundation;

using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;

namespace Client
{
	[Register("EquivalentUrlItemSettingsView")]
	public class EquivalentUrlItemSettingsView : BaseView
	{
		/// <summary>
		/// Assigned only by the item constructor; the handle and NSCoder constructors leave it
		/// null.
		/// </summary>
		private readonly EquivalentUrlItem _item;
		private bool _dWLEnabled;
		private EquivalentUrlItemModel _itemModel;
		private bool _showDelete;
		private NSTrackingArea _trackingArea;
		private NSLayoutConstraint _bottomConstraint;
		private NSLayoutConstraint _leftConstraint;
		private NSLayoutConstraint _rightConstraint;
		private NSLayoutConstraint _topConstraint;
		private bool _editable = true;

		public event DeleteEventHandler OnDelete;

		public EquivalentUrlItemSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public EquivalentUrlItemSettingsView(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Assigns through the KVO-notifying setters; the model wraps the same item object that
		/// Item returns.
		/// </summary>
		public EquivalentUrlItemSettingsView(EquivalentUrlItem item, bool dWLEnabled) : base()
		{
			_item = item;
			DWLEnabled = dWLEnabled;
			ItemModel = new EquivalentUrlItemModel(_item);
		}

		/// <summary>
		/// Plain storage with no KVO notification; this class does not add it to its own
		/// constraints.
		/// </summary>
		public NSLayoutConstraint BottomConstraint
		{
			get
			{
				return this._bottomConstraint;
			}
			set
			{
				this._bottomConstraint = value;
			}
		}

		[Export("editable")]
		public bool Editable {
			get {
				return this._editable;
			}
			set {
				this.WillChangeValue("editable");
				this._editable = value;
				this.DidChangeValue("editable");
			}
		}

		[Export("dWLEnabled")]
		public bool DWLEnabled
		{
			get
			{
				return this._dWLEnabled;
			}
			set
			{
				this.WillChangeValue("dWLEnabled");
				this._dWLEnabled = value;
				this.DidChangeValue("dWLEnabled");
			}
		}

		/// <summary>
		/// Each frame change removes the previous tracking area before adding a new one, so one
		/// area from this setter stays registered. With InVisibleRect, AppKit tracks the visible
		/// rect and ignores the rect passed in.
		/// </summary>
		public override CGRect Frame
		{
			get
			{
				return base.Frame;
			}
			set
			{
				base.Frame = value;
				if (this._trackingArea != null)
				{
					this.RemoveTrackingArea(this._trackingArea);
				}
				this._trackingArea = new NSTrackingArea(base.Frame, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.InVisibleRect, this, new NSDictionary());
				this.AddTrackingArea(this._trackingArea);
			}
		}

		public EquivalentUrlItem Item
		{
			get
			{
				return this._item;
			}
		}

		/// <summary>
		/// Private in C# but exported under the key "item", which is how the nib's bindings reach
		/// the model.
		/// </summary>
		[Export("item")]
		private EquivalentUrlItemModel ItemModel
		{
			get
			{
				return this._itemModel;
			}
			set
			{
				this.WillChangeValue("item");
				this._itemModel = value;
				this.DidChangeValue("item");
			}
		}

		public NSLayoutConstraint LeftConstraint
		{
			get
			{
				return this._leftConstraint;
			}
			set
			{
				this._leftConstraint = value;
			}
		}

		public NSLayoutConstraint RightConstraint
		{
			get
			{
				return this._rightConstraint;
			}
			set
			{
				this._rightConstraint = value;
			}
		}

		[Export("showDelete")]
		private bool showDelete {
			get {
				return this._showDelete;
			}
			set {
				this.WillChangeValue("showDelete");
				this._showDelete = value;
				this.DidChangeValue("showDelete");
			}
		}

		public NSLayoutConstraint TopConstraint
		{
			get
			{
				return this._topConstraint;
			}
			set
			{
				this._topConstraint = value;
			}
		}

		[Outlet]
		private EquivalentUrlItemSettingsView topView { get; set; }

		[Outlet]
		private NSTextField websiteTextField { get; set; }

		/// <summary>
		/// Does nothing until the view is in a window, since first responder belongs to the window.
		/// </summary>
		public void Focus()
		{
		    var window = Window;

		    if (window != null)
		    {
		        bool becameFirstResponder = window.MakeFirstResponder(websiteTextField);
		    }
		}

		/// <summary>
		/// Shows the delete control while the pointer is over the view; MouseExited hides it again.
		/// </summary>
		public override void MouseEntered(NSEvent theEvent)
		{
			base.MouseEntered(theEvent);
			showDelete = true;
		}

		public override void MouseExited(NSEvent theEvent)
		{
			base.MouseExited(theEvent);
			showDelete = false;
		}

        /// <summary>
        /// Loading the nib with this view as owner fills the topView and websiteTextField outlets
        /// that the following lines read. Both views stop translating autoresizing masks, so the
        /// four constraints, each with multiplier 1 and constant 0, size topView exactly to this
        /// view.
        /// </summary>
        protected override void Initialize()
		{
			base.Initialize();
			NSArray topLevelObjects;
			bool loaded = NSBundle.MainBundle.LoadNibNamed("EquivalentUrlItemSettingsView", this, out topLevelObjects);
			topView.TranslatesAutoresizingMaskIntoConstraints = false;
			AddSubview(topView);
			TranslatesAutoresizingMaskIntoConstraints = false;
			AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(topView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(topView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(topView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(topView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
			});
		}

		[Action("Delete:")]
		private void Delete(NSObject sender)
		{
			// Copied to a local so a handler removed between the null check and the call cannot
			// cause a NullReferenceException.
			DeleteEventHandler deleteEventHandler = this.OnDelete;
			if (deleteEventHandler != null)
			{
				deleteEventHandler(this);
			}
		}

		private void ReleaseDesignerOutlets()
		{
			if (topView != null)
			{
				topView.Dispose();
				topView = null;
			}

			if (websiteTextField != null)
			{
				websiteTextField.Dispose();
				websiteTextField = null;
			}
		}

		public delegate void DeleteEventHandler(EquivalentUrlItemSettingsView view);
	}
}
