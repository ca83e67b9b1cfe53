/*
 * Keeps a privileged session entry from being saved until its settings pass a chain of checks.
 * OnBeforeOKClick asks the base class first and then ValidateSettings, which reads
 * ConnectionModel.CyberArkPSM and stops at the first missing value. A false result from either
 * step makes the OK handler return false. The help action starts an external process and then
 * releases the handle it gets back.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{

	/// <summary>
	/// Settings editor for the privileged session entry. It only validates and does not rewrite any
	/// fields.
	/// </summary>
	[global::Client.EditorForTypeDescriptorAttribute(typeof(global::Daldevel.RemoteDesktopManager.Business.CyberArkPSMConnectionTypeDescriptor))]
	[global::Foundation.RegisterAttribute("CyberArkPSMConnectionSettingsViewController")]
	public class CyberArkPSMConnectionSettingsViewController : BaseSettingsViewController
	{
		public CyberArkPSMConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[global::Foundation.ExportAttribute("initWithCoder:")]
		public CyberArkPSMConnectionSettingsViewController(global::Foundation.NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// The base loads the view under the name from the string table, using the main bundle, and
		/// receives the descriptor.
		/// </summary>
		public CyberArkPSMConnectionSettingsViewController(global::Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor) : base(descriptor, StringTable.Get(113127), global::Foundation.NSBundle.MainBundle)
		{
		}

		public global::Daldevel.RemoteDesktopManager.CyberArkPSMConnectionSettingsView View
		{
			get
			{
				// The cast throws InvalidCastException if the loaded view is of any other type.
				return (global::Daldevel.RemoteDesktopManager.CyberArkPSMConnectionSettingsView)base.View;
			}
		}

		public override bool OnBeforeOKClick()
		{
			// Short-circuit order means ValidateSettings runs, and logs, only after the base check
			// has passed.
			if (!base.OnBeforeOKClick() || !ValidateSettings())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each check logs its message and stops at the first failure. The licence is checked
		/// first, then host, account, gateway and component.
		/// </summary>
		bool ValidateSettings()
		{
			if (!global::Daldevel.RemoteDesktopManager.Managers.RegistrationManager.IsSiteOrBetter(global::Daldevel.RemoteDesktopManager.Managers.RegistrationManager.Serial))
			{
				global::Client.ExceptionExtension.LogException(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheCyberArkIntegrationRequiresAtLeastASiteLicense);
				return false;
			}
			// IsNullOrEmpty lets a whitespace-only host through, unlike a blank check.
			if (String.IsNullOrEmpty(ConnectionModel.CyberArkPSM.Host))
			{
				global::Client.ExceptionExtension.LogException(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheHostIsRequired);
				return false;
			}
			if (String.IsNullOrEmpty(ConnectionModel.CyberArkPSM.PrivilegedAccount))
			{
				global::Client.ExceptionExtension.LogException(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.ThePrivilegedAccountIsRequired);
				return false;
			}
			// Requires a linked gateway entry object; setting a gateway id alone does not pass
			// this check.
			if (ConnectionModel.CyberArkPSM.CyberArkJumpConnection is null)
			{
				global::Client.ExceptionExtension.LogException(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheGatewayIsRequired);
				return false;
			}
			if (String.IsNullOrEmpty(ConnectionModel.CyberArkPSM.Component))
			{
				global::Client.ExceptionExtension.LogException(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheComponentIsRequired);
				return false;
			}
			return true;
		}

		[global::Foundation.ActionAttribute("ShowHelp:")]
		void ShowHelp(global::Foundation.NSObject obj)
		{
			// Start can return null, so the handle is disposed only when one came back. Disposing
			// frees the handle without ending the started process.
			var p = global::System.Diagnostics.Process.Start(StringTable.Get(7829), StringTable.Get(91491));
			p?.Dispose();
		}

		/// <summary>
		/// The class declares no outlets, so there is nothing to release.
		/// </summary>
		void ReleaseOutlets()
		{
		}
	}
}
