/*
 * Collects an S3 bucket name and region. The provider-specific region list is fetched when the
 * controller is constructed for a provider, and its first region is preselected. After the nib
 * loads, the header is set and, inside a dialog, the OK button's enabled state is bound to the
 * name through IsNotNullNorEmptyTransformer.
 */
using System;

using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("S3BucketSettingsViewController")]
	public class S3BucketSettingsViewController : BaseViewController
	{
		/// <summary>
		/// Only the provider constructor fills this array; the handle and coder constructors leave
		/// both it and Region null.
		/// </summary>
		readonly string[] regions;
		string name;
		string region;

		[Export("name")]
		public string Name
		{
			get { return this.name; }
			set
			{
				WillChangeValue("name");
				this.name = value;
				DidChangeValue("name");
			}
		}

		[Export("region")]
		public string Region
		{
			get { return this.region; }
			// Posts KVO notifications so anything bound to "region" sees changes, including the
			// preselection made in the constructor.
			set
			{
				WillChangeValue("region");
				this.region = value;
				DidChangeValue("region");
			}
		}

		[Export("regions")]
		public string[] Regions
		{
			get { return this.regions; }
		}

		public new S3BucketSettingsView View { get { return (S3BucketSettingsView)base.View; } }

		// Called when created from unmanaged code
		public S3BucketSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public S3BucketSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		// Call to load from the XIB/NIB file
		public S3BucketSettingsViewController(S3ProviderType providerType) : base("S3BucketSettingsViewController", NSBundle.MainBundle)
		{
			this.regions = S3Manager.GetRegionArray(providerType);
			// With an empty region list, no region is preselected and Region stays null.
			if (this.regions.Length > 0)
			{
				this.Region = this.regions[0];
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.hvHeaderView.Title = UIResources.FrmS3BucketSettings_WizardTitle;
			this.hvHeaderView.Image = ImageResources.SessionS3ConsoleLarge;
			
			// Skipped when no dialog host is attached, so the OK button is not tied to the name.
			if (this.DialogHost != null)
				this.DialogHost.OKButton.Bind("enabled", this, "name", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
		}

		#region Views

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		#endregion

		void ReleaseDesignerOutlets()
		{
			if (this.hvHeaderView != null)
			{
				this.hvHeaderView.Dispose();
				this.hvHeaderView = null;
			}
		}
	}
}
