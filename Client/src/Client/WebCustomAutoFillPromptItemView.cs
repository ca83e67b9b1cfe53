/*
 * Shows one auto-fill prompt entry. Initialize loads the entry's nib with this view as owner,
 * which fills the topView outlet, then adopts that view's size and adds it as a child. Item is
 * announced to key-value observing, so bindings on "item" can show the model.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client
{
	[Register("WebCustomAutoFillPromptItemView")]
	public class WebCustomAutoFillPromptItemView : BaseView
	{
		#region Fields

		Scaffolds.WebCustomAutoFillHtmlItemModel item;

		#endregion

		[Outlet]
		NSView topView { get; set; }

		#region Constructors

		public WebCustomAutoFillPromptItemView(nint handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WebCustomAutoFillPromptItemView(NSCoder coder)
			: base(coder)
		{
		}

		public WebCustomAutoFillPromptItemView(Scaffolds.WebCustomAutoFillHtmlItemModel item)
		{
			Item = item;
		}

		#endregion

		#region Properties

		[Export("item")]
		public Scaffolds.WebCustomAutoFillHtmlItemModel Item
		{
			get => item;
			private set
			{
				// Wrapping the assignment in WillChangeValue and DidChangeValue lets anything
				// bound to "item" refresh when the model is set.
				WillChangeValue("item");
				item = value;
				DidChangeValue("item");
			}
		}

		#endregion

		#region Methods

		protected override void Initialize()
		{
			base.Initialize();

			NSArray topLevelObjects;
			bool success = NSBundle.MainBundle.LoadNibNamed("WebCustomAutoFillPromptItemView", this, out topLevelObjects);

			// The frame is read from topView, so the nib must be loaded first or topView is still
			// null here.
			Frame = topView.Frame;
			AddSubview(topView);
		}

		void ReleaseDesignerOutlets()
		{
			if (topView is not null)
			{
				topView.Dispose();
				topView = null;
			}
		}

		#endregion
	}
}
