/*
 * A dialog step that collects one host name for a batch edit. When the nib wakes, it sets the
 * header title and image and renames the host dialog's OK button to Save. It then binds the
 * button's enabled state to this controller's "hostName" key. Because of that binding, the Save
 * button follows every value assigned through HostName, with no event handlers involved.
 */
using System;
using AppKit;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditChangeHostNameViewController")]
    public class BatchEditChangeHostNameViewController : BaseViewController
    {
        #region UI Outlets

        [Outlet]
        private HeaderView headerView { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }
        #endregion UI Outlets
        #region Private Members

        /// <summary>
        /// Backing field for HostName. It should only be written through the property setter so
        /// that key-value observers are notified.
        /// </summary>
        private string _hostName;
        #endregion Private Members

        #region Properties

        public BatchEditChangeHostNameView View => (BatchEditChangeHostNameView)base.View;

        [Export("hostName")]
        public string HostName
        {
            get { return _hostName; }
            set
            {
                // The Will/DidChangeValue pair around the assignment is what lets the OK button's
                // "enabled" binding see the new value. The key string must match the Export name
                // "hostName". Writing _hostName directly would leave the Save button stale.
                WillChangeValue("hostName");
                _hostName = value;
                DidChangeValue("hostName");
            }
        }

        #endregion Properties

        #region Constructor

        public BatchEditChangeHostNameViewController(IntPtr handle) : base(handle)
        {
        }

        // NOTE: keep this, important, because implement before established on UIView in storyboard as its initializer and used to send bindings
        [Export("initWithCoder:")]
        public BatchEditChangeHostNameViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named "BatchEditChangeHostNameViewController" from the main bundle.
        /// AwakeFromNib then runs once the outlets are connected.
        /// </summary>
        public BatchEditChangeHostNameViewController() : base("BatchEditChangeHostNameViewController", NSBundle.MainBundle)
        {
        }

        #endregion Constructor
        #region Public Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.FrmBatchEditChangeHostName_WizardTitle;
            headerView.Image = ImageResources.RibbonSessionLarge;
            DialogHost.OKButton.Title = UIResources.butSave;
           
            // Binds the OK button's "enabled" to this controller's "hostName", passing the value
            // through a StringNotNullOrEmptyValueTransformer. Each HostName change therefore
            // re-evaluates the button's state.
            DialogHost.OKButton.Bind("enabled", this, "hostName", NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(), AppkitConstants.NSValueTransformerBindingOption));
        }

        #endregion Public Methods
    }
}
