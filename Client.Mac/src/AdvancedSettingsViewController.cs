/*
 * Holds the advanced web auto-fill settings: domain, form ID, user name, password, one-time
 * password, submit and the chosen browser, as key-value observable properties the nib can bind to.
 * Custom HTML items given to the constructor are kept until AwakeFromNib adds them to the custom
 * controls view. CustomControlItems later reads the items back from that view, so it only works
 * once the nib is loaded. Choosing a browser through the browserApplication binding sets
 * WebBrowser, which recalculates BrowserSupported.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Core.Console;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Main;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using SparkleLib;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AdvancedSettingsViewController")]
	public class AdvancedSettingsViewController : BaseViewController
	{
		//==========================================================
		// Fields
		//==========================================================

		private readonly WebCustomAutoFillHtmlItem[] _customControlItems;

		private NSArray _availableBrowserApplications;
		private bool _browserSupported;
		private string _domain;
		private string _formId;
		private string _oneTimePassword;
		private string _password;
		private string _submit;
		private string _userName;
		private WebBrowserApplication _webBrowserApplication;

		//==========================================================
		// Constructors
		//==========================================================

		public AdvancedSettingsViewController(IntPtr handle) : base(handle) {}

		[Export("initWithCoder:")]
		public AdvancedSettingsViewController(NSCoder coder) : base(coder) {}

		/// <summary>
		/// An empty array rather than null is passed, so AwakeFromNib always has an array to hand
		/// to AddItems on this path.
		/// </summary>
		public AdvancedSettingsViewController() : this(Array.Empty<WebCustomAutoFillHtmlItem>())
		{
		}

		public AdvancedSettingsViewController(WebCustomAutoFillHtmlItem[] customControlItems) : base(NibHelper.ControllerName("AdvancedSettingsView"), NSBundle.MainBundle)
		{
			// Stored only here; the handle and coder constructors leave this field null.
			_customControlItems = customControlItems;
		}

		//==========================================================
		// UIElements
		//==========================================================

		[Outlet]
		WebCustomAutoFillSettingsView customControlsView { get; set; }

		[Outlet]
		HeaderView headerView { get; set; }

		/// <summary>
		/// Each outlet is disposed and then cleared, so calling this a second time skips both
		/// blocks.
		/// </summary>
		void DisposeUIElements()
		{
			if (customControlsView != null) {
				customControlsView.Dispose ();
				customControlsView = null;
			}

			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}

		//==========================================================
		// Public methods
		//==========================================================

		public WebCustomAutoFillHtmlItem[] CustomControlItems => customControlsView.Items;

		/// <summary>
		/// Each setter wraps the assignment in WillChangeValue/DidChangeValue with the exported
		/// key, so bound controls are told of the change; the key string must match the Export
		/// name.
		/// </summary>
		[Export ("domain")]
		public string Domain
		{
			get => _domain;
			set
			{
				WillChangeValue ("domain");
				_domain = value;
				DidChangeValue ("domain");
			}
		}

		[Export ("formID")]
		public string FormID
		{
			get => _formId;
			set
			{
				WillChangeValue ("formID");
                _formId = value;
                DidChangeValue ("formID");
			}
		}

		[Export ("oneTimePassword")]
		public string OneTimePassword
		{
			get => _oneTimePassword;
			set
			{
				WillChangeValue ("oneTimePassword");
                _oneTimePassword = value;
                DidChangeValue ("oneTimePassword");
			}
		}

		[Export("password")]
		public string Password
		{
			get => _password;
			set
            {	
                WillChangeValue ("password");
                _password = value;
                DidChangeValue ("password");
            }
		}

		[Export ("submit")]
		public string Submit
		{
			get => _submit;
			set
            {
                WillChangeValue ("submit");
                _submit = value;
                DidChangeValue ("submit");
			}
		}

		[Export("userName")]
		public string UserName
		{
			get => _userName;
			set
            {                
                WillChangeValue ("userName");
                _userName = value;
                DidChangeValue ("userName");
            }
		}

		public new AdvancedSettingsView View => (AdvancedSettingsView) base.View;

		public WebBrowserApplication WebBrowser
		{
			get => _webBrowserApplication;
			set
			{
				_webBrowserApplication = value;

				// Set through the property, not the field, so observers of "browserSupported" are
				// notified; for example, choosing MicrosoftEdge gives false, and any other value
				// except Default gives true.
				BrowserSupported = _webBrowserApplication != WebBrowserApplication.Default &&
								   _webBrowserApplication != WebBrowserApplication.MicrosoftEdge;
			}
		}

		//==========================================================
		// Private properties
		//==========================================================

		[Export("availableBrowserApplications")]
		NSArray AvailableBrowserApplications
		{
			// Built on first access and then cached, so the popup list is the same NSArray on
			// later reads.
			get => _availableBrowserApplications ??= UIHelper.GetEnumValues<WebBrowserApplication>();
		}

		[Export("browserApplication")]
		EnumValueModel BrowserApplication
		{
			// Finds the list entry whose Value equals the current browser as an int; this returns
			// null if no entry has that value.
			get => AvailableBrowserApplications.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int) WebBrowser);
			set
			{
				WillChangeValue ("browserApplication");
                // A null or undefined value falls back to the enum's zero value. Going through
                // WebBrowser recalculates BrowserSupported, so its change notices fire nested
                // inside this key's.
                WebBrowser = value != null && Enum.IsDefined (typeof(WebBrowserApplication), value.Value) ? (WebBrowserApplication)value.Value : default(WebBrowserApplication);
                DidChangeValue ("browserApplication");
			}
		}

		[Export ("browserSupported")]
		bool BrowserSupported
		{
			get => _browserSupported;
			set
			{
				WillChangeValue ("browserSupported");
                _browserSupported = value;
                DidChangeValue ("browserSupported");
			}
        }

        //==========================================================
        // Overrides
        //==========================================================
        public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The header shows the web advanced settings title and the large web data-entry image.
			headerView.Title = UIResources.FrmWebAdvancedSettings_WizardTitle;
			headerView.Image = ImageResources.DataEntryWebLarge;

			// Adds the items given to the constructor; this needs the outlet, so it cannot run
			// before the nib is loaded.
			customControlsView.AddItems(_customControlItems);
		}
	}
}
