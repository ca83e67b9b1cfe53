/*
 * Defines the dialog page for entering an S3 bucket name and region. The controller is created for
 * a provider type, loads that provider's region list once and preselects the first region. Name
 * and region are KVO-compliant properties for the nib's controls, and the read-only regions array
 * feeds the region choices. On awake, the header is set and, inside a dialog, the OK button is
 * enabled only while the name is non-empty.
 */
using System;
using AppKit;
using Client;
using Core.Interop;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("S3BucketSettingsView")]
    public partial class S3BucketSettingsView : BaseView
    {
        public S3BucketSettingsView (IntPtr handle) : base (handle)
        {
		}

		[Export("initWithCoder:")]
		public S3BucketSettingsView(NSCoder coder)
			: base(coder)
		{

		}
    }

    [Register("S3BucketSettingsViewController")]
	public partial class S3BucketSettingsViewController : BaseViewController
	{
		public S3BucketSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public S3BucketSettingsViewController(NSCoder coder)
			: base(coder)
		{
			
		}


        private readonly string[] _regions;
        private string _name;
        private string _region;

		public S3BucketSettingsViewController(S3ProviderType providerType) : base("S3BucketSettingsViewController",NSBundle.MainBundle)
		{
            // The region list stays fixed for the controller's lifetime. If it is empty, Region
            // stays null until the user or caller sets it.
            _regions = S3Manager.GetRegionArray(providerType);
            if (_regions.Length > 0)
            {
                Region = _regions[0];
            }
		}

		[Export("name")]
		public string Name
		{
			get { return _name; }
			set
			{
				WillChangeValue("name");
				_name = value;
				DidChangeValue("name");
			}
		}

        [Export("region")]
        public string Region
        {
            get { return _region; }
            set
            {
                WillChangeValue("region");
                _region = value;
                DidChangeValue("region");
            }
        }

        [Export("regions")]
        public string[] Regions => _regions;

        public new S3BucketSettingsView View
		{
			get { return (S3BucketSettingsView)base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            hvHeaderView.Title = Properties.UIResources.FrmS3BucketSettings_WizardTitle;
            hvHeaderView.Image = ImageResources.SessionS3ConsoleLarge;

			if (DialogHost != null)
			{
                // Region is not part of this binding, so OK depends on the name alone.
                DialogHost.OKButton.Bind(new NSString(nameof(DialogHost.OKButton.Enabled)), this, "name", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
		}
	}
}
