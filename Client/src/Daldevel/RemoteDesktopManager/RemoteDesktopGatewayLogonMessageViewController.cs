/*
 * Shows a gateway logon message in a read-only text view and controls the Continue button through
 * consent. When consent is mandatory, an agreement checkbox is bound to IsUnderstood. The OK
 * button and the optional do-not-ask-again checkbox take their enabled state from that key.
 * Otherwise IsUnderstood is set true, so both start enabled. The do-not-ask-again choice is
 * exposed read-only as DoNotAskAgain.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public class RemoteDesktopGatewayLogonMessageViewController : BaseViewController
	{
		private readonly bool canShowDoNotAskAgain;
		private readonly string entryName;
		private readonly NSImage image;
		private readonly bool isConsentMandatory;
		private readonly string message;
		private bool doNotAskAgain;
		/// <summary>
		/// Starts false, so with mandatory consent OK stays disabled until the agreement box is
		/// ticked.
		/// </summary>
		private bool isUnderstood;

		[Export("doNotAskAgain")]
		public bool DoNotAskAgain
		{
			get => this.doNotAskAgain;
			private set
			{
				this.WillChangeValue("doNotAskAgain");
				this.doNotAskAgain = value;
				this.DidChangeValue("doNotAskAgain");
			}
		}

		[Export("isUnderstood")]
		private bool IsUnderstood
		{
			get => this.isUnderstood;
			set
			{
				this.WillChangeValue("isUnderstood");
				this.isUnderstood = value;
				this.DidChangeValue("isUnderstood");
			}
		}

		public RemoteDesktopGatewayLogonMessageViewController(ConnectionEngine engine, string message, bool isConsentMandatory, bool canShowDoNotAskAgain, string entryName, NSImage image)
			: base(engine)
		{
			this.message = message;
			this.isConsentMandatory = isConsentMandatory;
			this.canShowDoNotAskAgain = canShowDoNotAskAgain;
			this.entryName = entryName;
			this.image = image;
		}

		public override void LoadView()
		{
			base.LoadView();

			this.View.TranslatesAutoresizingMaskIntoConstraints = false;

			var headerView = new HeaderView { TranslatesAutoresizingMaskIntoConstraints = false };
			// An empty or null entry name gives the plain logon-message title; otherwise the title
			// is the entry name, " - ", then that title.
			headerView.Title = string.IsNullOrEmpty(entryName) ? UIResources.gbLogonMessage : entryName + " - " + UIResources.gbLogonMessage;
			// Falls back to the high-contrast gateway SVG icon when no image was passed.
			headerView.NSImage = this.image ?? ImageResources.GetSvgLargeImage(SvgNames.RDPGateway, ImagePaletteType.HighContrast).ToNSImage();
			headerView.EmbedUnder(this.View);

			if (this.DialogHost != null)
			{
				this.DialogHost.OKButton.Title = UIResources.lblContinue;
			}

			var grid = new Daldevel.UIGrid.UIGrid(this.Class.Name);
			var box = grid.CreateBox(false);

			var messageViewCell = new Daldevel.UIGrid.UITextViewCell(300, false);
			// The text is coloured with the system control-text colour, and editing is turned off
			// on the next line.
			messageViewCell.NativeTextView.TextStorage.SetString(new NSAttributedString(this.message, NSDictionary.FromObjectAndKey(NSColor.ControlText, AppkitConstants.NSForegroundColorAttributeName)));
			messageViewCell.NativeTextView.Editable = false;
			box.CreateRow(messageViewCell.GetMinimumRowHeight(), messageViewCell);

			if (this.isConsentMandatory)
			{
				var checkboxItem = new Daldevel.UIGrid.UICheckBoxCell(UIResources.lblIUnderstandAndAgreeToTheTermsOfThisPolicy);
				checkboxItem.NativeButton.Bind("value", this, "self.isUnderstood", null);
				box.CreateCheckboxRow(checkboxItem);
			}
			else
			{
				// Without a consent box, forcing IsUnderstood true keeps OK and the
				// do-not-ask-again box enabled through their bindings.
				this.IsUnderstood = true;
			}

			if (this.canShowDoNotAskAgain)
			{
				var checkboxItem = new Daldevel.UIGrid.UICheckBoxCell(UIResources.lblDoNotAskAgainUnlessChangesToPolicyOccur);
				checkboxItem.NativeButton.Bind("value", this, "self.doNotAskAgain", null);
				// The do-not-ask-again box can only be ticked once the policy has been accepted.
				checkboxItem.NativeButton.Bind("enabled", this, "self.isUnderstood", null);
				box.CreateCheckboxRow(checkboxItem);
			}

			if (this.DialogHost != null)
			{
				this.DialogHost.OKButton.Bind("enabled", this, "self.isUnderstood", null);
			}

			grid.EmbedUnder(this.View, headerView);

			var size = grid.GetMinimumSize();
			// Width is fixed at 560 whatever the grid's minimum width; height adds 75 points to
			// the grid's minimum for the header above it.
			this.View.PreferredSize = new CoreGraphics.CGSize(560, size.Height + 75);
		}
	}
}
