/*
 * Binds the connection's meta information to the nib's object controller so the notes view can
 * edit it. Binding happens on AwakeFromNib and again on each connection change, and it is skipped
 * while the model, its meta information or the outlet is null.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionMetaInfoNotesViewController")]
    public class ConnectionMetaInfoNotesViewController : BaseConnectionMetaInfoController
    {
        #region Variables
        /// <summary>
        /// Backing field for the ocConnectionMetaInfo outlet that the nib connects.
        /// </summary>
        private NSObjectController _ocConnectionMetaInfo;
        #endregion

        #region Constructors

        public ConnectionMetaInfoNotesViewController(IntPtr handle)
            : base(handle)
        {
        }
        [Export("initWithCoder:")]
        public ConnectionMetaInfoNotesViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionMetaInfoNotesViewController()
            : base("ConnectionMetaInfoNotesView")
        {
        }
        #endregion

        #region Properties

        [Outlet]
        NSObjectController ocConnectionMetaInfo
        {
            get { return _ocConnectionMetaInfo; }
            set { _ocConnectionMetaInfo = value; }
        }

        public new ConnectionMetaInfoNotesView View => (ConnectionMetaInfoNotesView)base.View;
        #endregion

        /// <summary>
        /// Disposes the object controller and nulls the outlet, so later rebinding attempts skip
        /// it.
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
        /// Outlets are connected at this point, so the first binding can reach the controller.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            OnConnectionEntryChanged();
        }

        /// <summary>
        /// Base handling runs first; then the newly assigned connection's meta information is
        /// bound.
        /// </summary>
        protected override void ConnectionDidChange()
        {
            base.ConnectionDidChange();
            OnConnectionEntryChanged();
        }

        /// <summary>
        /// Unlike the custom-fields page, this only sets the controller's content and changes no
        /// values.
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
                    }

                }
            }
        }
        #endregion
    }
}
