using AppKit;
using Foundation;
using Client;
using Daldevel.UIGrid;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Preferences dashboard user interface preferences view controller.
	/// </summary>
	public class DashboardUserInterfacePreferencesViewController : BasePreferencesViewController
	{
		UIGrid.UIGrid grid = new UIGrid.UIGrid("DashboardPreferencesSection");
		/// <summary>
		/// Initializes a new instance of the <see cref="DashboardUserInterfacePreferencesViewController"/> class.
		/// </summary>
		/// <remarks>
		/// Required for supporting Cocoa bindings.
		/// </remarks>
		/// <param name="coder">
		/// Coder.
		/// </param>
		[Export("initWithCoder:")]
		public DashboardUserInterfacePreferencesViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DashboardUserInterfacePreferencesViewController"/> class.
		/// </summary>
		public DashboardUserInterfacePreferencesViewController() : base()
		{
		}

		/// <summary>
		/// Gets the icon.
		/// </summary>
		/// <value>
		/// The icon.
		/// </value>
		public override NSImage Icon
		{
			get
			{
				return NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);
			}
		}

		/// <summary>
		/// The options as the page binds them ("option.AutoFocusOnDashboard"), answered from its Model.
		/// </summary>
		[Export("option")]
		public DashboardUserInterfacePreferencesViewController Option => this;

		[Export("AutoFocusOnDashboard")]
		public bool AutoFocusOnDashboard
		{
			get => Model.Option.AutoFocusDashboard;
			set => Model.Option.AutoFocusDashboard = value;
		}

		[Export("AllowSpecialOpenOptionsInDashboard")]
		public bool AllowSpecialOpenOptionsInDashboard
		{
			get => Model.AllowSpecialOpenInDashboard;
			set => Model.AllowSpecialOpenInDashboard = value;
		}

		/// <summary>
		/// Loads the view.
		/// </summary>
		public override void LoadView()
		{
			UIBox boxGeneral = this.grid.CreateBox(Properties.UIResources.gbGeneral);

			UIRow focusRow = boxGeneral.CreateCheckboxRow();
			UIRow allowOpenRow = boxGeneral.CreateCheckboxRow();
			UICheckBoxCell focus = new UICheckBoxCell(Properties.UIResources.lblAutoFocusDashboard);
            focus.NativeButton.Bind(AppkitConstants.NSValuePath, this, "option.AutoFocusOnDashboard", null);
			focusRow.AddCell(focus);

			UICheckBoxCell allowOpen = new UICheckBoxCell(Properties.UIResources.lblAllowSpecialOpenInDashboard);
            allowOpen.NativeButton.Bind(AppkitConstants.NSValuePath, this, "option.AllowSpecialOpenOptionsInDashboard", null);
			allowOpenRow.AddCell(allowOpen);

			View = new BaseView(new CGRect(0, 0, 410, 200));
			var gridView = this.grid.GetView();
			View.AddConstraints(new[]{
                NSLayoutConstraint.Create (gridView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create (gridView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create (gridView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create (gridView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0),
                });
            View.AddSubview (gridView);
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		protected override void Initialize()
		{
			this.Title = Properties.UIResources.butDashboard;

			base.Initialize();
		}
	}
}
