/*
 * Edits the Hyper-V part of a connection and is registered as the editor for the Hyper-V console
 * connection type descriptor. AwakeFromNib binds the password control to the model, starts
 * observing the credential source, and infers the target mode from which of MachineName or
 * MachineID is filled. ObserveValue keeps LoginEnabled in step with the credential source.
 * OnBeforeOKClick validates the chosen mode and blanks the unused identifier. Release removes the
 * observer added in AwakeFromNib.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Daldevel.RemoteDesktopManager.Services.Interfaces;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(HyperVConsoleConnectionTypeDescriptor))]
	[Register ("HyperVConnectionSettingsViewController")]
	public class HyperVConnectionSettingsViewController : BaseSettingsViewController {
		/// <summary>
		/// Console means neither a name nor an ID is used, ByName uses MachineName only, and ByID
		/// uses MachineID only.
		/// </summary>
		private enum HyperVMode
		{
			Console,
			ByName,
			ByID
		}

		HyperVMode mode;
		[Export("mode")]
		HyperVMode Mode 
		{
			get { return mode; }
			set
			{
				// The Will/DidChangeValue pair lets bindings on "mode" see the new value. Changing
				// mode blanks the other identifier at once, so switching from ByName to ByID
				// discards a typed name.
				WillChangeValue("mode");
				mode = value;
				if (mode == HyperVMode.ByID)
					ConnectionModel.HyperV.MachineName = string.Empty;
				if (mode == HyperVMode.ByName)
					ConnectionModel.HyperV.MachineID = string.Empty;
				DidChangeValue("mode");
			}
		}

		/// <summary>
		/// Starts true, but AwakeFromNib recomputes it from the credential source, so this default
		/// shows only before the nib loads.
		/// </summary>
		bool loginEnabled = true;

		[Export("loginEnabled")]
		bool LoginEnabled 
		{
			get { return loginEnabled;}
			set
			{
				WillChangeValue("loginEnabled");
                loginEnabled = value;
				DidChangeValue("loginEnabled");
			}
		}

		public HyperVConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public HyperVConnectionSettingsViewController (Foundation.NSCoder coder) : base (coder)
		{
		}
		/// <summary>
		/// The nib name gets the current application model's Name appended, so each application
		/// loads its own layout.
		/// </summary>
		public HyperVConnectionSettingsViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, "HyperVConnectionSettingsView_"+ Client.ApplicationModel.Current.Name, NSBundle.MainBundle)
		{
		}

		public HyperVConnectionSettingsView View { get { return (HyperVConnectionSettingsView) base.View; } }

		#region Event handling
		public override void AwakeFromNib()
		{
            base.AwakeFromNib();
            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;

            // The password text is bound straight to the Hyper-V model, so edits reach the model
            // without code here.
            pvPassword.TextField.Bind(new NSString("value"), ConnectionModel.HyperV, "password", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("isHiden"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("attachedInfo"), ConnectionModel, "attachedInfo", ObjectHelper.NSDictionaryEmpty);
            // The observer asks only for New values, with no initial callback, so the next line
            // sets the starting state by hand.
            ConnectionModel.AddObserver(this, "credentialSourceModeValue",NSKeyValueObservingOptions.New, IntPtr.Zero);
            // A null credential source gives null == 0, which is false, so login is disabled; only
            // a value of 0 enables it.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue?.Value == 0;

			// The name takes priority: if both are filled, ByName is chosen and the Mode setter
			// then blanks MachineID.
			if (!string.IsNullOrEmpty(ConnectionModel.HyperV.MachineName))
				Mode = HyperVMode.ByName;
			else if (!string.IsNullOrEmpty(ConnectionModel.HyperV.MachineID))
				Mode = HyperVMode.ByID;
			else
				Mode = HyperVMode.Console;
		}

        /// <summary>
        /// Only credential source changes on this controller's own model are handled here and end
        /// without calling base; anything else goes to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (observed == ConnectionModel)
            {
				if (keyPath == "credentialSourceModeValue")
				{
					// If the new value is missing or not an EnumValueModel, the cast gives null
					// and login is disabled.
					var value = change[NSObject.ChangeNewKey] as Client.Scaffolds.EnumValueModel;
					LoginEnabled = value != null && value.Value == 0;
					return;
				}
            }
			base.ObserveValue(keyPath, observed, change, context);
        }

        /// <summary>
        /// Base validation runs first, and a failure there stops the check. After that, a mode
        /// whose identifier is empty shows an error and blocks OK.
        /// </summary>
        public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			if (mode == HyperVMode.ByName)
			{
				if (string.IsNullOrEmpty(ConnectionModel.HyperV.MachineName))
				{
					Kernel.UIService.ShowErrorMessage(MsgResources.TheVirtualMachineNameIsRequired, false);
					return false;
				}
			}

			if (mode == HyperVMode.ByID)
			{
				if (string.IsNullOrEmpty(ConnectionModel.HyperV.MachineID))
				{
					bool reponse = Kernel.UIService.ShowErrorMessage(MsgResources.TheVirtualMachineIDIsRequired, false);
					return false;
				}
			}

			// Clearing again here makes the saved model match the mode even if a field was edited
			// after the last mode change.
			if (mode == HyperVMode.Console) 
			{
				ConnectionModel.HyperV.MachineName = string.Empty;
				ConnectionModel.HyperV.MachineID = string.Empty;
			}
			else if (mode == HyperVMode.ByID)
				ConnectionModel.HyperV.MachineName = string.Empty;
			else
				ConnectionModel.HyperV.MachineID = string.Empty;

			return true;
		}

        #region Methods
		/// <summary>
		/// The observer is removed only when base Release succeeds, matching the AddObserver in
		/// AwakeFromNib.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release()) return false;
            ConnectionModel.RemoveObserver(this, "credentialSourceModeValue", IntPtr.Zero);
			return true;
		}
        #endregion

        [Outlet]private Client.Controls.RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// If the host picker returns null, the current Host stays as it is.
        /// </summary>
        [Action ("butBrowseClick:")]
        private void BrowseClick(Foundation.NSObject sender)
        {
            string host = Kernel.UIService.SelectHost(null);
            if (host != null)
                ConnectionModel.HyperV.Host = host;
        }

		/// <summary>
		/// Builds an embedded RDP connection of Hyper-V type that takes this editor's host and
		/// machine ID, then adds it through the action service.
		/// </summary>
		[Action ("butCreateNewRDPHyperVSesssionClick:")]
		private void CreateNewSessionHyperV(Foundation.NSObject sender)
		{
			var newconnection = Kernel.ConnectionService.CreateConnectionInstance(Business.ConnectionType.RDPConfigured, true);
			newconnection.OpenEmbedded = true;
			newconnection.RDP.RDPType = Business.RDPType.HyperV;

			newconnection.Host = ConnectionModel.HyperV.Host;
			// MachineID is copied as it stands, so in ByName or Console mode the new connection
			// gets whatever ID the model holds, which may be empty.
			newconnection.RDP.HyperVInstanceID = ConnectionModel.HyperV.MachineID;

			var result = Kernel.ActionService.AddConnection(newconnection , true, true);
		}

		#endregion


	}
}
