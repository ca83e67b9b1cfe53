/*
 * Edits an add-on's launch link, user name and password for one connection. The values live in
 * three key-value-observed properties that controls bind to. AwakeFromNib parses the stored XML of
 * the connection's add-on into those properties. OnBeforeOKClick refuses an empty value, then
 * serializes the three values back to XML on the connection. The password field is bound in code,
 * and the view outlet is only cast from the base view.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForAddOn(typeof(Daldevel.RemoteDesktopManager.Services.SimpleHelpAddOn))]
	[Register("AddOnSimpleHelpSettingsViewController")]
	public class AddOnSimpleHelpSettingsViewController : BaseSettingsViewController
	{
	    /// <summary>
	    /// Backing stores for the exported properties below; they are assigned only through those
	    /// setters so observers are notified.
	    /// </summary>
	    private string simpleHelpLaunchLink;
	    private string simpleHelpPassword;
	    private string simpleHelpUserName;

	    #region Constructors

        public AddOnSimpleHelpSettingsViewController(IntPtr handle) : base(handle)
        { }

		[Export("initWithCoder:")]
		public AddOnSimpleHelpSettingsViewController(NSCoder coder) : base(coder)
        { }

        public AddOnSimpleHelpSettingsViewController(AddOnConnectionTypeDescriptor descriptor) : base(descriptor, "AddOnSimpleHelpSettingsView", NSBundle.MainBundle)
        { }

		#endregion Constructors

		#region Properties

		public AddOnSimpleHelpSettingsView View
		{
			get { return (AddOnSimpleHelpSettingsView)base.View; }
		}

		/// <summary>
		/// Exported under the key that bindings use. The setter brackets the store with
		/// WillChangeValue and DidChangeValue so every bound control receives a value set from
		/// code.
		/// </summary>
		[Export("simpleHelpLaunchLink")]
		private string SimpleHelpLaunchLink
		{
            get { return this.simpleHelpLaunchLink; }
		    set
		    {
		        WillChangeValue("simpleHelpLaunchLink");
                this.simpleHelpLaunchLink = value;
                DidChangeValue("simpleHelpLaunchLink");
		    }
		}

	    [Export("simpleHelpPassword")]
	    private string SimpleHelpPassword
	    {
	        get { return this.simpleHelpPassword; }
	        set
	        {
	            WillChangeValue("simpleHelpPassword");
                this.simpleHelpPassword = value;
                DidChangeValue("simpleHelpPassword");
	        }
	    }

	    [Export("simpleHelpUserName")]
		private string SimpleHelpUserName
		{
	        get { return this.simpleHelpUserName; }
	        set
	        {
	            WillChangeValue("simpleHelpUserName");
                this.simpleHelpUserName = value;
                DidChangeValue("simpleHelpUserName");
	        }
		}

		#endregion Properties

		#region Outlets

		[Outlet]
		private RDMPasswordView pvPassword { get; set; }

		#endregion Outlets

		#region Methods

		public override void AwakeFromNib()
		{ 
			base.AwakeFromNib();
		    // The XML is parsed before the binding is made but applied after it, so the setters'
		    // change notifications fill the already bound password field.
		    var configuration = Core.SimpleHelpConfiguration.FromXml(ConnectionModel.Connection.AddOn.Properties);

			// ContinuouslyUpdatesValue pushes each keystroke into simpleHelpPassword, so the
			// property is current when OK is pressed even while the field is still being edited.
			pvPassword.TextField.Bind("Value", this, "simpleHelpPassword", new BindingOptions { ContinuouslyUpdatesValue = true });
			pvPassword.ShowToggleButton = true;
			pvPassword.ShowOptionButton = false;

		    SimpleHelpUserName = configuration.Username;
		    SimpleHelpPassword = configuration.Password;
		    SimpleHelpLaunchLink = configuration.TechnicianLink;
        }

		public override bool OnBeforeOKClick()
		{
            // The base checks run first; if they fail, none of the field checks or error messages
            // below run.
            if (!base.OnBeforeOKClick())
			{
				return false;
			}
            
            // Checks run in the order user name, password, link, and only the first null or empty
            // value is reported; text of only spaces passes.
            if (string.IsNullOrEmpty(SimpleHelpUserName))
            {
                var result = Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired, false);
                
                return false;
            }

            if (string.IsNullOrEmpty(SimpleHelpPassword))
            {
                var result = Kernel.UIService.ShowErrorMessage(MsgResources.ThePasswordIsRequired, false);
                
                return false;
            }

            if (string.IsNullOrEmpty(SimpleHelpLaunchLink))
            {
                var result = Kernel.UIService.ShowErrorMessage(MsgResources.TheUrlIsRequired, false);
                
                return false;
            }

		    // A fresh configuration receives only these three values; nothing else from the
		    // configuration parsed in AwakeFromNib is copied over.
		    var configuration = new Core.SimpleHelpConfiguration();
            configuration.TechnicianLink = this.SimpleHelpLaunchLink;
            configuration.Username = this.SimpleHelpUserName;
            configuration.Password = this.SimpleHelpPassword;
            
            // Written only after every check has passed, so a rejected OK leaves the connection's
            // stored XML as it was.
            ConnectionModel.Connection.AddOn.Properties = configuration.ToXml();

			return true;
		}

		/// <summary>
		/// Disposes the password outlet and sets it to null, so the null check stops a second call
		/// from disposing it twice.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
		}

		#endregion Methods
	}
}
