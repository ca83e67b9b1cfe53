/*
 * Runs the dialog in which an authorizer answers a temporary access request. The request
 * constructor stores the request and the chosen status and wraps the request in a model right
 * away, so bindings find it when the nib loads. AwakeFromNib allows the duration to be changed
 * only for an Approved status. On OK, OnBeforeOKClick stamps the authorization date, computes the
 * expiry from the request's RequestedDate, and records the current user as the authorizer.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TemporaryAccessResponseView")]
    public class TemporaryAccessResponseView : BaseView
    {
        public TemporaryAccessResponseView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TemporaryAccessResponseView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("TemporaryAccessResponseViewController")]
    public class TemporaryAccessResponseViewController : BaseViewController
    {
        private Client.Scaffolds.AccessRequestEntityModel m_accessRequestEntityModel;
        /// <summary>
        /// Set only by the request constructor; the handle and coder constructors leave it at the
        /// enum default.
        /// </summary>
        private readonly AccessRequestStatus m_accessRequestStatus;
        private bool m_canChangeDuration;
        private bool m_changeAccessDuration;

        public AccessRequestEntity Request { get; set; }

        public new TemporaryAccessResponseView View => (TemporaryAccessResponseView)base.View;

        [Export("canChangeDuration")]
        private bool CanChangeDuration
        {
            get => this.m_canChangeDuration;
            set
            {
                this.WillChangeValue("canChangeDuration");
                this.m_canChangeDuration = value;
                this.DidChangeValue("canChangeDuration");
            }
        }

        [Export("changeAccessDuration")]
        private bool ChangeAccessDuration
        {
            get => this.m_changeAccessDuration;
            set
            {
                this.WillChangeValue("changeAccessDuration");
                this.m_changeAccessDuration = value;
                this.DidChangeValue("changeAccessDuration");
            }
        }

        [Export("model")]
        private Client.Scaffolds.AccessRequestEntityModel Model
        {
            get => this.m_accessRequestEntityModel;
            set
            {
                this.WillChangeValue("model");
                this.m_accessRequestEntityModel = value;
                this.DidChangeValue("model");
            }
        }

        #region Constructors

        // Called when created from unmanaged code
        public TemporaryAccessResponseViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TemporaryAccessResponseViewController(NSCoder coder) : base(coder)
        {
        }

        // Called when created directly from a XIB file
        public TemporaryAccessResponseViewController(AccessRequestEntity request, AccessRequestStatus status) : base("TemporaryAccessResponseView", NSBundle.MainBundle)
        {
            this.Request = request;
            this.m_accessRequestStatus = status;
            this.m_accessRequestEntityModel = new Client.Scaffolds.AccessRequestEntityModel(this.Request);
        }

        #endregion

        #region Method overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.DialogHost.OKButton.Title = UIResources.butSendResponse;
            // Exposed through canChangeDuration so bound controls for a new duration are usable
            // only when the status is Approved.
            this.CanChangeDuration = (this.m_accessRequestStatus == AccessRequestStatus.Approved);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // The expiry is measured from RequestedDate, not from now: a request made at 09:00
            // with a 4-hour span expires at 13:00 even if it is answered at 11:00.
            var currentDateTime = DateTime.UtcNow;
            this.Request.AuthorizationDate = currentDateTime;
            // With changeAccessDuration set, the model must hold a
            // SelectedAuthorizedAccessDuration, since .Value on an empty nullable throws;
            // otherwise the original RequestedDuration is kept.
            this.Request.AuthorizationExpirationDate = this.ChangeAccessDuration ? this.Request.RequestedDate + TemporaryAccessManager.GetTimeSpanFromEnumValue((TemporaryAccessDurationLength)this.m_accessRequestEntityModel.SelectedAuthorizedAccessDuration.Value) : this.Request.RequestedDate + this.Request.RequestedDuration;
			// The authorizer fields come from the session answering the request, not from the
			// requester stored earlier.
			this.Request.AuthorizedUserID = SecurityManager.UserInfoIDValue;
			this.Request.AuthorizedUserName = SecurityManager.CurrentWindowsUserName;
			this.Request.AuthorizedLoggedUserName = SecurityManager.CurrentLoggedUserName;

            return true;
        }

        #endregion
    }
}
