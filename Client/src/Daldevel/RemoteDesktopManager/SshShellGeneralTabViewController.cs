/*
 * Edits the general settings of an SSH shell connection, mostly through Cocoa bindings. The port
 * selector and password view are bound to the connection model's Putty settings and to this
 * controller's key-value-coded properties. The controller also observes the model's
 * CredentialSourceMode so the password controls follow the credential mode. On OK, it clears
 * credential fields that should not be kept and then validates the host and user name.
 * AwakeFromNib registers the observer and Release removes it, so the two must be paired.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SshShellGeneralTabViewController")]
    public class SshShellGeneralTabViewController : BaseSettingsViewController
    {
        #region c-tors

        // Called when created from unmanaged code
        public SshShellGeneralTabViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
        public SshShellGeneralTabViewController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
        public SshShellGeneralTabViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, "SshShellGeneralTab", NSBundle.MainBundle)
        {
				
		}

	    #endregion

        #region Properties

        /// <summary>
        /// This is a read-only value from the data source settings. OnBeforeOKClick uses it to
        /// throw away a typed password.
        /// </summary>
        [ExportAttribute("disabledSharedPassword")]
        public bool DisabledSharedPassword
        {
            get { return Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword; }
        }
        [ExportAttribute("puttyPort")]
        public NSNumber PuttyPort
        {
            get { return (NSNumber)ConnectionModel.Putty.Port; }
            // A null value leaves the port unchanged, but the change notifications still fire so
            // bound views refresh.
            set
            {
                WillChangeValue("puttyPort");
                if (value != null)
                {
                    ConnectionModel.Putty.Port = value.Int32Value;
                }
                DidChangeValue("puttyPort");
            }
        }

        /// <summary>
        /// This defaults to true, but AwakeFromNib replaces it from the model's credential mode
        /// before any bindings are made.
        /// </summary>
        bool useDefaultCredentials = true;
        [Export("useDefaultCredentials")]
        public bool UseDefaultCredentials
        {
            get { return useDefaultCredentials; }
            set
            {
                // The Will/Did pair lets the password field's Enable and negated
                // EditOrRrevealButtonEnable bindings update whenever this changes.
                WillChangeValue("useDefaultCredentials");
                useDefaultCredentials = value;
                DidChangeValue("useDefaultCredentials");
            }
        }

        #endregion
        new public SshShellGeneralTabView View
        {
            // The cast throws if the loaded nib's root view is not an SshShellGeneralTabView.
            get { return (SshShellGeneralTabView)base.View; }
        }

        #region Events

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // This registers only for New values, not Initial, so the next step must seed the
            // current state itself.
            ConnectionModel.AddObserver(this, Extensions.ToNSString(nameof(ConnectionModel.CredentialSourceMode)), NSKeyValueObservingOptions.New, IntPtr.Zero);


            // A CredentialSourceMode value of 0 maps to true; any other value maps to false.
            UseDefaultCredentials = ConnectionModel.CredentialSourceModeValue.Value == 0;


            psPort.Bind(Extensions.ToNSString("PortEnabled"), this, "puttyPort", ObjectHelper.NSDictionaryEmpty);
            // 22 is the standard SSH port, used when no port is set.
            psPort.DefaultPort = 22;

            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;
            pvPassword.TextField.Bind(Extensions.ToNSString("Disabled"), ConnectionModel.Putty, "DontUseInheritedCredential", ObjectHelper.NSDictionaryEmpty);
            pvPassword.TextField.Bind(Extensions.ToNSString("Enable"), this, "useDefaultCredentials", ObjectHelper.NSDictionaryEmpty);
            // The negation transformer makes this button enabled exactly when
            // useDefaultCredentials is false.
            pvPassword.TextField.Bind(Extensions.ToNSString("EditOrRrevealButtonEnable"), this, "useDefaultCredentials", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            pvPassword.TextField.Bind(Extensions.ToNSString("Obfuscated"), ConnectionModel.Putty, "ShowPasswordDisabled", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            pvPassword.Bind(Extensions.ToNSString("Password"), ConnectionModel, "Password", ObjectHelper.NSDictionaryEmpty);

        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, nint context)
        {
            if (ofObject == ConnectionModel)
            {
                if ((string)keyPath == nameof(ConnectionModel.CredentialSourceMode))
                {
                    // If the new value is not an EnumValueModel, the cast gives null and
                    // UseDefaultCredentials becomes false.
                    var evm = (change[AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel);
                    UseDefaultCredentials = evm != null && evm.Value == 0;

                    // Returning here keeps the handled key path away from the base implementation.
                    return;
                }
            } 
            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            // Clearing happens before base validation so that it sees the cleaned values. For
            // example, with UseDefaultCredentials false, both login and password become empty, and
            // the user-name check further down is then skipped.
            ConnectionModel.Putty.SessionName = null;//auto-calculate session name

            if (!UseDefaultCredentials)
            {
                ConnectionModel.Putty.LoginName = string.Empty;
                ConnectionModel.Putty.Password = string.Empty;
            }
            else if (DisabledSharedPassword || ConnectionModel.Putty.AlwaysAskForPassword)
            {
                ConnectionModel.Putty.Password = string.Empty;
            }

            // If base validation fails, the credential changes above have still been applied to
            // the model.
            if (!base.OnBeforeOKClick())
                return false;

            // The host is required only when adding a connection that neither has a host nor uses
            // the host repository; editing skips this check.
            if (ConnectionEditMode == ConnectionEditMode.Add)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Putty.Host))
                {
                    if (!ConnectionModel.UseHostRepository)
                    {
                        var greta = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
                        return false;
                    }
                }
            }

            // Any password still set at this point needs a login name. For example, password "x"
            // with an empty login shows the user-name error and blocks OK.
            if (!string.IsNullOrEmpty(ConnectionModel.Putty.Password))
            {
                if (string.IsNullOrEmpty(ConnectionModel.Putty.LoginName) && UseDefaultCredentials)
                {
                    var greta = Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired, false);
                    return false;
                }
            }

            return true;
        }
        public override bool Release()
        {
            // If the base refuses to release, the observer stays registered and false is returned.
            if (!base.Release())
                return false;

            // This undoes the AddObserver call in AwakeFromNib.
            ConnectionModel.RemoveObserver(this, nameof(ConnectionModel.CredentialSourceMode), IntPtr.Zero);

            return true;

        }
        #endregion
        #region Getter/Setter
        [Outlet]
        private PortSelectorView psPort { get; set; }
        [Outlet]
        private RDMPasswordView pvPassword { get; set; }
        #endregion

        #region Actions
        [Action("butBrowseClick:")]
        private void OnButtonBrowseClick(NSObject sender)
        {
            // A null result leaves the current host untouched.
            var host = Kernel.UIService.SelectHost(null);

            if (host != null)
            {
                ConnectionModel.Putty.Host = host;
            }
        }
        #endregion

        private void ReleaseDesignerOutlets()
        {
            // The null checks and resets make a second call do nothing.
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }
        }
    }
}
