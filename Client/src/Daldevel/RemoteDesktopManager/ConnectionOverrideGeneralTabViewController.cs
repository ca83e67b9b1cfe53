/*
 * Builds the General tab of a connection-override editor. It embeds a
 * CredentialOverrideTabViewController in the boxCredentials box, binds that child's data model to
 * ConnectionOverrideModel key by key, and sizes itself around the child. Two observable flags,
 * OverrideDisplay and CanSelectMonitor, follow the model's DisplayModeValue. A button opens a
 * dialog for the jump connection. All setup happens in AwakeFromNib, so the model and outlets must
 * be ready by then. OK succeeds only when both the base class and the child accept it.
 */
using System;

using Foundation;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionOverrideGeneralTabViewController")]
	public class ConnectionOverrideGeneralTabViewController : BaseOverrideController
	{
		private readonly Guid _connectionID;

		private bool _canSelectMonitor;

		[Export("canSelectMonitor")]
		public bool CanSelectMonitor
		{
			get
			{
				return _canSelectMonitor;
			}
			set
			{
				WillChangeValue("canSelectMonitor");
				_canSelectMonitor = value;
				DidChangeValue("canSelectMonitor");
			}
		}

		private bool _overrideDisplay;

		[Export("overrideDisplay")]
		public bool OverrideDisplay
		{
			get
			{
				return _overrideDisplay;
			}
			set
			{
				WillChangeValue("overrideDisplay");
				_overrideDisplay = value;

				// Turning the display override off clears the stored display mode. Turning it on
				// leaves the mode unchanged.
				if (!value)
				{
					ConnectionOverrideModel.DisplayModeValue = null;
				}

				DidChangeValue("overrideDisplay");
			}
		}

		private CredentialOverrideTabViewController _credentialOverrideTabViewController;

		public ConnectionOverrideGeneralTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionOverrideGeneralTabViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Only this constructor sets the connection ID and the PAM option. The handle and coder
		/// constructors leave them at Guid.Empty and false.
		/// </summary>
		public ConnectionOverrideGeneralTabViewController(Guid connectionID, bool supportPamOption) : base(Resources.BaseOverrideViewController)
		{
			_connectionID = connectionID;
			_supportPamOption = supportPamOption;
		}

		private bool _supportPamOption;

		public new ConnectionOverrideGeneralTabView View => (ConnectionOverrideGeneralTabView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Each Bind below ties one key of the child's data model to the key of the same name
			// on ConnectionOverrideModel, so values pass between the two.
			_credentialOverrideTabViewController = new CredentialOverrideTabViewController(_supportPamOption);

			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("overrideCredential", (NSObject)ConnectionOverrideModel, "overrideCredential");
			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("userName", (NSObject)ConnectionOverrideModel, "userName");
			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("password", (NSObject)ConnectionOverrideModel, "password");
			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("credentialConnectionID", (NSObject)ConnectionOverrideModel, "credentialConnectionID");
			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("canClearUserName", (NSObject)ConnectionOverrideModel, "canClearUserName");
			// The NSString-keyed bindings pass ObjectHelper.NSDictionaryEmpty as their options.
			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("credentials".ToNSString(), (NSObject)ConnectionOverrideModel, "credentials", ObjectHelper.NSDictionaryEmpty);
			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("overrideCredentials", (NSObject)ConnectionOverrideModel, "overrideCredentials");
			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("domain", (NSObject)ConnectionOverrideModel, "domain");
			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("onePasswordManagerSearch".ToNSString(), (NSObject)ConnectionOverrideModel, "onePasswordManagerSearch", ObjectHelper.NSDictionaryEmpty);
			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("visualKeePassSearch".ToNSString(), (NSObject)ConnectionOverrideModel, "visualKeePassSearch", ObjectHelper.NSDictionaryEmpty);
			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("appleKeychainHostnameCredentialLookup", (NSObject)ConnectionOverrideModel, "appleKeychainHostnameCredentialLookup");
			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("useAdGroupCredentials", (NSObject)ConnectionOverrideModel, "useAdGroupCredentials");
			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("adGroupCredentialsDomain", (NSObject)ConnectionOverrideModel, "adGroupCredentialsDomain");
			_credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("adGroupCredentialsGroup", (NSObject)ConnectionOverrideModel, "adGroupCredentialsGroup");
			
			boxCredentials.ContentView = _credentialOverrideTabViewController.View;

			// The height is the child's preferred height plus the space this view uses outside the
			// box. For example, a 400-high view with a 300-high box and a 350-high child gives
			// 450. The width is the child's width.
			View.PreferredSize = new CGSize(_credentialOverrideTabViewController.View.PreferredSize.Width, _credentialOverrideTabViewController.View.PreferredSize.Height + (View.Frame.Height - boxCredentials.Frame.Height));

			// The box is then resized to exactly the child's preferred size.
			boxCredentials.SetFrameSize(_credentialOverrideTabViewController.View.PreferredSize);
			
			CheckDisplay();

			// This is set after CheckDisplay so both flags reflect the loaded model. The display
			// override starts on whenever a mode value is stored.
			OverrideDisplay = ConnectionOverrideModel.DisplayModeValue != null;

			// CanSelectMonitor is recomputed each time displayMode changes.
			ObservingHandler.StartObserving(ConnectionOverrideModel, "displayMode", NSKeyValueObservingOptions.New, (keyValueObservedChangeKey, sender, change) =>
			{
				CheckDisplay();
			});

			RefreshJumpButtonLabel();
		}

		public override bool OnBeforeOKClick()
		{
			// The base checks run first, and the child is asked only if they pass.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			return _credentialOverrideTabViewController.OnBeforeOKClick();
		}

		private void CheckDisplay()
		{
			// Choosing a monitor is allowed only when a display mode is set and it is not 1. A
			// null mode or a mode of 1 disables it.
			this.CanSelectMonitor = ConnectionOverrideModel.DisplayModeValue != null && ConnectionOverrideModel.DisplayModeValue.Value != 1;
		}

		[Outlet]
		AppKit.NSBox boxCredentials { get; set; }

		[Outlet]
		AppKit.NSButton butJump { get; set; }

		[Action ("butJumpClick:")]
		void butJumpClick (Foundation.NSObject sender)
		{
			// The jump dialog is modal and is disposed when it closes. The label is refreshed
			// afterwards because the dialog was given ConnectionOverrideModel.Jump.
			using(var frmJumpPage = new ConnectionJumpViewController(_connectionID, ConnectionOverrideModel.Jump))
			{
				frmJumpPage.ShowDialog();
			}

			RefreshJumpButtonLabel();
		}

		private void RefreshJumpButtonLabel()
		{
			// The text comes from JumpManager for the current jump connection, and SizeToFit
			// resizes the button to fit it.
			butJump.Title = Managers.JumpManager.GetJumpLabel(ConnectionOverrideModel.Jump.JumpConnection);
			butJump.SizeToFit();
		}

		void ReleaseDesignerOutlets()
		{
			if (butJump != null)
			{
				butJump.Dispose();
				butJump = null;
			}

			if (boxCredentials != null)
			{
				boxCredentials.Dispose();
				boxCredentials = null;
			}
		}
	}
}
