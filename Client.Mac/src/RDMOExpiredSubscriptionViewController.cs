/*
 * Backs a dialog shown when an online subscription has run out, where the user can enter a new
 * subscription key or follow the store and information links. AwakeFromNib sets up the host's
 * buttons and both link outlets once the nib is loaded, and Initialize clears the key. The key
 * reaches SubscriptionKey through the exported property. The submit action passes it to the
 * current data source, then either closes the host or sets Message, whose change notifications let
 * bound views show the outcome.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;


namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOExpiredSubscriptionViewController")]
	public partial class RDMOExpiredSubscriptionViewController : BaseViewController
	{
		private RDMWebLink _wlBuySubscription;
		private RDMWebLink _wlMoreInformation;
        private string _message = String.Empty;
		private string subscriptionKey;

		public RDMOExpiredSubscriptionViewController(IntPtr handle) :
			base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMOExpiredSubscriptionViewController(NSCoder coder)
			: base(coder)
		{
		}

		public RDMOExpiredSubscriptionViewController() : base("RDMOExpiredSubscriptionView", NSBundle.MainBundle)
		{
		}

		[Outlet]
		private RDMWebLink wlBuySubscription {
			get { return this._wlBuySubscription; }
			set 
			{
				_wlBuySubscription = value;
			}
		}

		[Outlet]
		private RDMWebLink wlMoreInformation {
			get { return this._wlMoreInformation; }
			set 
			{
				_wlMoreInformation = value;
			}
		}

		[Export("message")]
		public string Message 
		{
			get { return _message; }
			set 
			{
				// Raising will/did change around the assignment lets Cocoa bindings observing the
				// "message" key refresh; assigning the field alone would leave bound views stale.
				this.WillChangeValue("message");

				_message = value;

				this.DidChangeValue("message");
			}
		}
		
		[Export("subscriptionKey")]
		public string SubscriptionKey 
		{
			get { return this.subscriptionKey; }
			set {
				subscriptionKey = value;
			}
		}
		
		public new RDMOExpiredSubscriptionView View
		{
			get
			{
				return (RDMOExpiredSubscriptionView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            // With no DialogHost only the button setup is skipped. Otherwise Cancel is hidden and
            // OK is relabelled Cancel, so the single visible host button dismisses the dialog.
            if (this.DialogHost != null)
            {
                this.DialogHost.CancelButton.Hidden = true;
                this.DialogHost.OKButton.Title = UIResources.butCancel;
            }
           
            this.wlBuySubscription.NavigateUrl = UrlConsts.DALDEVEL_STORE;
            this.wlBuySubscription.Campaign = Kernel.TrackingService.CampaignRDMO;

            this.wlMoreInformation.NavigateUrl = "https://remotedesktopmanager.com/Home/compare-editions#rdmof";
            this.wlMoreInformation.Campaign = Kernel.TrackingService.CampaignRDMO;
        }

        protected override void Initialize()
        {
            base.Initialize();
            this.SubscriptionKey = string.Empty;
        }

		[Action("butSubmitClick:")]
		void ButSubmitClick(NSObject sender)
		{
		    // Only an RDMOConnectionDataSource can apply a license; with any other data source the
		    // click does nothing and Message is left unchanged.
		    var dataSource = Kernel.ConnectionService.DataSource as RDMOConnectionDataSource;
		    if (dataSource == null)
		        return;
		    

			RDMOApplyLicenseResult result;
		    
			try
			{
					// Surrounding whitespace is trimmed from the key before it is sent.
					result = dataSource.ApplyLicense(this.SubscriptionKey.Trim());
			}
			catch (Exception ex)
			{
			    LogManager.LogError(ex);
				// Any exception is logged and mapped to Error, which reaches the default branch
				// and shows the generic UnableToSave message.
				result = RDMOApplyLicenseResult.Error;
			}

			switch (result)
			{
				case RDMOApplyLicenseResult.InvalidSubscriptionKey:
                    this.Message = MsgResources.TheSubscriptionKeyIsInvalid;
					break;
				case RDMOApplyLicenseResult.Ok:
                    // On success the dialog closes and no message is set; with no DialogHost
                    // nothing visible happens.
                    this.DialogHost?.Close();
			        break;
				case RDMOApplyLicenseResult.AlreadyInUse:
                    this.Message = MsgResources.TheSubscriptionIsAlreadyUsed;
					break;
				case RDMOApplyLicenseResult.SubscriptionExpired:
                    this.Message = MsgResources.TheSubscriptionIsExpired;
					break;
				default:
				    this.Message = MsgResources.UnableToSave;
					break;
			}
		}
	}
}
