/*
 * Edits the user's own CyberArk PSM server credentials in a dialog. AwakeFromNib loads the
 * username, domain and password from the shared user settings into key-value-observable properties
 * that the UI binds to, and OK writes them back and saves. An extra Clear button, offered to the
 * hosting dialog through AdditionalDialogControls, blanks all three properties, and fields bound
 * to those keys update through the change notifications. Release detaches the button handler.
 */
using System;
using System.Collections.Generic;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils.Extension;

using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register(nameof(CyberArkPSMServerMyAccountSettingsViewController))]
	public class CyberArkPSMServerMyAccountSettingsViewController : BaseViewController
	{
		#region Constructors

		public CyberArkPSMServerMyAccountSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public CyberArkPSMServerMyAccountSettingsViewController(NSCoder coder) : base(coder)
		{
		}

        public CyberArkPSMServerMyAccountSettingsViewController()
            : base(nameof(CyberArkPSMServerMyAccountSettingsView), NSBundle.MainBundle)
		{}
        public new CyberArkPSMServerMyAccountSettingsView View => (CyberArkPSMServerMyAccountSettingsView)base.View;
        /// <summary>
        /// Created in code, not from the nib; it is configured in AwakeFromNib, and Release removes
        /// its handler.
        /// </summary>
        readonly NSButton _clearButton = new NSButton();

		public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[] { _clearButton };

        #endregion

        #region Properties

        /// <summary>
        /// WillChangeValue and DidChangeValue around each assignment raise key-value notifications
        /// for the exported key, which is how bound controls see values set from code, such as
        /// those loaded in AwakeFromNib or cleared by the Clear button.
        /// </summary>
        string _domain;
        [Export("domain")]
        string Domain
        {
            get { return _domain; }
            set
            {
                WillChangeValue(nameof(Domain));
                _domain = value;
                DidChangeValue(nameof(Domain));
            }
        }
        
        string _password;
        [Export("password")]
        string Password
        {
            get { return _password; }
            set
            {
                WillChangeValue(nameof(Password));
                _password = value;
                DidChangeValue(nameof(Password));
            }
        }
        
        string _username;
        [Export("username")]
        string Username
        {
            get { return _username; }
            set
            {
                WillChangeValue(nameof(Username));
                _username = value;
                DidChangeValue(nameof(Username));
            }
        }
		#endregion

		#region Base Class Override

		public override void AwakeFromNib()
		{
            base.AwakeFromNib();

            this.headerView.Title = UIResources.gbCyberArkPSMServerMyAccountSettings;
            this.headerView.Image = ImageResources.DashboardCyberArkPSMLarge;

            passwordView.ShowToggleButton = true;
            passwordView.ShowOptionButton = false;

            // Two-way binding of the password field to the Password key; ContinuouslyUpdatesValue
            // pushes every keystroke rather than only the value at the end of editing, so Password
            // is current even if OK is pressed while the field still has focus.
            this.passwordView.TextField.Bind(nameof(passwordView.TextField.StringValue), this, nameof(Password), new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });

            _clearButton.Title = UIResources.butClear;
            _clearButton.BezelStyle = NSBezelStyle.RoundRect;
            _clearButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _clearButton.Activated += OnClearButtonActivated;

            // Loading happens after the binding is set up, so the setter notifications fill the
            // bound fields with the stored values.
            Username = DataSourceManager.UserSettings.CyberArkPSMServerUsername;
            Domain = DataSourceManager.UserSettings.CyberArkPSMServerDomain;          
            Password = DataSourceManager.UserSettings.CyberArkPSMServerPassword;
        }

		/// <summary>
		/// Base validation runs first, and if it refuses, nothing is written. Otherwise all three
		/// values are copied, including empty ones left by Clear, and then persisted with a single
		/// save.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            DataSourceManager.UserSettings.CyberArkPSMServerUsername = Username;
            DataSourceManager.UserSettings.CyberArkPSMServerDomain= Domain;
            DataSourceManager.UserSettings.CyberArkPSMServerPassword = Password;

            DataSourceManager.SaveUserSettings();
            return true;
		}
        /// <summary>
        /// When the base release declines, this returns false without unhooking, so the handler
        /// stays attached.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            _clearButton.Activated -= OnClearButtonActivated;
            return true;
        }

        /// <summary>
        /// Only the in-memory properties change; the stored settings keep their values until OK is
        /// pressed, so cancelling after Clear keeps the saved credentials.
        /// </summary>
        void OnClearButtonActivated(Object sender, EventArgs eventArgs)
        {           
            Username = string.Empty;
            Domain = string.Empty;
            Password = string.Empty;
        }
        #endregion

        #region handles components

        [Outlet]
        HeaderView headerView { get; set; }

        [Outlet]
        RDMPasswordView passwordView { get; set; }  

        /// <summary>
        /// Disposes each outlet once and sets it to null, so a second call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (passwordView != null)
            {
                passwordView.Dispose();
                passwordView = null;
            }
        }
        #endregion
    }
} 
