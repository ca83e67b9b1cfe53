/*
 * Shared base for the security-management tab controllers, which keep their table contents in a
 * list model and change it through a security manager. Initialize creates a manager for the
 * current data source and calls the subclass's RefreshDataList, which fills ListModel and sets
 * ColumnBindings. AwakeFromNib binds each of those column bindings to the subclass's table view
 * and array controller, so ColumnBindings must already be set by then.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using System;
using static Daldevel.Utils.ExtensionUtils;

namespace Daldevel.RemoteDesktopManager
{
    public abstract class BaseSecurityManagementViewController : BaseViewController
    {
        SimpleArrayModel _listModel;

        public BaseSecurityManagementViewController (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public BaseSecurityManagementViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Parent is kept so that subclasses can refresh the whole security-management view, not
        /// only their own tab.
        /// </summary>
        public BaseSecurityManagementViewController (string nibName, NSBundle bundle, SecurityManagementViewController parent) : base (nibName, bundle)
        {
            Parent = parent;
        }

        [Export("listModel")]
        public SimpleArrayModel ListModel
        {
            get
            {
                return _listModel;
            }
            set
            {
                // The will/did notifications around the assignment let key-value observers bound
                // to "listModel" pick up the replaced model.
                WillChangeValue("listModel");
                _listModel = value;
                DidChangeValue("listModel");
            }
        }

        public ISecurityManager SecurityManager { get; set; }
        protected ColumnBinding[] ColumnBindings { get; set; }
        protected SecurityManagementViewController Parent { get; private set; }

        protected abstract NSArrayController arrayList {get;}
        protected abstract NSTableView tableViewList {get;}

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();

            ColumnBindings.ForEach(cd => ModelBinder.BindColumn(tableViewList, arrayList, cd));
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Any manager assigned earlier is replaced here, and the first load below runs without
            // forcing a cache reset.
            SecurityManager = new CurrentDataSourceSecurityManager();

            RefreshDataList(false);
        }

        public abstract void RefreshDataList(bool forceRefresh);
    }
}
