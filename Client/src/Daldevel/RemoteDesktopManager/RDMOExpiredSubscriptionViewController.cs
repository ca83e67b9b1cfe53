/*
 * Runs the dialog where a user enters a subscription key after the cloud subscription has expired,
 * and reports the outcome. SubscriptionKey is exported for binding, and the submit action sends it
 * trimmed to the connection data source. The submit action then maps the result to text shown
 * through the KVO-backed Message property, or closes the host dialog on success. AwakeFromNib sets
 * up the host's buttons and the two web links, and ReleaseDesignerOutlets disposes those links.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Windows.Forms;
using WebKit;
using Client;
using Client.Controls;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOExpiredSubscriptionViewController")]
	public class RDMOExpiredSubscriptionViewController : BaseViewController
	{
        #region Fields

	    /// <summary>
	    /// Starts empty, so a bound label shows nothing until a submit produces a result.
	    /// </summary>
	    string _message = string.Empty;

        RDMWebLink _wlBuySubscription;

        RDMWebLink _wlMoreInformation;

        #endregion

        #region Properties

        [Export("message")]
        public string Message
        {
            get { return this._message; }
            set
            {
                // The Will/DidChangeValue pair tells key-value observers, such as a label bound to
                // "message", to refresh; without it the new text would not appear.
                this.WillChangeValue("message");
                this._message = value;
                this.DidChangeValue("message");
            }
        }

        string _subscriptionKey;

        /// <summary>
        /// Plain setter with no change notification, so values set in code are not pushed to a
        /// bound field; Initialize makes it empty so the Trim on submit has a string to work on.
        /// </summary>
        [Export("subscriptionKey")]
        public string SubscriptionKey
        {
            get { return this._subscriptionKey; }
            set { this._subscriptionKey = value; }
        }

        /// <summary>
        /// Typed access to base.View; the cast throws if the nib's view is of another class.
        /// </summary>
        public new RDMOExpiredSubscriptionView View
        {
            get { return (RDMOExpiredSubscriptionView)base.View; }
        }

        /// <summary>
        /// Connected when the nib loads; AwakeFromNib dereferences both link outlets unguarded, so
        /// the nib must connect them.
        /// </summary>
        [Outlet]
        RDMWebLink wlBuySubscription
        {
            get { return this._wlBuySubscription; }
            set { this._wlBuySubscription = value; }
        }

        [Outlet]
        RDMWebLink wlMoreInformation
        {
            get { return this._wlMoreInformation; }
            set { this._wlMoreInformation = value; }
        }
		
		#endregion

		#region Constructors

		public RDMOExpiredSubscriptionViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMOExpiredSubscriptionViewController(NSCoder coder) : base(coder)
        {
			
        }

        /// <summary>
        /// Loads the RDMOExpiredSubscriptionView nib from the main bundle.
        /// </summary>
        public RDMOExpiredSubscriptionViewController() : base("RDMOExpiredSubscriptionView", NSBundle.MainBundle)
		{
		}

		#endregion

        #region Base Overrides

        /// <summary>
        /// Handles the submit button. Example: if ApplyLicense throws, the error is logged, the
        /// result becomes UnableToCommunicate, and the default branch shows the UnableToSave
        /// message.
        /// </summary>
        [Action("butSubmitClick:")]
        void SubmitKeyClick(NSObject sender)
        {
            var ds = ConnectionService.DataSource as RDMOConnectionDataSource;

            // With any other data source type there is nothing to apply the key to, so the click
            // does nothing and shows no message.
            if (ds == null)
            {
                return;
            }

            RDMOApplyLicenseResult result;

            try
            {
                // Trim drops surrounding spaces from a pasted key; because it runs inside the try,
                // a null key also ends up in the catch as a communication failure.
                result = ds.ApplyLicense(this.SubscriptionKey.Trim());
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                result = RDMOApplyLicenseResult.UnableToCommunicate;
            }

            switch (result)
            {
                case RDMOApplyLicenseResult.InvalidLicenseKey:
                    this.Message = MsgResources.TheSubscriptionKeyIsInvalid;
                    break;
                case RDMOApplyLicenseResult.Success:
                    // Success sets no message; the dialog closes only when it is hosted.
                    if (DialogHost != null)
                    {
                        this.DialogHost.Close();
                    }
                    break;
                case RDMOApplyLicenseResult.CloudAccountConflict:
                    this.Message = MsgResources.TheSubscriptionIsAlreadyUsed;
                    break;
                case RDMOApplyLicenseResult.IsExpired:
                    this.Message = MsgResources.TheSubscriptionIsExpired;
                    break;
                // Any other result, including UnableToCommunicate, falls back to the generic
                // save-failure text.
                default:
                    this.Message = MsgResources.UnableToSave;
                    break;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (this.DialogHost != null)
            {
                // Cancel is hidden and OK carries the cancel label, so the one visible host button
                // dismisses the dialog while submitting goes through the separate submit action.
                this.DialogHost.CancelButton.Hidden = true;
                this.DialogHost.OKButton.Title = UIResources.butCancel;
            }

            this.wlBuySubscription.NavigateUrl = UrlConsts.CLOUD_BUY;
            this.wlBuySubscription.Campaign = TrackingService.CampaignRDMO;
			this.wlMoreInformation.NavigateUrl = @"https://help.remotedesktopmanager.com/creating_account.html";
			this.wlMoreInformation.Campaign = TrackingService.CampaignRDMO;
        }

        /// <summary>
        /// SubscriptionKey starts empty rather than null.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.SubscriptionKey = string.Empty;
        }
        #endregion

        /// <summary>
        /// Disposes each connected outlet and clears it; the null checks make a repeated call a
        /// no-op.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (wlBuySubscription != null)
            {
                wlBuySubscription.Dispose();
                wlBuySubscription = null;
            }

            if (wlMoreInformation != null)
            {
                wlMoreInformation.Dispose();
                wlMoreInformation = null;
            }
        }
	}
}
