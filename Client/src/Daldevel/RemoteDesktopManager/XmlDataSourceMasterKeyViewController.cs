/*
 * Asks for the master key of an XML data source. The password control's text field is bound to the
 * exported "masterKey" key. Initialize resets MasterKey to an empty string before any input
 * arrives.
 */
using System;
using AppKit;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("XmlDataSourceMasterKeyView")]
	public class XmlDataSourceMasterKeyView : Client.BaseView
	{
        public XmlDataSourceMasterKeyView(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public XmlDataSourceMasterKeyView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }
    
    [Register("XmlDataSourceMasterKeyViewController")]
    public class XmlDataSourceMasterKeyViewController :  BasePasswordViewController
    {
		#region Constructors

		public XmlDataSourceMasterKeyViewController(IntPtr handle) : base(handle) { }
		[Export("initWithCoder:")]
		public XmlDataSourceMasterKeyViewController(NSCoder coder) : base(coder) { }

		public XmlDataSourceMasterKeyViewController() : base("XmlDataSourceMasterKeyView") { }

		#endregion

		[Outlet]
		Client.HeaderView headerView { get; set; }

		[Outlet]
		RDMPasswordView pvMasterkey { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (pvMasterkey != null)
			{
				pvMasterkey.Dispose();
				pvMasterkey = null;
			}
		}

		private string masterKey;

		/// <summary>
		/// The value arrives from the bound field. The setter raises no change notification, so
		/// setting it from code does not update the field.
		/// </summary>
		[Export("masterKey")]
		public string MasterKey
		{
			get { return masterKey; }
			set { masterKey = value; }
		}

		public new XmlDataSourceMasterKeyView View { get { return (XmlDataSourceMasterKeyView)base.View; } }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			headerView.Title = UIResources.FrmXmlDataSourceMasterKey_WizardTitle;
			headerView.Image = ImageResources.RibbonLockLarge;
			pvMasterkey.ShowOptionButton = false;
            // No binding options are passed, so unlike the SQLite password fields there is no
            // continuous-update option and MasterKey changes when editing ends rather than on each
            // keystroke.
            pvMasterkey.TextField.Bind("value", this, "masterKey", ObjectHelper.NSDictionaryEmpty);
		}

        /// <summary>
        /// The empty default makes MasterKey read as an empty string, not null, if the dialog
        /// closes before anything is typed.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            MasterKey = string.Empty;
        }

	}
}
