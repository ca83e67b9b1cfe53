/*
 * Drives the VNC settings tab, where two password views are bound to the connection's VNC settings
 * and made editable only when credentials may be edited. AwakeFromNib sets up the bindings and
 * starts observing the model's credential source mode. Any change to that mode, to
 * EditLogonInBatch or the initial setup recomputes PasswordEnabled. Release removes that observer
 * again.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.Cloud.ApiWrapper.ApiModel.Response.Pass.Dto;
using Client.ViewControllers;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Cloud.ApiWrapper.ApiModel.Response.Session.Dto;
using Daldevel.Server.ApiWrapper.ApiModel.Response.Pass.Dto;
using Daldevel.Server.ApiWrapper;
using Daldevel.Server.ApiWrapper.ApiModel.Response.Session.Dto;
using PassMan.OnePasswordManagement;
using PassMan.OnePasswordManagement.OnePasswordApiModels;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.VNC;

namespace Daldevel.RemoteDesktopManager
{
	[Register(nameof(VNCSettingsTabViewController))]
	public class VNCSettingsTabViewController : BaseSettingsViewController
	{
		[Outlet] private RDMPasswordView pvMsPassword { get; set; }
		[Outlet] private RDMPasswordView pvVNCPassword { get; set; }
		
		public VNCSettingsTabViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public VNCSettingsTabViewController(NSCoder coder) : base(coder)
		{
		}

		public VNCSettingsTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(VNCSettingsTabViewController), NSBundle.MainBundle)
		{
		}

		void RemoveViewElements()
		{
			pvMsPassword?.Dispose();
			pvMsPassword = null;
			
			pvVNCPassword?.Dispose();
			pvVNCPassword = null;
		}
		
		/// <summary>
		/// Returns true only when a credential source mode is set and it is Local. In batch edit,
		/// the user must also opt in through EditLogonInBatch. For example, with Local mode,
		/// BatchEdit true and EditLogonInBatch false, the result is false.
		/// </summary>
		public bool CanEditCredential
		{
			get
			{
				switch (ConnectionModel.CredentialSourceModeValue)
				{
					case var value when value != null && value.Value == ConnectionModel.CredentialSourceModeType.Local:
					{
						return !BatchEdit || EditLogonInBatch;
					}
					default:
					{
						return false;
					}
				}
			}
		}

		/// <summary>
		/// The property is exposed to key-value coding under this key. Each set recomputes
		/// PasswordEnabled between the will/did change calls.
		/// </summary>
		[Export("editLogonInBatch")]
		public bool EditLogonInBatch
		{
			get => logonUIVisible;
			set
			{
				WillChangeValue(nameof(EditLogonInBatch));
				this.logonUIVisible = value;
				UpdateCredentialUIVisibility();
				DidChangeValue(nameof(EditLogonInBatch));
			}
		}

		/// <summary>
		/// Both password views bind their Editable state to this property. The will/did change
		/// calls let those bindings pick up each new value.
		/// </summary>
		[Export("passwordEnabled")]
		public bool PasswordEnabled
		{
			get => passwordEnabled;
			set
			{
				WillChangeValue(nameof(PasswordEnabled));
				passwordEnabled = value;
				DidChangeValue(nameof(PasswordEnabled));
			}
		}

		private bool logonUIVisible = false;
		private bool passwordEnabled;
		public new VNCSettingsTabView View => (VNCSettingsTabView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			pvVNCPassword.ShowOptionButton = true;
			pvVNCPassword.ShowToggleButton = true;
			pvMsPassword.ShowOptionButton = true;
			pvMsPassword.ShowToggleButton = true;
			// The continuous-update option writes each keystroke to the model's "Password" key
			// instead of waiting until editing ends.
			pvVNCPassword.TextField.Bind(nameof(pvVNCPassword.TextField.StringValue), ConnectionModel.VNC, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			pvVNCPassword.Bind(nameof(pvVNCPassword.Editable), this, nameof(PasswordEnabled), ObjectHelper.NSDictionaryEmpty);
			pvVNCPassword.Bind(nameof(pvVNCPassword.DataSource), ConnectionModel, nameof(pvVNCPassword.DataSource), ObjectHelper.NSDictionaryEmpty);
			// The gateway password goes to a separate key on the same VNC settings object.
			pvMsPassword.TextField.Bind(nameof(pvVNCPassword.TextField.StringValue), ConnectionModel.VNC, "TSGatewayPassword", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			pvMsPassword.Bind(nameof(pvMsPassword.Editable), this, nameof(PasswordEnabled), ObjectHelper.NSDictionaryEmpty);
			pvMsPassword.Bind(nameof(pvMsPassword.DataSource), ConnectionModel, nameof(pvMsPassword.DataSource), ObjectHelper.NSDictionaryEmpty);
			// The observer below asks only for new values, not the initial one, so the current
			// state must be applied here first.
			UpdateCredentialUIVisibility();
			ConnectionModel.AddObserver(this, nameof(ConnectionModel.CredentialSourceModeValue), NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
		{
			// Only credential source mode changes from the connection model are handled here. Any
			// other notification goes to the base class.
			if (observedObject == ConnectionModel)
			{
				if (((string)keyPath) == nameof(ConnectionModel.CredentialSourceModeValue))
				{
					UpdateCredentialUIVisibility();
					return;
				}
			}
			base.ObserveValue(keyPath, observedObject, change, context);
		}

		public override bool Release()
		{
			// The observer added in AwakeFromNib is removed only when the base release succeeds.
			if (!base.Release()) return false;
			ConnectionModel.RemoveObserver(this, nameof(ConnectionModel.CredentialSourceModeValue), IntPtr.Zero);
			return true;
		}

		void UpdateCredentialUIVisibility()
		{
			// A data source that disables shared passwords keeps both fields read-only even for a
			// Local credential source.
			PasswordEnabled = !Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword && CanEditCredential;
		}
	}
}
