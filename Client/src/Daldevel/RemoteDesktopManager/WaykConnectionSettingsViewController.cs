/*
 * Edits the connection settings for one connection type through popups, a port selector and a
 * password view. Username and UseWaykDen write straight into ConnectionModel.Wayk. IsPfp and IsSrd
 * are derived from the type popup's selected index and exposed for nib bindings. AwakeFromNib
 * derives those flags once and binds the port and password controls to the model. It then hooks
 * the popup so later selections recompute the flags. OnBeforeOKClick adjusts the DEN settings to
 * the chosen source before the dialog accepts.
 */
using System;
using RestSharp;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.Utils;
using System.Security.Policy;
using Daldevel.Wayk.Net.macOS;
using System.Drawing;
using Daldevel.RemoteDesktopManager.Business.Settings.Wayk;
using Daldevel.Wayk.Graphics;
using System.Net.NetworkInformation;
using Daldevel.RemoteDesktopManager.Classes;
using Daldevel.Wayk.Resource.Messages;
using Color = System.Drawing.Color;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WaykConnectionSettingsView")]
	public class WaykConnectionSettingsView : BaseView
	{
		#region Constructors

		public WaykConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WaykConnectionSettingsView(NSCoder coder) : base (coder)
		{
		}
		#endregion

		private void ReleaseDesignerOutlets()
		{
		}
	}

	[EditorForTypeDescriptor(typeof(WaykConnectionTypeDescriptor))]
	[Register("WaykConnectionSettingsViewController")]
	public class WaykConnectionSettingsViewController : BaseSettingsViewController
	{
		#region Constructors

		public WaykConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WaykConnectionSettingsViewController (NSCoder coder) : base (coder)
		{
		}

		public WaykConnectionSettingsViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, "WaykConnectionSettingsViewController", NSBundle.MainBundle) {
		}
		#endregion

		#region Properties
		//strongly typed view accessor

		public new WaykConnectionSettingsView View {
			get {
				return (WaykConnectionSettingsView)base.View;
			}
		}

		[Outlet("cbType")]
		private NSPopUpButton comboBoxType { get; set; }

		[Outlet("cbWaykDenSource")]
		private NSPopUpButton comboBoxDenSource { get; set; }

		[Outlet("psWaykPort")]
		private PortSelectorView _WaykPort { get; set; }

		[Outlet("pvWaykPassword")]
		private RDMPasswordView _WaykPassword { get; set; }

		private bool _loginEnabled;
		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get { return this._loginEnabled; }
			set
			{
				WillChangeValue("loginEnabled");
				this._loginEnabled = value;
				DidChangeValue("loginEnabled");
			}
		}

		/// <summary>
		/// Set only by comboBoxType_Activated; exported under "isPfp" so bindings can observe it.
		/// </summary>
		private bool _isPfp;
		[Export("isPfp")]
		public bool IsPfp
		{
			get { return this._isPfp; }
			set
			{
				WillChangeValue("isPfp");
				this._isPfp = value;
				DidChangeValue("isPfp");
			}
		}

        private bool _isSrd;
        [Export("isSrd")]
        public bool IsSrd
        {
            get { return this._isSrd; }
            set
            {
                WillChangeValue("isSrd");
                this._isSrd = value;
                DidChangeValue("isSrd");
            }
        }

        /// <summary>
        /// No backing field: the value lives in the model, and the change notifications bracket the
        /// model write so observers of "username" update.
        /// </summary>
        [Export("username")]
		public string Username
		{
			get { return ConnectionModel.Wayk.Username; }
			set
			{
				WillChangeValue("username");
				ConnectionModel.Wayk.Username = value;
				DidChangeValue("username");
			}
		}

		/// <summary>
		/// Writes into the model like Username; OnBeforeOKClick can later force this off for a
		/// custom source.
		/// </summary>
		[Export("useWaykDen")]
		public bool UseWaykDen
		{
			get { return ConnectionModel.Wayk.UseWaykDen; }
			set
			{
				WillChangeValue("useWaykDen");
				ConnectionModel.Wayk.UseWaykDen = value;
				DidChangeValue("useWaykDen");
			}
		}
		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The handler ignores its arguments, so passing nulls just derives IsPfp and IsSrd
			// from the initial selection before the user acts.
			comboBoxType_Activated(null, null);

			// Keeps the selector's "port" in sync with the model's "port" value, with no binding
			// options.
			_WaykPort.Bind("port", ConnectionModel.Wayk, "port", new NSDictionary());

			_WaykPassword.ShowToggleButton = true;
			_WaykPassword.ShowOptionButton = true;
			// The field's value is bound to the model's password value; continuous
			// updates push changes on each keystroke rather than only when editing ends.
			_WaykPassword.TextField.Bind("value", ConnectionModel.Wayk, "password", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromBoolean(true)));
			// Hands the password view the same connection model so it can reach the connection for
			// its options.
			_WaykPassword.Bind("connectionModel", ConnectionModel, "connectionModel", new NSDictionary());

			// Subscribed after the initial call above, so every later selection recomputes the
			// flags the same way.
			comboBoxType.Activated += delegate
			{
				comboBoxType_Activated(this, EventArgs.Empty);
			};
		}

		/// <summary>
		/// For WaykAPI or WaykDEN sources, the DEN address is replaced by the WaykNow constant; for
		/// Custom, UseWaykDen is turned off; any other source is left unchanged. It always returns
		/// true, so this step never blocks the OK click.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (ConnectionModel.Connection.Wayk.WaykDenSource == WaykDenSource.WaykAPI
				|| ConnectionModel.Connection.Wayk.WaykDenSource == WaykDenSource.WaykDEN)
			{
				ConnectionModel.Connection.Wayk.DenAddress = WaykNow.RDM_WAYK_DEN_ADDRESS;
			}
			else if (ConnectionModel.Connection.Wayk.WaykDenSource == WaykDenSource.Custom)
			{
				ConnectionModel.Connection.Wayk.UseWaykDen = false;
			}
			
			return true;
		}

		private void comboBoxType_Activated(object sender, EventArgs e)
		{
			// Index 1 sets only IsPfp, index 3 sets only IsSrd, and any other index clears both;
			// for example, picking the third item (index 2) or having no selection (-1) leaves
			// both false. At most one flag is true at a time.
			if (this.comboBoxType.IndexOfSelectedItem == 1)
			{
                IsPfp = true;
                IsSrd = false;
            }
            else if (this.comboBoxType.IndexOfSelectedItem == 3)
            {
                IsSrd = true;
                IsPfp = false;
            }
			else
			{
                IsPfp = false;
                IsSrd = false;
			}
		}

		/// <summary>
		/// Disposes each of the four outlets and sets it to null; the null checks make repeated
		/// calls harmless.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (comboBoxType != null)
			{
				comboBoxType.Dispose();
				comboBoxType = null;
			}

			if (comboBoxDenSource != null)
			{
				comboBoxDenSource.Dispose();
				comboBoxDenSource = null;
			}

			if (_WaykPort != null)
			{
				_WaykPort.Dispose();
				_WaykPort = null;
			}

			if (_WaykPassword != null)
			{
				_WaykPassword.Dispose();
				_WaykPassword = null;
			}
		}
	}

}
