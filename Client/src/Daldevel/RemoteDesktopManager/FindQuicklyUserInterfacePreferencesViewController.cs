/*
 * Builds the Find Quickly preferences pane in code: one box with a labelled pop-up whose items,
 * item titles and selection are all bound to the shared model, so picking an entry writes the
 * default quick-find action with no handler here.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using ObjCRuntime;
using AppKit;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	public class FindQuicklyUserInterfacePreferencesViewController : BasePreferencesViewController
	{
		public FindQuicklyUserInterfacePreferencesViewController(ConnectionEngine engine) : base(engine)
		{
		}

		public override NSImage Icon
		{
			get
			{
				return (NSImage.ImageNamed(AppkitConstants.NSImageNameComputer));
			}
		}

		public override void LoadView()
		{
			base.LoadView();

			View.PreferredSize = new CGSize(500, 180);

			UIGrid.UIGrid uiGrid = new UIGrid.UIGrid(Class.Name);

			UIBox findQuickBox = uiGrid.CreateBox(UIResources.lblFindQuickly);

			UIPopUpButtonCell comboQuickFindActions = new UIPopUpButtonCell(250);
			// The key paths start at self and go through this controller's model; contentValues
			// shows each item's text, and selectedObject writes the chosen item back.
			comboQuickFindActions.NativeButton.Bind("content", this, "self.model.availableDefaultQuickFindActions", null);
			comboQuickFindActions.NativeButton.Bind("contentValues", this, "self.model.availableDefaultQuickFindActions.text", null);
			comboQuickFindActions.NativeButton.Bind("selectedObject", this, "self.model.defaultQuickFindAction", null);

			findQuickBox.CreateStandardRow(new UICell[]
			{
				new UILabelCell(UIResources.lblDefaultAction, 150, true),
				comboQuickFindActions
			});

			uiGrid.EmbedUnder(View, null, null);
		}

		protected override void Initialize()
		{
			this.Title = UIResources.lblFindQuickly;
			base.Initialize();
		}
	}
}
