using System;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client
{
	/// <summary>
	/// One custom control in WebCustomAutoFillSettingsView: its nib's fields are bound to the item's
	/// model under the "item" key, and their enabled state to "enabled".
	/// </summary>
	[Register("WebCustomAutoFillSettingsItemView")]
	public class WebCustomAutoFillSettingsItemView : BaseView
	{
		private readonly WebCustomAutoFillHtmlItem _item;
		private bool _enabled = true;
		private WebCustomAutoFillHtmlItemModel _itemModel;

		public event DeleteEventHandler OnDelete;

		public WebCustomAutoFillSettingsItemView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WebCustomAutoFillSettingsItemView(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// The model writes straight into the item, so Item gives back what the fields edited.
		/// </summary>
		public WebCustomAutoFillSettingsItemView(WebCustomAutoFillHtmlItem item) : base()
		{
			_item = item;
			ItemModel = new WebCustomAutoFillHtmlItemModel(_item);
		}

		public NSLayoutConstraint BottomConstraint { get; set; }

		[Export("enabled")]
		public bool Enabled
		{
			get => _enabled;
			set
			{
				WillChangeValue("enabled");
				_enabled = value;
				DidChangeValue("enabled");
			}
		}

		public WebCustomAutoFillHtmlItem Item => _item;

		[Export("item")]
		private WebCustomAutoFillHtmlItemModel ItemModel
		{
			get => _itemModel;
			set
			{
				WillChangeValue("item");
				_itemModel = value;
				DidChangeValue("item");
			}
		}

		public NSLayoutConstraint LeftConstraint { get; set; }

		public NSLayoutConstraint RightConstraint { get; set; }

		public NSLayoutConstraint TopConstraint { get; set; }

		[Outlet]
		private NSView topView { get; set; }

		/// <summary>
		/// The nib loads with this view as owner, which fills topView; topView is then pinned to
		/// all four edges, and the list view places this view with constraints.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			NSArray topLevelObjects;
			bool loaded = NSBundle.MainBundle.LoadNibNamed("WebCustomAutoFillSettingsItemView", this, out topLevelObjects);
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
			OnDelete?.Invoke(this);
		}

		private void ReleaseDesignerOutlets()
		{
			if (topView != null)
			{
				topView.Dispose();
				topView = null;
			}
		}

		/// <summary>
		/// The sender view is passed along, so the list knows which item to take out.
		/// </summary>
		public delegate void DeleteEventHandler(WebCustomAutoFillSettingsItemView view);
	}
}
