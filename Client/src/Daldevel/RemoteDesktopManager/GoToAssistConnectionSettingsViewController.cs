/*
 * Edits the GoToAssist settings of a connection on macOS. A mode pop-up, bound through key-value
 * coding, writes the open-session mode into ConnectionModel.GoToAssist and sets whether the
 * computer picker is shown. Two browse actions open sheets to pick a company and, for unattended
 * access, a machine. Both need the stored email and password: they fetch a refresh token for the
 * connection's ID, ask GoToAssistHelper for an access token, and copy the sheet's choice back into
 * the model only when the sheet returns OK. AwakeFromNib sets the initial picker visibility from
 * the saved mode and binds the password field to the model.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using System.Windows.Forms;
using System.Linq;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.UIGrid;
using Foundation;
using RestSharp;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers.OptionManager;

#region Controller

namespace Daldevel.RemoteDesktopManager
{
	[Register ("GoToAssistConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(GoToAssistConnectionTypeDescriptor))]
	public class GoToAssistConnectionSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Cache for AvailableModes, filled on first read and reused afterwards.
		/// </summary>
		NSArray availableModeslPrivate;
		/// <summary>
		/// Lazily builds the list of GoToAssistOpenSessionModes values for the mode pop-up, so the
		/// list is created once per controller.
		/// </summary>
		[Export("availableModes")]
		public NSArray AvailableModes
		{
			get
			{
				if (availableModeslPrivate == null)
				{
					availableModeslPrivate = UIHelper.GetEnumValues<GoToAssistOpenSessionModes>(null);
				}
				return availableModeslPrivate;
			}
		}

		/// <summary>
		/// Write-only for bindings; an unknown or null value resets the mode to the enum's zero
		/// value and hides the computer picker.
		/// </summary>
		[Export("mode")]
		public EnumValueModel Mode
		{
			set
			{
				// The Will/DidChange pair around the write lets bound views reread "mode".
				// ShowComputerSelection raises its own notifications inside this pair.
				WillChangeValue("mode");
				// Enum.IsDefined rejects values that would cast to the enum but name no member,
				// such as a raw number outside the defined set.
				if (value == null || !Enum.IsDefined(typeof(GoToAssistOpenSessionModes), value.Value))
				{
					ConnectionModel.GoToAssist.OpenSessionMode = 0;
					ShowComputerSelection = false;
				}
				else
				{
					ConnectionModel.GoToAssist.OpenSessionMode = (GoToAssistOpenSessionModes)value.Value;
					// Only unattended access needs a specific machine, so the picker is shown for
					// that mode alone.
					if (ConnectionModel.GoToAssist.OpenSessionMode == GoToAssistOpenSessionModes.GoToAssistUnattendedAccess)
					{
						ShowComputerSelection = true;
					}
					else
					{
						ShowComputerSelection = false;
					}
				}
				DidChangeValue("mode");
			}
		}

		/// <summary>
		/// Backing field for the binding that shows or hides the computer selection controls.
		/// </summary>
		private bool showComputerSelection;
		[Export("showComputerSelection")]
		public bool ShowComputerSelection
		{
			get { return showComputerSelection; }
			set
			{
				WillChangeValue("showComputerSelection");
				showComputerSelection = value;
				DidChangeValue("showComputerSelection");
			}
		}

		[Outlet]
		NSPopUpButton cbMode { get; set; }

		[Outlet]
		RDMPasswordView pvPassword { get; set; }

		[Action("ButBrowse_Click:")]
		void ButBrowse_Click(Foundation.NSObject sender)
		{
			// Both credentials are needed to obtain an access token. If either is empty, an error
			// is shown and no request is made.
			if (string.IsNullOrEmpty(ConnectionModel.GoToAssist.Email) || string.IsNullOrEmpty(ConnectionModel.GoToAssist.Password))
			{
				var ret = Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheEmailAndPasswordAreRequired);
			}
			else
			{
				// The refresh token stored for this connection's ID is passed along with the
				// credentials when the access token is generated.
				string refreshToken = OptionExtension.GetGoToAssistRefreshToken(ConnectionModel.Connection.ID);

				var dlg = new SelectGoToAssistCompanyViewController(GoToAssistHelper.GenerateAccessToken(ConnectionModel.GoToAssist.Email, ConnectionModel.GoToAssist.Password, refreshToken, ConnectionModel.Connection.ID));
				// The sheet runs modally. On any result other than OK, the model keeps its
				// previous company.
				if (DialogHelper.RunSheetForController(dlg) == DialogResult.OK)
				{

					// Copies both the display name and the ID; the ID is later passed to the
					// computer picker.
					ConnectionModel.GoToAssist.CompanyName = dlg.SelectedCompany.CompanyName;
					ConnectionModel.GoToAssist.CompanyId = dlg.SelectedCompany.CompanyId;
				}
			}

		}

		[Action("butBrowseComputer_Click:")]
		void butBrowseComputer_Click(NSObject sender)
		{
			if (string.IsNullOrEmpty(ConnectionModel.GoToAssist.Email) || string.IsNullOrEmpty(ConnectionModel.GoToAssist.Password))
			{
				Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheEmailAndPasswordAreRequired);
			}
			else
			{
				string refreshToken = OptionExtension.GetGoToAssistRefreshToken(ConnectionModel.Connection.ID);

				string accessToken = GoToAssistHelper.GenerateAccessToken(ConnectionModel.GoToAssist.Email, ConnectionModel.GoToAssist.Password, refreshToken, ConnectionModel.Connection.ID);

				// The machine list is scoped to the company ID chosen earlier. If none was chosen,
				// whatever CompanyId holds is passed as is.
				var dlg = new SelectGoToAssistComputerViewController(ConnectionModel.GoToAssist.CompanyId, accessToken);
				if (DialogHelper.RunSheetForController(dlg) == DialogResult.OK)
				{

					ConnectionModel.GoToAssist.MachineName = dlg.SelectedMachine.MachineName;
					ConnectionModel.GoToAssist.MachineUuid = dlg.SelectedMachine.MachineUuid;
				}
			}
		}

		void ReleaseDesignerOutlets()
		{
			if (cbMode != null)
			{
				cbMode.Dispose();
				cbMode = null;
			}
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Sets the initial visibility from the saved mode, since the Mode setter runs only
			// when the pop-up writes a value.
			if (ConnectionModel.GoToAssist.OpenSessionMode == GoToAssistOpenSessionModes.GoToAssistUnattendedAccess)
			{
				ShowComputerSelection = true;
			}
			else
			{
				ShowComputerSelection = false;
			}

			pvPassword.ShowToggleButton = true;
			pvPassword.ShowOptionButton = false;
			// Binds the text field's value to the model's Password key with no binding options.
			// Edits therefore flow into the same property that the browse actions check.
			pvPassword.TextField.Bind(new NSString("value"), ConnectionModel.GoToAssist, "Password", ObjectHelper.NSDictionaryEmpty);		
		}

		/// <summary>
		/// Loads the "GoToAssistConnectionSettingsView" nib from the main bundle for the given
		/// connection type descriptor.
		/// </summary>
		public GoToAssistConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "GoToAssistConnectionSettingsView", NSBundle.MainBundle)
		{
		}

		// Called when created from unmanaged code
		public GoToAssistConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public GoToAssistConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public GoToAssistConnectionSettingsView View
		{
			get
			{
				return (GoToAssistConnectionSettingsView)base.View;
			}
		}
	}
}

#endregion
