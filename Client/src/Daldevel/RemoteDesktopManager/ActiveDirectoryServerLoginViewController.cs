/*
 * Builds a login form for a domain server, asking for domain, user name and password. The three
 * string properties are key-value compliant and are bound to the text fields by their exported
 * names, so what the user types lands in Domain, Username and Password with no event handlers.
 * LoadView lays out a grid box with one labelled row per field and embeds a header in the view. It
 * then sizes the view from the grid's minimum size plus extra height and places the grid below the
 * header.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
	public class ActiveDirectoryServerLoginViewController : Client.BaseViewController
	{
		private string domain, password, username;

		public ActiveDirectoryServerLoginViewController (ConnectionEngine engine) : base(engine)
		{
		}
		
		[Foundation.ExportAttribute("domain")]
		public string Domain {
			get { return this.domain; }
			// The Will/Did pair lets the bound text field refresh when the value is set from code;
			// without it the field would show a stale value.
			set { WillChangeValue ("domain");
				this.domain = value;
				DidChangeValue ("domain"); }
		}
		[Foundation.ExportAttribute("password")]
		public string Password {
			get { return this.password; }
			set { WillChangeValue ("password");
				this.password = value;
				DidChangeValue ("password"); }
		}
		[Foundation.ExportAttribute("username")]
		public string Username {
			get { return this.username; }
			set { WillChangeValue ("username");
				this.username = value;
				DidChangeValue ("username"); }
		}
		
		public override void LoadView () {
			base.LoadView ();

			
			var grid = new UIGrid.UIGrid (this.Class.Name);
			var infoBox = grid.CreateBox (false);
			
			var domainToolCell = new UITextFieldCell (300);
			// The key path must use the exported name "domain", not the C# property name, or the
			// binding finds no key.
			domainToolCell.NativeTextField.Bind ("value", this, "self.domain", null);
			infoBox.CreateStandardRow (new UILabelCell (UIResources.lblDomain), domainToolCell);

			var usernameToolCell = new UITextFieldCell (300);
			usernameToolCell.NativeTextField.Bind ("value", this, "self.username", null);
			infoBox.CreateStandardRow (new UILabelCell (UIResources.lblUserName), usernameToolCell);
			
			var passwordToolCell = new UIPasswordViewCell (Engine, 300);
			passwordToolCell.NativePasswordView.TextField.Bind ("value", this, "self.password", null);
			passwordToolCell.NativePasswordView.ShowOptionButton = false;
			passwordToolCell.NativePasswordView.ShowToggleButton = true;
			infoBox.CreateStandardRow (new UILabelCell (UIResources.lblPassword), passwordToolCell);
			
			var headerView = new Client.HeaderView();
			headerView.TranslatesAutoresizingMaskIntoConstraints = false;
			headerView.Title = UIResources.lblAdministrationCredentials;
			headerView.Image = ImageResources.RibbonCredentialsLarge;
			headerView.EmbedUnder(this.View);

			// The grid's minimum size gets 75 points of extra height for the header that shares
			// the view. For example, a 300×120 grid gives a preferred size of 300×195.
			var size = grid.GetMinimumSize (false, false);
			size.Height += 75;
			this.View.PreferredSize = size;
			// The header is passed as the anchor, so it has to be embedded before this call.
			grid.EmbedUnder(this.View, headerView);
		}
	}
}
