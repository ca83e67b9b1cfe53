using CoreGraphics;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Browser extensions tab of the web browser editor: whether the browser extension serves the entry
	/// (connectionModel.web.enableWebBrowserExtension, which the editor saves into the entry). Built in code.
	/// </summary>
	public class WebBrowserConnectionBrowserExtensionsTabViewController : BaseSettingsViewController
	{
		public WebBrowserConnectionBrowserExtensionsTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, null, NSBundle.MainBundle) { }

		public override void LoadView()
		{
			base.LoadView();

			var grid = new Daldevel.UIGrid.UIGrid(this.Class.Name);
			var box = grid.CreateBox(false);

			var chkEnableExtension = new UICheckBoxCell(UIResources.lblBrowserExtensions);
			chkEnableExtension.NativeButton.Bind("value", this, "self.connectionModel.web.enableWebBrowserExtension", null);
			chkEnableExtension.NativeButton.Bind("enabled", this, "self.isEditable", null);
			box.CreateCheckboxRow(chkEnableExtension);

			var minSize = grid.GetMinimumSize(false, false);
			this.PreferredContentSize = new CGSize(500, minSize.Height);

			grid.EmbedUnder(this.View);
		}
	}
}
