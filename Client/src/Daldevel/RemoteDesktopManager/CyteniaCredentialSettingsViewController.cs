/*
 * Edits a Cytenia credential entry with a workspace URL, a read-only account name with a browse
 * button, and an always-prompt-with-list checkbox, all bound to ConnectionModel.Credentials.
 * CanSaveFromControls validates the URL and, only when saving, requires an account unless
 * prompt-with-list is on. BrowseAccounts runs that check without the account rule, logs in to the
 * workspace and stores the picked account's id and name. OnBeforeOKClick clears any stored account
 * when prompt-with-list is chosen, so a saved entry never holds both a fixed account and the
 * prompt setting.
 */
using System;
using Client;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using CoreGraphics;
using Cytenia.SDK;
using Daldevel.RemoteDesktopManager.Helpers;
using AppKit;
using Cytenia.SDK.DTOs;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Credential editor for a Cytenia resolver: workspace URL and either a fixed account or a prompt
	/// with the list each time.
	/// </summary>
	[EditorForTypeDescriptor(typeof(CyteniaCredentialResolverConnectionTypeDescriptor))]
	public class CyteniaCredentialSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Takes the current UI engine from EngineCurrencyManager instead of receiving an engine as
		/// a parameter.
		/// </summary>
		public CyteniaCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(EngineCurrencyManager.CurrentUIEngine, descriptor)
		{
		}

		public override void LoadView()
		{
			// Starts from a 600 by 600 frame; the preferred size is set again below from the
			// grid's measured minimum.
			base.LoadView(new CGRect(0, 0, 600, 600));

			var grid = new UIGrid.UIGrid(this.Class.Name);
			var box = grid.CreateBox(false);

			// Cytenia URL
			var cyteniaURLTextFieldCell = new UITextFieldCell();
			cyteniaURLTextFieldCell.NativeTextField.Bind("value", this, "self.connectionModel.credentials.cyteniaWorkspace", new BindingOptions { ContinuouslyUpdatesValue = true });
			box.CreateStandardRow(new UILabelCell(UIResources.lblWorkspace, 160, true), cyteniaURLTextFieldCell);

			// Account choice
			var accountNameTextFieldCell = new UITextFieldCell { RightPadding = 1 };
			accountNameTextFieldCell.NativeTextField.Enabled = false;
			accountNameTextFieldCell.NativeTextField.Bind("value", this, "self.connectionModel.credentials.cyteniaAccountName");
			var browseAccountButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.Network), true);
			// The browse button is enabled only while prompt-with-list is off, since any account
			// chosen in that mode is cleared when OK is clicked.
			browseAccountButton.NativeButton.Bind("enabled", this, "self.connectionModel.credentials.cyteniaAlwaysPromptWithList", new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			EventSubscriptionHandler.RegisterEventHandler((o, a) => this.BrowseAccounts(o, a), handler => browseAccountButton.NativeButton.Activated += handler, handler => browseAccountButton.NativeButton.Activated -= handler);
			box.CreateStandardRow(new UILabelCell(UIResources.lblAccount, 160, true), accountNameTextFieldCell, browseAccountButton);

			// Prompt with list
			var alwaysPromptWithListCheckBox = new UICheckBoxCell(UIResources.lblAlwaysPromptWithList);
			alwaysPromptWithListCheckBox.NativeButton.Bind("value", this, "self.connectionModel.credentials.cyteniaAlwaysPromptWithList");
			box.CreateCheckboxRow(new UISpaceCell(160), alwaysPromptWithListCheckBox);

			grid.EmbedUnder(this.View);

			var minSize = grid.GetMinimumSize(false, false);
			// The width gets 200 points more than the grid minimum, and the height matches the
			// minimum exactly; for example, a 400 by 120 minimum gives 600 by 120.
			this.View.PreferredSize = new CGSize(minSize.Width + 200, minSize.Height);

			// Set settings of a new Connection with the default values of the data source
			if(this.IsNew && OptionManager.OptionSensitive.CyteniaSettings.TryGetValue("Workspace", out var defaultWorkspace))
				this.ConnectionModel.Credentials.CyteniaWorkspace = defaultWorkspace;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			if (!CanSaveFromControls(true))
				return false;

			// Prompt-with-list overrides any account picked earlier, so its name and id are
			// emptied before saving.
			if(this.ConnectionModel.Credentials.CyteniaAlwaysPromptWithList)
			{
				this.ConnectionModel.Credentials.CyteniaAccountName = string.Empty;
				this.ConnectionModel.Credentials.CyteniaAccountID = string.Empty;
			}

			return true;
		}

		void BrowseAccounts(object sender, EventArgs args)
		{
			string url = this.ConnectionModel.Credentials.CyteniaWorkspace;
			if (!this.CanSaveFromControls(false))
				return;

			// Browsing stops if login to the workspace fails, before any picker is shown.
			if (!CyteniaManager.Login(url))
				return;

			(bool cancel, Account result) = Kernel.UIService.ShowSelectCyteniaEntry();
			// A cancelled picker leaves the stored account as it was.
			if (cancel)
				return;

			this.ConnectionModel.Credentials.CyteniaAccountID = result.Id;
			this.ConnectionModel.Credentials.CyteniaAccountName = result.Name;
		}

		/// <summary>
		/// isSave adds the account rule: with prompt-with-list off, an empty account name fails
		/// only when saving. BrowseAccounts passes false, so it can run before any account has been
		/// chosen.
		/// </summary>
		bool CanSaveFromControls(bool isSave)
		{
			if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyteniaWorkspace))
			{
				UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
				return false;
			}

			if (!ConnectionModel.Credentials.CyteniaWorkspace.StartsWith("https://", StringComparison.OrdinalIgnoreCase) && !ConnectionModel.Credentials.CyteniaWorkspace.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
			{
				UIManager.ShowErrorMessage(MsgResources.TheUrlNeedToStartWithHttpOrHttps);
				return false;
			}

			if (!ConnectionModel.Credentials.CyteniaAlwaysPromptWithList && isSave && String.IsNullOrEmpty(ConnectionModel.Credentials.CyteniaAccountName))
			{
				UIManager.ShowErrorMessage(MsgResources.AccountIsRequired);
				return false;
			}
			return true;
		}
	}
}
