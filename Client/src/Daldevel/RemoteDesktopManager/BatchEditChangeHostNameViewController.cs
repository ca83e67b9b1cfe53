/*
 * Drives a dialog page that collects one host name for a batch edit. AwakeFromNib fills the
 * header, renames the dialog host's OK button and binds its enabled state to the hostName key.
 * Because HostName raises key-value notifications, every assignment to it re-evaluates whether OK
 * is enabled. DialogHost and headerView must already be set when AwakeFromNib runs.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditChangeHostNameViewController")]
    public class BatchEditChangeHostNameViewController : Client.BaseViewController
    {
        #region Fields

		string m_hostName;
		
		#endregion

		#region Constructors

        public BatchEditChangeHostNameViewController(System.IntPtr handle)
            : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public BatchEditChangeHostNameViewController(NSCoder coder)
            : base(coder)
        {

        }

        /// <summary>
        /// Used from code: loads the nib named after this controller from the main bundle.
        /// </summary>
        public BatchEditChangeHostNameViewController()
            : base("BatchEditChangeHostNameViewController", NSBundle.MainBundle)
        {

        }

		#endregion

		#region Outlets

		[Outlet]
		Client.HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		#endregion
		
		#region Properties

		[Export("hostName")]
		public string HostName
		{
			get
			{
				return m_hostName;
			}
			set
			{
				// Without the will/did pair, the OK button's binding would not see values assigned
				// through this setter.
				this.WillChangeValue("hostName");
				m_hostName = value;
				this.DidChangeValue("hostName");
			}
		}
		
		public new BatchEditChangeHostNameView View
		{
			get
			{
				return (BatchEditChangeHostNameView)base.View;
			}
		}
		
		#endregion

		#region Methods

		public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmBatchEditChangeHostName_WizardTitle;
            headerView.Image = Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonSessionLarge;
            DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butSave;
			// OK's enabled state takes hostName after StringNotNullOrEmptyValueTransformer
			// converts it, and refreshes on each change notification from HostName.
			this.DialogHost.OKButton.Bind("enabled".ToNSString(), this, "hostName", NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(), Client.AppkitConstants.NSValueTransformerBindingOption));
		}
		
		#endregion
	}
}
