/*
 * Controller for the web connection tab, loaded from its own nib around a web data source. When
 * the view loads, it binds the password field to the model's Password and binds the password
 * view's visibility to the negated IsNew. Before OK is accepted, it checks that the model's
 * FileName is a valid web URL. Models that are not web models pass without checks.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presentation.ViewModels;
using Daldevel.RemoteDesktopManager.Presentation.ViewModels.Applications;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("WebConnectionTabViewController")]
	public class WebConnectionTabViewController : BgalvoTecSourceViewController
	{
		#region Constructors

		public WebConnectionTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WebConnectionTabViewController(NSCoder coder) : base(coder)
		{
		}

		public WebConnectionTabViewController (WebConnectionDataSource dataSource) : base ("WebConnectionTabViewController", NSBundle.MainBundle, dataSource)
		{

		}

		#endregion

		#region Properties

		public new WebConnectionTabView View => (WebConnectionTabView) base.View;

		#endregion

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			// NSNumber 1 turns on continuous updates, so each keystroke reaches Model.Password.
			pvPassword.TextField.Bind ("value".ToNSString (), ConnectionDataSource, "Model.Password", NSDictionary.FromObjectAndKey (NSNumber.FromInt32 (1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			// Negated, so the password view is visible only while IsNew is false.
			pvPassword.Bind ("visible".ToNSString (), this, "this.IsNew", NSDictionary.FromObjectAndKey (AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
		}

		/// <summary>
		/// Returns true without validating when the model is not a WebConnectionDataSourceModel.
		/// Unlike the SQLite tab, it does not consult the base check.
		/// </summary>
		public override bool OnBeforeOKClick ()
		{
			var webDataSource = ConnectionDataSource as WebConnectionDataSourceModel;
			if (webDataSource == null)
			{
				return true;
			}

			// FileName holds the URL for web sources; an invalid one shows a validation message
			// and blocks OK.
			if (!ValidationHelper.IsValidWebUrl(webDataSource.FileName))
			{
				Kernel.UIService.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.ThisNameIsNotAValidUrl);
				return false;
			}

			return true;
		}

		[Outlet]
		private Client.Controls.RDMPasswordView pvPassword
		{
			get;
			set;
		}

		private void CleanUp ()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose ();
				pvPassword = null;
			}
		}
	}
}
