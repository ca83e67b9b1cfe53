/*
 * Edits the CyberArk jump settings stored in ConnectionModel.CyberArkPSM through a nib-loaded
 * view, exposing a credential mode and a component list to Cocoa bindings as exported key-value
 * properties. AwakeFromNib picks the starting mode from the stored credential fields and joins the
 * stored component list into one string for editing. OnBeforeOKClick runs the base check and
 * ValidateSettings, then blanks the fields of the mode not chosen and splits the component string
 * back into an array. _mode and _components carry the edit state between these steps, and SetMode
 * and the Components setter raise change notifications so bound controls refresh.
 */
using System;
using System.Linq;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[global::Client.EditorForTypeDescriptorAttribute(typeof(global::Daldevel.RemoteDesktopManager.Business.CyberArkJumpConnectionTypeDescriptor))]
	[global::Foundation.RegisterAttribute("CyberArkJumpConnectionSettingsViewController")]
	public class CyberArkJumpConnectionSettingsViewController : BaseSettingsViewController
	{
		public CyberArkJumpConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[global::Foundation.ExportAttribute("initWithCoder:")]
		public CyberArkJumpConnectionSettingsViewController(global::Foundation.NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the nib whose name comes from StringTable out of the main bundle.
		/// </summary>
		public CyberArkJumpConnectionSettingsViewController(global::Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor) : base(descriptor, StringTable.Get(113058), global::Foundation.NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// The cast throws if the nib's root view is of another type.
		/// </summary>
		public global::Daldevel.RemoteDesktopManager.CyberArkJumpConnectionSettingsView View
		{
			get
			{
				return (global::Daldevel.RemoteDesktopManager.CyberArkJumpConnectionSettingsView)base.View;
			}
		}

		global::Foundation.NSArray availableModes;
		/// <summary>
		/// Built once on first read and then cached, so later reads return the same array.
		/// </summary>
		[global::Foundation.ExportAttribute("availableModes")]
		global::Foundation.NSArray AvailableModes
		{
			get
			{
				if (availableModes is null)
				{
					this.availableModes = global::Client.UIHelper.GetEnumValues<global::Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode>(null);
				}
				return availableModes;
			}
		}

		/// <summary>
		/// Holds every component name, each followed by the separator string. AwakeFromNib appends
		/// with +=, so it grows with each call.
		/// </summary>
		string _components;
		[global::Foundation.ExportAttribute("components")]
		string Components {
			get
			{
				return this._components;
			}
			set
			{
				// The will/did pair around the assignment lets bound controls and observers pick
				// up the new text.
				this.WillChangeValue(StringTable.Get(112750));
				this._components = value;
				this.DidChangeValue(StringTable.Get(112750));
			}
		}

		/// <summary>
		/// The getter returns the cached model whose Value equals _mode, or null if none matches.
		/// The setter falls back to AAMCredential for null or for any number the enum does not
		/// define, such as 99.
		/// </summary>
		[global::Foundation.ExportAttribute("mode")]
		global::Client.Scaffolds.EnumValueModel Mode
		{
			get
			{
				return AvailableModes.ToManagedArray<global::Client.Scaffolds.EnumValueModel>().FirstOrDefault(model =>
				{
					return model.Value == (int)_mode;
				});
			}
			set
			{
				if (value is null || !global::System.Enum.IsDefined(typeof(global::Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode), value.Value))
				{
					SetMode(global::Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode.AAMCredential);
					return;
				}
				SetMode((global::Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode)value.Value);
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			this.passwordView.ShowToggleButton = true;
			this.passwordView.ShowOptionButton = true;
			// The text field writes to this controller on every keystroke; the second binding goes
			// through the negate transformer, so the view gets the opposite of the bound boolean.
			this.passwordView.TextField.Bind(StringTable.Get(3898), this, StringTable.Get(112771), new global::AppKit.NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
			this.passwordView.Bind(StringTable.Get(3926), this, StringTable.Get(112854), new global::AppKit.NSObjectExtensions.BindingOptions() { ValueTransformerName = global::Client.AppkitConstants.NSNegateBooleanTransformerName });
			// Any one filled field is enough for MyAccount: with only Domain set, the mode is
			// MyAccount even though UseMyAccountSettings is false.
			if (ConnectionModel.CyberArkPSM.UseMyAccountSettings || (!string.IsNullOrEmpty(ConnectionModel.CyberArkPSM.Username) || !string.IsNullOrEmpty(ConnectionModel.CyberArkPSM.Domain) || !string.IsNullOrEmpty(ConnectionModel.CyberArkPSM.Password)))
			{
				SetMode(global::Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode.MyAccount);
			}
			else
			{
				SetMode(global::Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode.AAMCredential);
			}
			if (!global::Daldevel.Utils.ArrayUtils.IsNullOrEmpty(ConnectionModel.CyberArkPSM.CyberArkPSMConnection.ComponentList))
			{
				// Two items "a" and "b" give "a", separator, "b", separator, so a separator always
				// trails the last name.
				foreach (var item in ConnectionModel.CyberArkPSM.CyberArkPSMConnection.ComponentList)
				{
					Components += item + StringTable.Get(10504);
				}
			}
			else
			{
				Components += StringTable.Get(112961);
			}
		}

		public override bool OnBeforeOKClick()
		{
			// ValidateSettings runs only after the base check passes, because || stops at the
			// first true operand.
			if (!base.OnBeforeOKClick() || !ValidateSettings())
			{
				return false;
			}
			// Only the chosen mode's fields survive: AAM clears the account fields, and MyAccount
			// clears the AAM connection ID.
			if (_mode == global::Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode.AAMCredential)
			{
				ConnectionModel.CyberArkPSM.UseMyAccountSettings = false;
				ConnectionModel.CyberArkPSM.Username = string.Empty;
				ConnectionModel.CyberArkPSM.Domain = string.Empty;
				ConnectionModel.CyberArkPSM.Password = string.Empty;
			}
			else
			{
				ConnectionModel.CyberArkPSM.CyberArkAAMConnectionID = string.Empty;
			}
			// Dropping blank pieces removes the empty piece after the trailing separator and any
			// blank lines; null Components yields an empty array.
			ConnectionModel.CyberArkPSM.CyberArkPSMConnection.ComponentList = Components?.Split(StringTable.Get(10504), global::System.StringSplitOptions.None)?.Where(component => !string.IsNullOrWhiteSpace(component))?.ToArray() ?? new string[0];
			return true;
		}

		/// <summary>
		/// Checks run in a fixed order (license, server, mode credential, template, components) and
		/// stop at the first failure. A missing AAM credential is shown with ShowError, while the
		/// other failures go through LogException.
		/// </summary>
		bool ValidateSettings()
		{
			if (!global::Daldevel.RemoteDesktopManager.Managers.RegistrationManager.IsSiteOrBetter(global::Daldevel.RemoteDesktopManager.Managers.RegistrationManager.Serial))
			{
				global::Client.ExceptionExtension.LogException(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheCyberArkIntegrationRequiresAtLeastASiteLicense);
				return false;
			}
			if (String.IsNullOrEmpty(ConnectionModel.CyberArkPSM.CyberArkServer))
			{
				global::Client.ExceptionExtension.LogException(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheCyberArkServerIsRequired);
				return false;
			}
			if (_mode == global::Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode.AAMCredential)
			{
				if (this.ConnectionModel.CyberArkPSM.CyberArkAAMConnection is null)
				{
					global::Client.ExceptionExtension.ShowError(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheAAMCredentialIsRequired, null, null);
					return false;
				}
			}
			else if (_mode == global::Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode.MyAccount)
			{
				// Username and password are required only when account settings are off; Domain is
				// never checked.
				if (!ConnectionModel.CyberArkPSM.UseMyAccountSettings)
				{
					if (String.IsNullOrEmpty(ConnectionModel.CyberArkPSM.Username))
					{
						global::Client.ExceptionExtension.LogException(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheUserNameIsRequired);
						return false;
					}
					if (String.IsNullOrEmpty(ConnectionModel.CyberArkPSM.Password))
					{
						global::Client.ExceptionExtension.LogException(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.ThePasswordIsRequired);
						return false;
					}
				}
			}
			if (String.IsNullOrEmpty(ConnectionModel.CyberArkPSM.TemplateName))
			{
				global::Client.ExceptionExtension.LogException(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.TheTemplateIsRequired);
				return false;
			}
			if (string.IsNullOrWhiteSpace(Components))
			{
				global::Client.ExceptionExtension.LogException(global::Daldevel.RemoteDesktopManager.Properties.MsgResources.AtLeastOneComponentMustBeEntered);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Holds the enum's zero value until AwakeFromNib calls SetMode.
		/// </summary>
		global::Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode _mode;
		void SetMode(global::Daldevel.RemoteDesktopManager.CyberArkAuthenticationCredentialMode mode)
		{
			// Notifies observers of the mode key around the change so bindings on Mode re-read it.
			this.WillChangeValue(StringTable.Get(71653));
			this._mode = mode;
			this.DidChangeValue(StringTable.Get(71653));
		}

		[global::Foundation.OutletAttribute]
		global::Client.Controls.RDMPasswordView passwordView
		{
			get;
			set;
		}

		[global::Foundation.ActionAttribute("BrowseTemplate:")]
		void BrowseTemplate(global::Foundation.NSObject obj)
		{
			// Offers only shared templates of type RDPConfigured; any result other than OK leaves
			// TemplateID unchanged.
			var s = global::Daldevel.RemoteDesktopManager.Kernel.UIService.ShowSelectTemplate(global::Daldevel.RemoteDesktopManager.Kernel.TemplateService.Templates.Where(template => !template.LocalTemplate && template.ConnectionType == global::Daldevel.RemoteDesktopManager.ConnectionType.RDPConfigured).ToArray(), false, false, false);
			if (s.Result != global::System.Windows.Forms.DialogResult.OK)
			{
				return;
			}
			ConnectionModel.CyberArkPSM.TemplateID = s.TemplateId;
		}

		[global::Foundation.ActionAttribute("ShowHelp:")]
		void ShowHelp(global::Foundation.NSObject obj)
		{
			var p = global::System.Diagnostics.Process.Start(StringTable.Get(7829), StringTable.Get(91491));
			// Start can return null, so the process is disposed only if one was returned.
			p?.Dispose();
		}

		void ReleaseOutlets()
		{
			// Disposes the outlet and clears the reference so it is not disposed twice.
			if (passwordView is not null)
			{
				passwordView.Dispose();
				passwordView = null;
			}
		}
	}
}
