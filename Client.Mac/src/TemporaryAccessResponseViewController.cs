/*
 * Shows a dialog for answering an access request with a given status, then fills in the request's
 * authorization fields when OK is accepted. The constructor stores the request and status.
 * AwakeFromNib relabels the OK button and allows a duration change only for a granted status.
 * OnBeforeOKClick then stamps the request, taking the expiry either from a chosen duration or from
 * the requested one.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TemporaryAccessResponseViewController")]
	public class TemporaryAccessResponseViewController : BaseViewController
	{
		#region Members

		/// <summary>
		/// Set only by the request-taking constructor; the handle and coder constructors leave it
		/// at its default value.
		/// </summary>
		private readonly AccessRequestStatus _Status;

		#endregion

		#region Accessors

		public AccessRequestEntity Request
		{
			get;
			set;
		}

		[Export("canChangeDuration")]
		private bool CanChangeDuration
		{
			get => _CanChangeDuration;
			set
			{
				// Uses the exported key "canChangeDuration" so that bindings observing that key
				// refresh.
				WillChangeValue("canChangeDuration");
				_CanChangeDuration = value;
				DidChangeValue("canChangeDuration");
			}
		}
		private bool _CanChangeDuration;


		[Export("changeAccessDuration")]
		private bool ChangeAccessDuration
		{
			get => _ChangeAccessDuration;
			set
			{
				WillChangeValue(nameof(ChangeAccessDuration));
				_ChangeAccessDuration = value;
				DidChangeValue(nameof(ChangeAccessDuration));
			}
		}
		private bool _ChangeAccessDuration;


		[Export("model")]
		private AccessRequestEntityModel ModelExport
		{
			get => _ModelExport;
			set
			{
				WillChangeValue(nameof(ModelExport));
				_ModelExport = value;
				DidChangeValue(nameof(ModelExport));
			}
		}
		private AccessRequestEntityModel _ModelExport;

		#endregion
		
		#region Constructors

		public TemporaryAccessResponseViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public TemporaryAccessResponseViewController(NSCoder coder) : base(coder) { }

		public TemporaryAccessResponseViewController(AccessRequestEntity request, AccessRequestStatus status) : base("TemporaryAccessResponseViewController", NSBundle.MainBundle)
		{
			Request = request;

			_Status = status;

			// Assigns the backing field directly, so no change notification is sent while
			// constructing.
			_ModelExport = new AccessRequestEntityModel(Request);
		}

		#endregion
		
		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			DialogHost.OKButton.Title = UIResources.butSendResponse;

			// Only a Granted status lets the view offer another duration; any other status leaves
			// the flag false.
			CanChangeDuration = _Status == AccessRequestStatus.Granted;
		}
		
		public override bool OnBeforeOKClick()
		{
			// If the base check rejects the click, the request is returned without any
			// authorization fields set.
			if (!base.OnBeforeOKClick())
				return false;
			
			Request.AuthorizationDate = DateTime.UtcNow;
			// Expiry counts from RequestedDate, not from AuthorizationDate. Without a changed
			// duration, RequestedDuration is read as minutes, so 90 gives RequestedDate plus 1
			// hour 30 minutes. Otherwise the model's selected value is cast to
			// TemporaryAccessDurationLength and turned into a TimeSpan by TemporaryAccessManager.
			Request.AuthorizationExpirationDate = ChangeAccessDuration ? Request.RequestedDate + TemporaryAccessManager.GetTimeSpanFromEnumValue((TemporaryAccessDurationLength)_ModelExport.SelectedAuthorizedAccessDuration.Value) : Request.RequestedDate + TimeSpan.FromMinutes(Request.RequestedDuration);
			// Records who authorized the request from SecurityManager's current user values.
			Request.AuthorizedUserID = SecurityManager.UserInfoIDValue;
			Request.AuthorizedUserName = SecurityManager.CurrentWindowsUserName;
			Request.AuthorizedLoggedUserName = SecurityManager.CurrentLoggedUserName;

			return true;
		}

		#endregion

		#region Overrides

		public new TemporaryAccessResponseView View => (TemporaryAccessResponseView)base.View;

		#endregion
	}
}
