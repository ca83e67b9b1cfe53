/*
 * Settings editor for the SimpleHelp add-on, whose configuration is kept as XML in the
 * connection's add-on Properties. AwakeFromNib parses that XML into three key-value-coding
 * properties and binds the password field to one of them. OnBeforeOKClick checks that all three
 * are filled and only then serializes them back to XML. The connection is not modified until OK
 * passes validation.
 */
using System;

using AppKit;

using Client;
using Core;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Core.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
	using Daldevel.RemoteDesktopManager.Services;

	[RegisterAttribute("AddOnSimpleHelpSettingsView")]
	public class AddOnSimpleHelpSettingsView : BaseView
	{
		public AddOnSimpleHelpSettingsView(IntPtr handle) : base(handle)
		{
		}

		[ExportAttribute("initWithCoder:")]
		public AddOnSimpleHelpSettingsView(NSCoder coder) : base(coder)
		{
		}
	}

	[Client.EditorForAddOn(typeof(SimpleHelpAddOn))]
	[RegisterAttribute("AddOnSimpleHelpSettingsViewController")]
	public class AddOnSimpleHelpSettingsViewController : BaseSettingsViewController
	{
		private string technicianLink;
		private string password;
		private string username;

		public AddOnSimpleHelpSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[ExportAttribute("initWithCoder:")]
		public AddOnSimpleHelpSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public AddOnSimpleHelpSettingsViewController(AddOnConnectionTypeDescriptor descriptor) : base(descriptor, "AddOnSimpleHelpSettings", NSBundle.MainBundle)
		{
		}

		public new AddOnSimpleHelpSettingsView View
		{
			get
			{
				return (AddOnSimpleHelpSettingsView)base.View;
			}
		}

		/// <summary>
		/// The exported key simpleHelpLaunchLink differs from the property name. Bindings must use
		/// that key string, not TechnicianLink.
		/// </summary>
		[ExportAttribute("simpleHelpLaunchLink")]
		private string TechnicianLink
		{
			get { return this.technicianLink; }
			set
			{
				this.WillChangeValue("simpleHelpLaunchLink");
				this.technicianLink = value;
				this.DidChangeValue("simpleHelpLaunchLink");
			}
		}

		[ExportAttribute("simpleHelpPassword")]
		private string Password
		{
			get { return this.password; }
			set
			{
				this.WillChangeValue("simpleHelpPassword");
				this.password = value;
				this.DidChangeValue("simpleHelpPassword");
			}
		}

		[ExportAttribute("simpleHelpUserName")]
		private string Username
		{
			get { return this.username; }
			set
			{
				this.WillChangeValue("simpleHelpUserName");
				this.username = value;
				this.DidChangeValue("simpleHelpUserName");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            var configuration = SimpleHelpConfiguration.FromXml(this.ConnectionModel.Connection.AddOn.Properties);

			// The field is bound to this controller's own simpleHelpPassword key, not to the
			// model. Typed text therefore lands in Password and reaches the connection only
			// through OnBeforeOKClick.
			this.pvPassword.TextField.Bind("Value", (NSObject)this, "simpleHelpPassword", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
			this.pvPassword.ShowToggleButton = true;
			this.pvPassword.ShowOptionButton = false;
			this.Username = configuration.Username;
			// This runs after the binding exists, so the setter's change notifications push the
			// loaded password into the field.
			this.Password = configuration.Password;
			this.TechnicianLink = configuration.TechnicianLink;
		}

		public override bool OnBeforeOKClick()
		{
			// Base validation runs first. Each required value is then checked in order, and the
			// first missing one shows its message and stops. For example, an empty user name
			// reports only the user-name error, even if the password is empty too.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// IsNullOrEmpty treats null and "" alike, so a configuration with no user name saved
			// fails here.
			if (string.IsNullOrEmpty(this.Username))
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired, false);
				return false;
			}

			if (string.IsNullOrEmpty(this.Password))
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.ThePasswordIsRequired, false);
				return false;
			}

			if (string.IsNullOrEmpty(this.TechnicianLink))
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.TheUrlIsRequired, false);
				return false;
			}

            // The XML is rebuilt from the three validated values and replaces Properties in one
            // assignment.
            var configuration = new SimpleHelpConfiguration { TechnicianLink = this.TechnicianLink, Username = this.Username, Password = this.Password };
            this.ConnectionModel.Connection.AddOn.Properties = configuration.ToXml();

			return true;
		}

		[Outlet]
		private Client.Controls.RDMPasswordView pvPassword { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (this.pvPassword != null)
			{
				this.pvPassword.Dispose();
				this.pvPassword = null;
			}
		}
	}
}
