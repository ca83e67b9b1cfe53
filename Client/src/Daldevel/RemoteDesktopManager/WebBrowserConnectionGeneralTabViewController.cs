/*
 * Drives the general settings tab of a web browser connection, turning the connection model's
 * display mode, browser choice, URL and extension flag into key-value-observed properties that the
 * tab's view binds to. AwakeFromNib registers observers on the model and computes the starting
 * state. applyExternWebsite then runs on each display-mode or browser change, writing the browser
 * name into ConnectionSubType, caching it in selectedConnectionSubType and refreshing the
 * extension status message and image. OnBeforeOKClick validates the URL and writes the cached
 * subtype back. The button actions open sheets or fetch a favicon and change the model only on
 * success.
 */
using System;
using System.Windows.Forms;
using AppKit;
using Foundation;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name so the nib can
    /// instantiate it.
    /// </summary>
    [Register("WebBrowserConnectionGeneralTabViewController")]
    public class WebBrowserConnectionGeneralTabViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Set by applyExternWebsite from the browser in use and copied back onto the model by
        /// OnBeforeOKClick; it stays empty until applyExternWebsite first runs.
        /// </summary>
        private String selectedConnectionSubType = String.Empty;

        #region Constructors

        /// <summary>
        /// Used by the runtime when wrapping an already existing native instance.
        /// </summary>
        public WebBrowserConnectionGeneralTabViewController(nint handle) : 
				base(handle)
        {
		}

		/// <summary>
		/// Used when the controller is unarchived from a nib.
		/// </summary>
		[Export("initWithCoder:")]
        public WebBrowserConnectionGeneralTabViewController(NSCoder coder) : 
				base(coder)
        {
            
        }

        /// <summary>
        /// Loads the "WebBrowserConnectionGeneralTab" nib from the main bundle for the given
        /// connection type descriptor.
        /// </summary>
        public WebBrowserConnectionGeneralTabViewController(IConnectionTypeDescriptor descriptor) : 
				base(descriptor, "WebBrowserConnectionGeneralTab", NSBundle.MainBundle)
        {

        }

        #endregion Constructors

        /// <summary>
        /// Hides the base View with a typed accessor; the cast throws if the loaded view is not a
        /// WebBrowserConnectionGeneralTabView.
        /// </summary>
        public new WebBrowserConnectionGeneralTabView View
        {
            get { return (WebBrowserConnectionGeneralTabView)base.View; }
        }

        #region Getters/Setters

		private NSImage _browserExtensionImage = null;
        /// <summary>
        /// Each exported property wraps its store in WillChangeValue/DidChangeValue with the same
        /// key string as its Export, so bindings in the view see the change; a mismatched key would
        /// leave the UI stale.
        /// </summary>
        [Export("browserExtensionImage")]
		public NSImage BrowserExtensionImage
        {
            get { return _browserExtensionImage; }
            set { WillChangeValue("browserExtensionImage"); _browserExtensionImage = value; DidChangeValue("browserExtensionImage");}
        }

        private String _browserExtensionStatusMessage = null;
        [Export("browserExtensionStatusMessage")]
        public String BrowserExtensionStatusMessage
        {
            get { return _browserExtensionStatusMessage; }
            set { WillChangeValue("browserExtensionStatusMessage"); _browserExtensionStatusMessage = value; DidChangeValue("browserExtensionStatusMessage"); }
        }

        private Boolean _browserExtensionSupported = false;
        [Export("browserExtensionSupported")]
        public Boolean BrowserExtensionSupported
        {
            get { return _browserExtensionSupported; }
            set { WillChangeValue("browserExtensionSupported"); _browserExtensionSupported = value; DidChangeValue("browserExtensionSupported"); }
        }


        private Boolean _browserSupported = false;
        [Export("browserSupported")]
        public Boolean BrowserSupported
        {
            get { return _browserSupported; }
            set { WillChangeValue("browserSupported"); _browserSupported = value; DidChangeValue("browserSupported"); }
        }

        private Boolean _showRegex = false;
        [Export("showRegex")]
        public Boolean ShowRegex
        {
            get { return _showRegex; }
            set { WillChangeValue("showRegex"); _showRegex = value; DidChangeValue("showRegex"); }
        }

        private Boolean _isExternal = false;
        [Export("isExternal")]
        public Boolean IsExternal
        {
            get { return _isExternal; }
            set { WillChangeValue("isExternal"); _isExternal = value; DidChangeValue("isExternal"); }
        }

		private Boolean _isGoogleChrome = false;
		/// <summary>
		/// Private in C#, but the Export still lets bindings read it through its key.
		/// </summary>
		[Export("isGoogleChrome")]
		private Boolean IsGoogleChrome
		{
			get { return _isGoogleChrome; }
			set { WillChangeValue("isGoogleChrome"); _isGoogleChrome = value; DidChangeValue("isGoogleChrome"); }
		}

        #endregion

        #region Base Class Overidded Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The New option does not fire at registration, so these two handlers run only on
            // later changes; the explicit calls below supply the starting state.
            ObservingHandler.StartObserving(this.ConnectionModel, "displayModeValue", NSKeyValueObservingOptions.New, this.displayModeValue_PropertyChanged);
	        ObservingHandler.StartObserving(this.ConnectionModel, "webBrowserApplicationValue", NSKeyValueObservingOptions.New, this.webBrowserApplicationValue_PropertyChanged);

            // Initial fires updateShowRegex once at registration, giving ShowRegex its starting
            // value; both the URL and the extension flag rerun the same check.
            ObservingHandler.StartObserving(this.ConnectionModel, "WebBrowserUrl", NSKeyValueObservingOptions.Initial, this.updateShowRegex);
            ObservingHandler.StartObserving(this.ConnectionModel.Web, "EnableWebBrowserExtension", NSKeyValueObservingOptions.Initial, this.updateShowRegex);

            // IsExternal must be set before applyExternWebsite, which reads it to decide
            // BrowserSupported.
            this.IsExternal = (ConnectionDisplayMode)this.ConnectionModel.DisplayModeValue.Value == ConnectionDisplayMode.External;
            this.applyExternWebsite();

            // ContinuouslyUpdatesValue pushes every keystroke into the entry's web password. The
            // quality view bound to the same key path then rescores as the user types.
            this.pvPassword.TextField.Bind("value", this, "connectionModel.web.password", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });

			this.pqvQuality.Bind("password", this, "connectionModel.web.password", null);
		}



		/// <summary>
		/// Returning false keeps the dialog open. In Add mode an empty URL is an error; in other
		/// modes an empty URL falls through to the validity check.
		/// </summary>
		public override bool OnBeforeOKClick()
        {
            if (ConnectionEditMode == ConnectionEditMode.Add)
            {
                if (String.IsNullOrEmpty(this.ConnectionModel.WebBrowserUrl))
                {
                    var result = Kernel.UIService.ShowErrorMessage(MsgResources.TheWebBrowserUrlIsRequired, false);
                    return false;
                }
            }

            if (!ValidationHelper.IsValidWebUrl(this.ConnectionModel.WebBrowserUrl))
            {
                // Answering Yes accepts the invalid URL but returns before the subtype write
                // below, so the model keeps the subtype applyExternWebsite last wrote.
                return Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.InvalidUrlDoYouWantToContinue) == System.Windows.Forms.DialogResult.Yes;
            }

            // Restores the subtype cached by applyExternWebsite.
            this.ConnectionModel.ConnectionSubType = this.selectedConnectionSubType;

            return true;
        }

        #endregion

        #region Action Handlers

		[Action("butAssignFaviconClick:")]
		private void butAssignFaviconClick(NSObject sender)
		{
			if (this.ConnectionModel == null)
			{
				return;
			}

			// When no favicon comes back, img is null and the model's image and image name stay as
			// they were.
			NSImage img  = (NSImage)ImageManager.GetFavicon(this.ConnectionModel.WebBrowserUrl, null, 10000);

			if(img != null)
			{
				// ImageName is cleared and the fetched image stored in Image.
				this.ConnectionModel.ImageName = String.Empty;
				this.ConnectionModel.Image = img;
			}
		}

        [Action("butEquivalentUrlsClick:")]
        private void butEquivalentUrlsClick(NSObject sender)
        {
            // The dialog gets the current items and the extension flag; only OK copies its items
            // back, so Cancel leaves the list unchanged.
            EquivalentUrlsViewController dialog = new EquivalentUrlsViewController(this.ConnectionModel.Web.WebConnection.EquivalentUrlItems, this.ConnectionModel.Web.EnableWebBrowserExtension);
            dialog.Editable = this.IsEditable;
            if (DialogHelper.RunSheetForController(dialog) == DialogResult.OK)
            {
                this.ConnectionModel.Web.WebConnection.EquivalentUrlItems = ((EquivalentUrlsViewController)dialog).Items;
            }
        }

        [Action("butInstallBrowserExtensionClick:")]
        private void butInstallBrowserExtensionClick(Foundation.NSObject sender)
        {
            using(ExtensionsManagerViewController dialog = new ExtensionsManagerViewController())
            {
                // The sheet's result is ignored; the refresh below runs whatever the user did.
                DialogResult dlgResult = DialogHelper.RunSheetForController(dialog);

                //Force refresh.
                this.ConnectionModel.WebBrowserApplicationValue = this.ConnectionModel.WebBrowserApplicationValue;
            }
        }

        [Action("butOTPSettings:")]
        private void butOTPSettings(NSObject sender)
        {
            // The dialog is seeded from the model; AllowSelectCredential lets it return a
            // credential id instead of an inline key.
            OTPSettingsViewController dialog = new OTPSettingsViewController();
            dialog.OTPKey = this.ConnectionModel.Web.OTPKey;
            dialog.OTPTimeStep = this.ConnectionModel.Web.OTPTimeStep;
            dialog.OTPCodeSize = this.ConnectionModel.Web.WebConnection.OTPCodeSize;
            dialog.OTPHashAlgorithm = this.ConnectionModel.Web.WebConnection.OTPHashAlgorithm;
            dialog.OTPCredentialId = this.ConnectionModel.Web.OTPCredentialId;
            dialog.IsPrivate = this.ConnectionModel.IsPrivate;
            dialog.AllowSelectCredential = true;

            if (DialogHelper.RunSheetForController(dialog) == DialogResult.OK)
            {
                // The two modes exclude each other. With no credential id, the inline key, time
                // step, code size and algorithm are stored and the id cleared. With an id, say
                // "abc", the key becomes empty, the time step 30, code size and algorithm 0, and
                // OTPCredentialId "abc".
                if (String.IsNullOrEmpty(dialog.OTPCredentialId))
                {
                    this.ConnectionModel.Web.OTPKey = dialog.OTPKey;
                    this.ConnectionModel.Web.OTPTimeStep = dialog.OTPTimeStep;
                    this.ConnectionModel.Web.WebConnection.OTPCodeSize = dialog.OTPCodeSize;
                    this.ConnectionModel.Web.WebConnection.OTPHashAlgorithm = dialog.OTPHashAlgorithm;
                    this.ConnectionModel.Web.OTPCredentialId = String.Empty;
                }
                else
                {
                    this.ConnectionModel.Web.OTPKey = String.Empty;
                    this.ConnectionModel.Web.OTPTimeStep = 30;
                    this.ConnectionModel.Web.WebConnection.OTPCodeSize = 0;
                    this.ConnectionModel.Web.WebConnection.OTPHashAlgorithm = 0;
                    this.ConnectionModel.Web.OTPCredentialId = dialog.OTPCredentialId;
                }
            }
        }

        #endregion

        /// <summary>
        /// Connected from the nib.
        /// </summary>
        [Outlet]
        private Client.Controls.PasswordQualityView pqvQuality { get; set; }

        [Outlet]
        private Client.Controls.RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Disposes each connected outlet and nulls it; the null checks let it run when an outlet
        /// was never connected or was already released.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (pqvQuality != null)
            {
                pqvQuality.Dispose();
                pqvQuality = null;
            }
        }

        #region Events

        /// <summary>
        /// Uses the default forceImageReset of false, so a display-mode change keeps the entry's
        /// image.
        /// </summary>
        private void displayModeValue_PropertyChanged(String key, NSObject sender, NSDictionary e)
        {
            this.IsExternal = (ConnectionDisplayMode)this.ConnectionModel.DisplayModeValue.Value == ConnectionDisplayMode.External;
            this.applyExternWebsite();
        }

        private void applyBrowserExtension()
        {
            WebBrowserApplication selectedBrowser = (WebBrowserApplication)this.ConnectionModel.WebBrowserApplicationValue.Value;
            ExtensionStatus status = ExtensionStatus.None;
            Version version = new Version(0, 0, 0, 0);
            this.BrowserExtensionSupported = BrowserExtensionManager.IsSupported(selectedBrowser);

            switch (selectedBrowser)
            {
                case WebBrowserApplication.Safari:
                    status = BrowserExtensionManager.SafariPluginState();
                    version = BrowserExtensionManager.GetSafariExtensionVersionInstalled();
                    break;
                case WebBrowserApplication.Firefox:
                    status = BrowserExtensionManager.FirefoxPluginState();
                    version = BrowserExtensionManager.GetFirefoxExtensionVersionInstalled();
                    break;
                case WebBrowserApplication.Chrome:
                    status = BrowserExtensionManager.ChromePluginState();
                    version = BrowserExtensionManager.GetChromeExtensionVersionInstalled();
                    break;
            }

            switch (status)
            {
                case ExtensionStatus.None:
                    this.BrowserExtensionStatusMessage = UIResources.lblBrowserExtensionIsNotInstalled;
					this.BrowserExtensionImage = (NSImage)ImageResources.StatusAddOnMissingLarge;
                    break;
                case ExtensionStatus.Obsolete:
                    // An out-of-date extension still gets the success image, and only the message
                    // differs from Updated.
                    this.BrowserExtensionImage = (NSImage)ImageResources.StatusSuccessSmall;

                    // version starts non-null, so this branch differs only when a
                    // Get...ExtensionVersionInstalled call returns null.
                    if (version != null)
                    {
                        this.BrowserExtensionStatusMessage = String.Format(MsgResources.BrowserExtensionVXIsOutOfDate, version);
                    }
                    else
                    {
                        this.BrowserExtensionStatusMessage = UIResources.lblBrowserExtensionIsNotInstalled;
                    }
                    break;
                case ExtensionStatus.Updated:
                    this.BrowserExtensionImage = (NSImage)ImageResources.StatusSuccessSmall;

                    if (version != null)
                    {
                        this.BrowserExtensionStatusMessage = String.Format(MsgResources.BrowserExtensionVXIsUpToDate, version);
                    }
                    else
                    {
                        this.BrowserExtensionStatusMessage = UIResources.lblBrowserExtensionIsInstalled;
                    }
                    break;
            }

        }

		/// <summary>
		/// A browser change forces an image reset, unlike a display-mode change.
		/// </summary>
		private void webBrowserApplicationValue_PropertyChanged(String key, NSObject sender, NSDictionary e)
        {
            this.applyExternWebsite(true);
        }

        private void applyExternWebsite(Boolean forceImageReset = false)
        {
            Boolean supported;
            // This reads the browser from Connection.WebBrowserApplication, while
            // applyBrowserExtension reads ConnectionModel.WebBrowserApplicationValue.
            WebBrowserApplication selectedBrowser = this.ConnectionModel.Connection.WebBrowserApplication;

			switch (selectedBrowser)
			{
				// Internet Explorer and Edge count as supported only inside the application. For
				// example, Edge with display mode External gives BrowserSupported false, while
				// Firefox is supported in either mode.
				case WebBrowserApplication.InternetExplorer:
				case WebBrowserApplication.Edge:
					supported = !this.IsExternal;
					break;
				default:
					supported = true;
					break;
			}

            this.BrowserSupported = supported;

			this.IsGoogleChrome = selectedBrowser == WebBrowserApplication.Chrome;
            
            // The subtype is the enum name, so Chrome gives "Chrome".
            this.ConnectionModel.ConnectionSubType = selectedBrowser.ToString();
            selectedConnectionSubType = this.ConnectionModel.ConnectionSubType;

            this.applyBrowserExtension();

            // Only the browser-change path and the install-extension refresh pass true; clearing
            // both name and image leaves the entry with no custom image.
            if (forceImageReset)
            {
                this.ConnectionModel.ImageName = String.Empty;
                this.ConnectionModel.Image = null;
            }
        }

        /// <summary>
        /// True only when the extension is enabled and the compare type is ContainedRegex or
        /// FullRegex. Only changes to WebBrowserUrl and EnableWebBrowserExtension rerun this check;
        /// a change of compare type alone does not.
        /// </summary>
        private void updateShowRegex()
        {
			this.ShowRegex = this.ConnectionModel.Web.EnableWebBrowserExtension && (this.ConnectionModel.Connection.Web.BrowserExtensionLinkerCompareType == BrowserExtensionLinkerCompareType.ContainedRegex ||
																					this.ConnectionModel.Connection.Web.BrowserExtensionLinkerCompareType == BrowserExtensionLinkerCompareType.FullRegex);
		}

		#endregion
    }
}
