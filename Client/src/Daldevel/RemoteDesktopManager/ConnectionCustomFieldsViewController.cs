/*
 * Binds a connection's meta information to the nib's object controller so the view can edit five
 * custom fields, and manages the field titles around that edit. AwakeFromNib and
 * ConnectionDidChange both route to OnConnectionEntryChanged, which sets the controller's content
 * and fills any blank title with its localized default label. OnBeforeOKClick reverses that: a
 * title still equal to its default label is cleared to an empty string before the base class
 * decides whether OK may proceed, so a title the user never changed is saved as empty.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionCustomFieldsViewController")]
    public class ConnectionCustomFieldsViewController : ConnectionModelViewController
    {
        #region Variables
        private NSObjectController _ocConnectionMetaInfo;
        private bool _isEditable;
        private ConnectionEditMode _connectionEditMode;
        #endregion

        #region Constructors
        public ConnectionCustomFieldsViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionCustomFieldsViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionCustomFieldsViewController(ConnectionEditMode connectionEditMode)
            : base("ConnectionCustomFieldsView")
        {
            ConnectionEditMode = connectionEditMode;
            // Any mode other than View makes the page editable; for example, an edit mode gives
            // true and View gives false.
            IsEditable = ConnectionEditMode != ConnectionEditMode.View;
        }
        #endregion

        #region Properties
        [Outlet]
        NSObjectController ocConnectionMetaInfo
        {
            get { return _ocConnectionMetaInfo; }
            set { _ocConnectionMetaInfo = value; }
        }
        /// <summary>
        /// Exported under the key isEditable so the nib can bind to it; the setter raises no change
        /// notifications, and the constructor assigns it before the view loads.
        /// </summary>
        [Export("isEditable")]
        public bool IsEditable
        {
            get { return _isEditable; }
            set { _isEditable = value; }
        }

        /// <summary>
        /// Hides the base View with a typed cast; this throws InvalidCastException if the loaded
        /// view is not a ConnectionCustomFieldsView.
        /// </summary>
        public new ConnectionCustomFieldsView View => (ConnectionCustomFieldsView)base.View;

        private ConnectionEditMode ConnectionEditMode
        {
            get { return _connectionEditMode; }
            set { _connectionEditMode = value; }
        }
        #endregion

        /// <summary>
        /// Disposes the object controller and nulls the outlet; after this,
        /// OnConnectionEntryChanged skips its work because of the outlet null check.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (ocConnectionMetaInfo != null)
            {
                ocConnectionMetaInfo.Dispose();
                ocConnectionMetaInfo = null;
            }
        }

        #region Events
        /// <summary>
        /// Outlets are connected by the time AwakeFromNib runs, so this first fill can reach
        /// ocConnectionMetaInfo.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            OnConnectionEntryChanged();
        }

        /// <summary>
        /// Example: if CustomField1Title is still exactly lblCustomFieldTitle1, it becomes an empty
        /// string, while a title the user typed is kept. The clearing is done before the base
        /// check, so it has already happened if base returns false.
        /// </summary>
        public override bool OnBeforeOKClick()
        {

            // String == is an exact, case-sensitive comparison, so a title that differs from the
            // default only in case is kept.
            if (ConnectionModel.MetaInformation.CustomField1Title == UIResources.lblCustomFieldTitle1)
            {
                ConnectionModel.MetaInformation.CustomField1Title = string.Empty;
            }

            if (ConnectionModel.MetaInformation.CustomField2Title == UIResources.lblCustomFieldTitle2)
            {
                ConnectionModel.MetaInformation.CustomField2Title = string.Empty;
            }

            if (ConnectionModel.MetaInformation.CustomField3Title == UIResources.lblCustomFieldTitle3)
            {
                ConnectionModel.MetaInformation.CustomField3Title = string.Empty;
            }

            if (ConnectionModel.MetaInformation.CustomField4Title == UIResources.lblCustomFieldTitle4)
            {
                ConnectionModel.MetaInformation.CustomField4Title = string.Empty;
            }

            if (ConnectionModel.MetaInformation.CustomField5Title == UIResources.lblCustomFieldTitle5)
            {
                ConnectionModel.MetaInformation.CustomField5Title = string.Empty;
            }

            // The result is the same as the base result; this override only adds the title
            // clearing in front of it.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the base handling first, then rebinds and refills titles for the newly assigned
        /// connection.
        /// </summary>
        protected override void ConnectionDidChange()
        {
            base.ConnectionDidChange();

            OnConnectionEntryChanged();
        }

        /// <summary>
        /// Does nothing if there is no model, no meta information, or no connected outlet. The
        /// content is set before the defaults are filled, so the title assignments below go to the
        /// object the controller now holds.
        /// </summary>
        private void OnConnectionEntryChanged()
        {
            if (ConnectionModel != null)
            {
                if (ConnectionModel.MetaInformation != null)
                {
                    if (ocConnectionMetaInfo != null)
                    {
                        ocConnectionMetaInfo.Content = ConnectionModel.MetaInformation;

                        // IsNullOrWhiteSpace treats a title of only spaces as blank, so "  " is
                        // replaced with the default label; OnBeforeOKClick later turns that label
                        // back into an empty string.
                        if (string.IsNullOrWhiteSpace(ConnectionModel.MetaInformation.CustomField1Title))
                        {
                            ConnectionModel.MetaInformation.CustomField1Title = UIResources.lblCustomFieldTitle1;
                        }

                        if (string.IsNullOrWhiteSpace(ConnectionModel.MetaInformation.CustomField2Title))
                        {
                            ConnectionModel.MetaInformation.CustomField2Title = UIResources.lblCustomFieldTitle2;
                        }

                        if (string.IsNullOrWhiteSpace(ConnectionModel.MetaInformation.CustomField3Title))
                        {
                            ConnectionModel.MetaInformation.CustomField3Title = UIResources.lblCustomFieldTitle3;
                        }

                        if (string.IsNullOrWhiteSpace(ConnectionModel.MetaInformation.CustomField4Title))
                        {
                            ConnectionModel.MetaInformation.CustomField4Title = UIResources.lblCustomFieldTitle4;
                        }

                        if (string.IsNullOrWhiteSpace(ConnectionModel.MetaInformation.CustomField5Title))
                        {
                            ConnectionModel.MetaInformation.CustomField5Title = UIResources.lblCustomFieldTitle5;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
