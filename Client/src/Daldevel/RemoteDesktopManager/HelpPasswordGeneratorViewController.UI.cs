/*
 * Shows the password generator's help text in a web view. On wake it loads an HTML document read
 * through ManifestManager and, when hosted in a dialog, reduces the dialog's buttons to a single
 * Close button.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Foundation;
	using Managers;
	using Newtonsoft.Json;
	using System;
    using System.Runtime.CompilerServices;
    using Utils;
	using WebKit;

    [Register (nameof(HelpPasswordGeneratorViewController))]
	public class HelpPasswordGeneratorViewController : BaseViewController
	{
		#region Constructors

		public HelpPasswordGeneratorViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public HelpPasswordGeneratorViewController (NSCoder coder) : base (coder)
		{
		}

		public HelpPasswordGeneratorViewController () : base ("HelpPasswordGeneratorViewController", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Outlets

		[Outlet]
		WebView wvBrowser { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (wvBrowser != null)
			{
				wvBrowser.Dispose ();
				wvBrowser = null;
			}
		}
		#endregion

		#region Methods

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// Without a dialog host the buttons are left as they are; with one, OK is relabelled
			// as close and Cancel is hidden, leaving OK as the one visible button of the pair.
			if (DialogHost != null)
			{
				DialogHost.OKButton.Title = Properties.UIResources.butClose;
				DialogHost.CancelButton.Hidden = true;
			}

			string readme = ManifestManager.GetText("~PasswordGenerator_Readme.htm");
			wvBrowser.MainFrame.LoadHtmlString(readme, null);
        }

		#endregion

		#region Properties
		public new HelpPasswordGeneratorView View
		{
			get { return (HelpPasswordGeneratorView)base.View; }
		}

		#endregion
	}
}
