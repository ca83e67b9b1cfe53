/*
 * A nib-loaded view that carries a Connection through ITouchConnection. BatchEditViewController
 * sets it to the first connection of the batch in AwakeFromNib; the property is a plain get/set
 * over its backing field.
 */
using System;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditView")]
    public class BatchEditView : BaseView, ITouchConnection
    {
        #region Constructors

        // Called when created from unmanaged code
        public BatchEditView(IntPtr handle)
            : base(handle)
        {
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public BatchEditView(NSCoder coder)
            : base(coder)
        {
        }

        #endregion

        private Connection _connection;
        public Connection TouchConnection
        {
            get => _connection;
            set => _connection = value;
        }
    }
}
