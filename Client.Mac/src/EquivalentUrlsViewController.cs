/*
 * Controller for the equivalent URLs page. It holds a URL string exposed to bindings under the key
 * "urls", and it sets its header image and title once the nib has loaded.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Helpers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register (nameof(EquivalentUrlsViewController))]
	public partial class EquivalentUrlsViewController : BaseViewController
	{
		string urls;

		public EquivalentUrlsViewController (IntPtr handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public EquivalentUrlsViewController (NSCoder coder) : base (coder) {}

		public EquivalentUrlsViewController () : base (nameof(EquivalentUrlsViewController), NSBundle.MainBundle)
		{
		}
		public EquivalentUrlsViewController (string urls) : base (nameof(EquivalentUrlsViewController), NSBundle.MainBundle)
		{
			this.urls = urls;
		}

		/// <summary>
		/// The getter turns null or empty into an empty string and converts line feeds to
		/// Environment.NewLine. The setter stores the value unchanged and wraps it in change
		/// notifications so that bound controls refresh.
		/// </summary>
		[Export("urls")]
		public string Urls {
			get {
				if(String.IsNullOrEmpty(urls) == true)
				{
					return string.Empty;
				}

				return urls.Replace("\n", Environment.NewLine);
			}
			set {
				this.WillChangeValue("urls");
				this.urls = value;
				this.DidChangeValue("urls");
			}
		}

		public new EquivalentUrlsView View
		{
			get { return (EquivalentUrlsView)base.View; }
		}

		public override void AwakeFromNib ()
		{

			this.hvHeaderView.Image = ImageResources.DataEntryWebLarge;
			this.hvHeaderView.Title = UIResources.FrmDataEntryEquivalentURLs_WizardTitle;
		}
	}
}
