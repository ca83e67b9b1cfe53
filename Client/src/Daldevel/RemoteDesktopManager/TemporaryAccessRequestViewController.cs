/*
 * Runs the dialog in which the current user asks for temporary access to a connection. The Guid
 * constructor builds a pending AccessRequestEntity and looks up the connection. AwakeFromNib wraps
 * the request in a model for bindings and enables the choice of authorizer unless the connection's
 * authorizer setting is Administrator. On OK, OnBeforeOKClick runs the base check, then
 * ValidateModel, then UpdateRequestEntity, which stamps the dates and chooses RequestedToID. The
 * list of authorizers is built on first read and cached for the controller's lifetime.
 */
using AppKit;
using System;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using System.Linq;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Root view type loaded from the TemporaryAccessRequestView nib; the controller's View
    /// property casts back to it.
    /// </summary>
    [Register("TemporaryAccessRequestView")]
    public class TemporaryAccessRequestView : BaseView
    {
        public TemporaryAccessRequestView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TemporaryAccessRequestView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("TemporaryAccessRequestViewController")]
    public class TemporaryAccessRequestViewController : BaseViewController
    {
        /// <summary>
        /// Only the Guid constructor assigns this, so controllers built through the handle or coder
        /// constructors keep it null.
        /// </summary>
        private readonly Connection m_connection;
        private Client.Scaffolds.AccessRequestEntityModel m_accessRequestEntityModel;
        private bool m_authorizersSelectionEnabled;
        private bool m_sendToAllUserRoles;

        public AccessRequestEntity Request { get; set; }

        public new TemporaryAccessRequestView View => (TemporaryAccessRequestView)base.View;

        #region Constructors

        // Called when created from unmanaged code
        public TemporaryAccessRequestViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TemporaryAccessRequestViewController(NSCoder coder) : base(coder)
        {
        }

        // Called when created directly from a XIB file
        public TemporaryAccessRequestViewController(System.Guid connectionID, AccessRequestAction action) : base("TemporaryAccessRequestView", NSBundle.MainBundle)
        {
            // The request is filled from the Guid itself, so it does not depend on the connection
            // lookup on the next line.
            this.CreateAccessRequestEntity(connectionID, action);
            this.m_connection = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID);
        }

        #endregion

        #region Method overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.hvHeader.Title = UIResources.FrmTemporaryAccessRequest_WizardTitle;

            // Request must already be set, because the model is built around it and the bindings
            // read dates and durations through accessRequestEntityModel.
            this.accessRequestEntityModel = new Client.Scaffolds.AccessRequestEntityModel(this.Request);
            this.DialogHost.OKButton.Title = UIResources.butSendRequest;
            // With the Administrator setting there is only one possible recipient, so the
            // authorizer choice is disabled; every other setting enables it.
            this.AuthorizersSelectionEnabled = (TemporaryAccessManager.GetTemporaryAccessAuthorizer(this.m_connection) != TemporaryAccessAuthorizer.Administrator);
            // Going through the property raises the change notifications, so a control bound to
            // sendToAllUserRoles starts unchecked.
            this.SendToAllUserRoles = false;
        }

        /// <summary>
        /// A false result from either check is returned at once, so Request is only changed after
        /// the base check and validation both pass.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (!this.ValidateModel())
            {
                return false;
            }

            this.UpdateRequestEntity();

            return true;
        }

        #endregion

        #region Properties

        [Export("accessRequestEntityModel")]
        private Client.Scaffolds.AccessRequestEntityModel accessRequestEntityModel
        {
            get => this.m_accessRequestEntityModel;
            set
            {
                this.WillChangeValue("accessRequestEntityModel");
                this.m_accessRequestEntityModel = value;
                this.DidChangeValue("accessRequestEntityModel");
            }
        }

        [Export("authorizersSelectionEnabled")]
        private bool AuthorizersSelectionEnabled
        {
            get => this.m_authorizersSelectionEnabled;
            set
            {
                this.WillChangeValue("authorizersSelectionEnabled");
                this.m_authorizersSelectionEnabled = value;
                this.DidChangeValue("authorizersSelectionEnabled");
            }
        }

        /// <summary>
        /// Administrator gives a single element with no user. Custom tries each stored authorizer
        /// string as a role through RoleManager.GetRole, then as a user whose ID string equals it,
        /// and strings that match neither are dropped. Any other setting gives an empty array. The
        /// result is cached, so later changes to the connection's settings are not picked up.
        /// </summary>
        [Export("availableTemporaryAccessAuthorizers")]
        private NSArray AvailableTemporaryAccessAuthorizers
        {
            get
            {
                if (this._availableTemporaryAccessAuthorizers == null)
                {
                    var list = new List<NSObject>();
                    var eAuthorizer = TemporaryAccessManager.GetTemporaryAccessAuthorizer(this.m_connection);
                    switch (eAuthorizer)
                    {
                        case TemporaryAccessAuthorizer.Administrator:
                            list.Add(new TemporaryAccessAuthorizerElement());
                            break;
                        case TemporaryAccessAuthorizer.Custom:
                            var strAuthorizers = TemporaryAccessManager.GetTemporaryAccessCustomAuthorizers(this.m_connection);
                            foreach (var authorizer in strAuthorizers)
                            {
                                var selectedAuthorizer = authorizer;
                                // SingleOrDefault returns null when no user matches and throws if
                                // two users share that ID string.
                                var securityEntity = RoleManager.GetRole(selectedAuthorizer) ?? UserManager.GetAllUsers(false)
                                                                                                           .SingleOrDefault(x => string.Equals(x.ID.ToString(), selectedAuthorizer));
                                if (securityEntity != null)
                                {
                                    list.Add(new TemporaryAccessAuthorizerElement(securityEntity));
                                }
                            }

                            break;
                    }

                    this._availableTemporaryAccessAuthorizers = NSArray.FromNSObjects(list.ToArray());
                }

                return this._availableTemporaryAccessAuthorizers;
            }
        }

        private NSArray _availableTemporaryAccessAuthorizers;

        /// <summary>
        /// A null coming from the bound control is replaced by the first element of the available
        /// list, so under the Administrator setting the selection becomes the administrator
        /// element.
        /// </summary>
        [Export("selectedTemporaryAccessAuthorizer")]
        private TemporaryAccessAuthorizerElement SelectedTemporaryAccessAuthorizer
        {
            get => this.selectedAuthorizer;
            set
            {
                this.WillChangeValue("selectedTemporaryAccessAuthorizer");
                if (value == null)
                {
                    this.selectedAuthorizer = this.AvailableTemporaryAccessAuthorizers.GetItem<TemporaryAccessAuthorizerElement>(0);
                }
                else
                {
                    this.selectedAuthorizer = value;
                }
                this.DidChangeValue("selectedTemporaryAccessAuthorizer");
            }
        }

        /// <summary>
        /// Stays null until the bound control or other code assigns
        /// SelectedTemporaryAccessAuthorizer.
        /// </summary>
        private TemporaryAccessAuthorizerElement selectedAuthorizer;

        [Export("sendToAllUserRoles")]
        private bool SendToAllUserRoles
        {
            get => this.m_sendToAllUserRoles;
            set
            {
                this.WillChangeValue("sendToAllUserRoles");
                this.m_sendToAllUserRoles = value;
                this.DidChangeValue("sendToAllUserRoles");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Only the requester's identity, the action and the Pending status are set here; the dates
        /// and RequestedToID are filled in by UpdateRequestEntity when OK is pressed.
        /// </summary>
        private void CreateAccessRequestEntity(Guid connectionID, AccessRequestAction action)
        {
            this.Request = new AccessRequestEntity
            {
                ConnectionID = connectionID.ToString(),
                RequestedAction = action,
                RequestedUserID = SecurityManager.UserInfoIDValue,
                RequestedUserName = SecurityManager.CurrentWindowsUserName,
                RequestedLoggedUserName = SecurityManager.CurrentLoggedUserName,
                Status = AccessRequestStatus.Pending
            };
        }

        private void UpdateRequestEntity()
        {
            // One timestamp is used for both dates, so the expiry minus RequestedDate is exactly
            // the chosen span: if the span is 2 hours, a request made at 10:00 UTC expires at
            // 12:00 UTC.
            var currentDateTime = DateTime.UtcNow;
            this.Request.RequestedDate = currentDateTime;
            var durationLength = (TemporaryAccessDurationLength)this.m_accessRequestEntityModel.SelectedAccessDuration;
            this.Request.RequestedExpirationDate = currentDateTime + TemporaryAccessManager.GetTimeSpanFromEnumValue(durationLength);

            var authorizer = TemporaryAccessManager.GetTemporaryAccessAuthorizer(this.m_connection);
            // Administrator and "send to all" each store their own fixed constant; otherwise the
            // selected element's user ID is used, or an empty string when it has no user. A
            // setting other than these two leaves RequestedToID unchanged.
            switch (authorizer)
            {
                case TemporaryAccessAuthorizer.Administrator:
                    this.Request.RequestedToID = "00000000-aaaa-0000-0000-000000000000";
                    break;
                case TemporaryAccessAuthorizer.Custom:
                    if (this.SendToAllUserRoles)
                    {
                        this.Request.RequestedToID = "00000000-ffff-0000-0000-000000000000";
                    }
                    else
                    {
                        // When called from OnBeforeOKClick, ValidateModel has already rejected a
                        // selection without a user on this path.
                        var authorizer2 = this.SelectedTemporaryAccessAuthorizer.UserEntity;
                        this.Request.RequestedToID = authorizer2 != null ? authorizer2.ID.ToString() : String.Empty;
                    }

                    break;
            }
        }

        /// <summary>
        /// A user must be chosen only when the request is not sent to all roles and the authorizer
        /// setting is not Administrator; otherwise an error message is shown and false is returned.
        /// </summary>
        private bool ValidateModel()
        {
            if (!this.SendToAllUserRoles)
            {
                if (TemporaryAccessManager.GetTemporaryAccessAuthorizer(this.m_connection) != TemporaryAccessAuthorizer.Administrator)
                {
                    if (this.SelectedTemporaryAccessAuthorizer.UserEntity == null)
                    {
                        var messageResult = UIManager.ShowErrorMessage(MsgResources.YouMustChooseAnAuthorizer);

                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares by ID string, so two elements without a user compare equal because they share
        /// the fixed administrator ID.
        /// </summary>
        private bool IsSelectedAuthorizer(TemporaryAccessAuthorizerElement element)
        {
            return element.ID == this.selectedAuthorizer.ID;
        }

        #endregion

        #region Outlets

        [Outlet]
        private HeaderView hvHeader { get; set; }

        /// <summary>
        /// Disposes the header outlet and clears it, so a repeated call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Wraps one entry of the authorizer popup; an element without a UserEntity stands for the
        /// administrator choice.
        /// </summary>
        private class TemporaryAccessAuthorizerElement : NSObject
        {
            public TemporaryAccessAuthorizerElement()
            {
                this.UserEntity = null;
            }

            public TemporaryAccessAuthorizerElement(UserEntity userEntity)
            {
                this.UserEntity = userEntity;
            }

            /// <summary>
            /// Gives a fixed constant for the administrator element and the user's ID string
            /// otherwise, which is what IsSelectedAuthorizer compares.
            /// </summary>
            public string ID
            {
                get
                {
                    if (this.UserEntity == null)
                    {
                        return "ADMINISTRATOR_ID";
                    }

                    return this.UserEntity.ID.ToString();
                }
            }

            public UserEntity UserEntity { get; private set; }

            /// <summary>
            /// Exported so the bound popup can show the administrator label or the user's Display
            /// value.
            /// </summary>
            [Export("text")]
            private string Text
            {
                get
                {
                    if (this.UserEntity == null)
                    {
                        return UIResources.lblAdministratorOnly;
                    }

                    return this.UserEntity.Display;
                }
            }
        }

        #endregion
    }
}
