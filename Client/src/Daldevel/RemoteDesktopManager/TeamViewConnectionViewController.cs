/*
 * Edits TeamViewer connection settings, binding the password view directly to
 * ConnectionModel.TeamViewer. AwakeFromNib sets VPNSelected, wires up the bindings and the handler
 * that strips spaces from the ID, and registers this controller as an observer of the model's
 * ConnectionType. Release removes that observer, so it must follow AwakeFromNib. OnBeforeOKClick
 * clears credentials that should not be saved before the dialog accepts the model.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TeamViewConnectionView")]
	public class TeamViewConnectionView : BaseView
	{
		public TeamViewConnectionView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public TeamViewConnectionView(NSCoder coder) : base(coder)
		{
		}
	}

	[EditorForTypeDescriptor(typeof(TeamViewerConnectionTypeDescriptor))]
	[Register("TeamViewConnectionViewController")]
	public class TeamViewConnectionViewController : BaseSettingsViewController
	{
		private bool _vpnSelected;

		public TeamViewConnectionViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public TeamViewConnectionViewController(NSCoder coder) : base(coder)
		{
		}

		public TeamViewConnectionViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "TeamViewConnectionView", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Like Title elsewhere, the setter sends change notifications so that controls bound to
		/// "vpnSelected" update.
		/// </summary>
		[Export("vpnSelected")]
		public bool VPNSelected
		{
			get => _vpnSelected;
			set
			{
				WillChangeValue("vpnSelected");
				_vpnSelected = value;
				DidChangeValue("vpnSelected");
			}
		}


		public new TeamViewConnectionView View => (TeamViewConnectionView)base.View;

		/// <summary>
		/// This is the connection's overall type, which is separate from the TeamViewer-specific
		/// ConnectionType value that AwakeFromNib compares with 3.
		/// </summary>
		private ConnectionType ConnectionType => ConnectionModel.Connection.ConnectionType;

		[Outlet]
		private NSMatrix mConnectionTypes { get; set; }

		[Outlet]
		private RDMPasswordView pvPassword { get; set; }

		[Outlet]
		private NSTextField tfId { get; set; }

		public override void AwakeFromNib()
		{
			// VPNSelected is computed before base.AwakeFromNib runs, so the value is already in
			// place once the base setup proceeds.
			VPNSelected = (ConnectionModel.TeamViewer.ConnectionType.Value == 3);
			base.AwakeFromNib();

			// Password
			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;

			// Both the password view and its inner text field bind to the same "password" key. The
			// text field binding updates continuously, so each keystroke reaches the model.
			pvPassword.Bind("StringValue", ConnectionModel.TeamViewer, "password", ObjectHelper.NSDictionaryEmpty);

			pvPassword.TextField.Bind("value", ConnectionModel.TeamViewer, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			// The negate transformer hides the password view whenever promptForPassword is true.
			pvPassword.Bind("hidden", ConnectionModel.TeamViewer, "promptForPassword", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

			tfId.Changed += (t, e) =>
			{
				// This runs on every edit, so an ID typed or pasted as "123 456 789" is stored as
				// "123456789".
				tfId.StringValue = tfId.StringValue.Replace(" ", "");
			};

			// The observer is registered with a zero context, and Release must remove it using the
			// same key and context.
			ConnectionModel.TeamViewer.AddObserver(this, "ConnectionType", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		public override bool OnBeforeOKClick()
		{
			// When the connection is not TeamViewer, the TeamViewer ID and password are wiped so
			// they are not saved, and base validation is skipped.
			if (ConnectionType != ConnectionType.TeamViewer)
			{
				ConnectionModel.TeamViewer.ID = string.Empty;
				ConnectionModel.TeamViewer.Password = string.Empty;

				return true;
			}

			// When the user will be prompted for the password, any stored password is discarded.
			if (ConnectionModel.TeamViewer.PromptForPassword)
			{
				ConnectionModel.TeamViewer.Password = string.Empty;
			}

			return base.OnBeforeOKClick();
		}

		public override bool Release()
		{
			// If base.Release fails, the method returns early and the observer stays registered.
			if (!base.Release())
			{
				return false;
			}

			ConnectionModel.TeamViewer.RemoveObserver(this, "ConnectionType", IntPtr.Zero);

			return true;
		}

		/// <summary>
		/// Disposes each outlet and sets it to null, and the null checks make a second call do
		/// nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (tfId != null)
			{
				tfId.Dispose();
				tfId = null;
			}

			if (mConnectionTypes != null)
			{
				mConnectionTypes.Dispose();
				mConnectionTypes = null;
			}
		}
	}
}
