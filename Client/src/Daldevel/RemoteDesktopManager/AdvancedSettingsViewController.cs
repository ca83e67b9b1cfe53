/*
 * A controller for the advanced web settings view, exposing form-field strings and a browser
 * choice to Cocoa bindings through key-value observing. Each exported setter wraps its change in
 * WillChangeValue and DidChangeValue so bound controls refresh. Choosing a browser goes through
 * WebBrowser, which also recomputes BrowserSupported. Custom auto-fill items passed to the
 * constructor are held until AwakeFromNib hands them to the custom controls view. From then on,
 * CustomControlItems reads them back from that view.
 */
using System;
using System.Linq;
using System.Linq.Extensions;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AdvancedSettingsViewController")]
	public partial class AdvancedSettingsViewController : BaseViewController
	{
		/// <summary>
		/// Items given at construction, loaded into customControlsView once the nib is awake; an
		/// empty array when the parameterless constructor is used.
		/// </summary>
		readonly WebCustomAutoFillHtmlItem[] _customControlItems;
		/// <summary>
		/// Cache for AvailableBrowserApplications, filled on first read.
		/// </summary>
		NSArray _availableBrowserApplications;

		/// <summary>
		/// Each exported string below raises will/did change notices under its exported key, so
		/// bindings on that key see every assignment.
		/// </summary>
		string _domain;
		[Export("domain")]
		public string Domain
		{
			get => _domain;
			set
			{
				this.WillChangeValue("domain");

				_domain = value;

				this.DidChangeValue("domain");
			}
		}

		string _formID;
		[Export("formID")]
		public string FormID
		{
			get => _formID;
			set
			{
				this.WillChangeValue("formID");

				_formID = value;

				this.DidChangeValue("formID");
			}
		}

		string _oneTimePassword;
		[Export("oneTimePassword")]
		public string OneTimePassword
		{
			get => _oneTimePassword;
			set
			{
				this.WillChangeValue("oneTimePassword");

				_oneTimePassword = value;

				this.DidChangeValue("oneTimePassword");
			}
		}

		string _password;
		[Export("password")]
		public string Password
		{
			get => _password;
			set
			{
				this.WillChangeValue("password");

				_password = value;

				this.DidChangeValue("password");
			}
		}

		string _submit;
		[Export("submit")]
		public string Submit
		{
			get => _submit;
			set
			{
				this.WillChangeValue("submit");

				_submit = value;

				this.DidChangeValue("submit");
			}
		}

		string _userName;
		[Export("userName")]
		public string UserName
		{
			get => _userName;
			set
			{
				this.WillChangeValue("userName");

				_userName = value;

				this.DidChangeValue("userName");
			}
		}

		public new AdvancedSettingsView View
		{
			get { return (AdvancedSettingsView)base.View; }
		}


		/// <summary>
		/// Built once from the WebBrowserApplication enum values and reused on later reads.
		/// </summary>
		[Export("availableBrowserApplications")]
		NSArray AvailableBrowserApplications
		{
			get
			{
				if (this._availableBrowserApplications is null)
				{
					this._availableBrowserApplications = UIHelper.GetEnumValues<WebBrowserApplication>();
				}

				return this._availableBrowserApplications;
			}
		}

		/// <summary>
		/// Write-only binding target: a null model, or a value not defined in WebBrowserApplication
		/// such as 999, falls back to Automatic; otherwise the integer is cast straight to the
		/// enum.
		/// </summary>
		[Export("browserApplication")]
		Client.Scaffolds.EnumValueModel BrowserApplicationValueModel
		{
			set
			{
				this.WillChangeValue("browserApplication");

				if (value == null || !Enum.IsDefined(typeof(WebBrowserApplication), value.Value))
				{
					WebBrowser = WebBrowserApplication.Automatic;
				}
				else
				{
					WebBrowser = (WebBrowserApplication)value.Value;
				}

				this.DidChangeValue("browserApplication");
			}
		}

		bool _browserSupported;
		[Export("browserSupported")]
		bool BrowserSupported
		{
			get => _browserSupported;
			set
			{
				this.WillChangeValue("browserSupported");

				_browserSupported = value;

				this.DidChangeValue("browserSupported");
			}
		}

		public AdvancedSettingsViewController(IntPtr handle)
			: base(handle)
		{

		}

		// Called when created from unmanaged code
		[Export("initWithCoder:")]
		public AdvancedSettingsViewController(NSCoder coder)
			: base(coder)
		{

		}



		/// <summary>
		/// Delegates to the item constructor with an empty array, so AwakeFromNib always has an
		/// array to add.
		/// </summary>
		public AdvancedSettingsViewController()
			: this(Array.Empty<WebCustomAutoFillHtmlItem>())
		{

		}

		/// <summary>
		/// Loads the "AdvancedSettingsView" nib from the main bundle.
		/// </summary>
		public AdvancedSettingsViewController(WebCustomAutoFillHtmlItem[] customControlItems)
			: base("AdvancedSettingsView", NSBundle.MainBundle)
		{
			this._customControlItems = customControlItems;
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.headerView.Title = UIResources.FrmWebAdvancedSettings_WizardTitle;

			this.headerView.Image = ImageResources.DataEntryWebLarge;

			// The outlets exist only from here on, which is why the items wait in
			// _customControlItems until now.
			this.customControlsView.AddItems(this._customControlItems);
        }

		public WebBrowserApplication WebBrowser
		{
            get => this._webBrowser;
            set
            {
                this._webBrowser = value;

				// BrowserSupported is true for any choice other than Automatic and Safari; for
				// example, Safari gives false, and any browser other than Automatic or Safari
				// gives true.
				this.BrowserSupported = WebBrowser != WebBrowserApplication.Automatic && WebBrowser != WebBrowserApplication.Safari;
			}
		}

		WebBrowserApplication _webBrowser;

		/// <summary>
		/// Reads live from the view, so the result reflects user edits and needs the outlet to be
		/// connected.
		/// </summary>
		public WebCustomAutoFillHtmlItem[] CustomControlItems => this.customControlsView.Items;

		bool IsSelectedBrowser(Client.Scaffolds.EnumValueModel enumValue)
		{
			// Compares the enum model's integer with the current WebBrowser cast to int.
			return enumValue.Value == (int)WebBrowser;
		}
	}
}
