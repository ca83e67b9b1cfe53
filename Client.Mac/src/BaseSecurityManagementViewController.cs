/*
 * Abstract base for security-management panes that show a list in a table. Subclasses supply the
 * table view and the array controller, and fill ColumnBindings, which AwakeFromNib passes one at a
 * time to ModelBinder.BindColumn. Initialize creates a CurrentDataSourceSecurityManager before
 * calling the subclass's RefreshDataList(false), so the manager exists for the first load.
 * ListModel raises key-value change notices so bindings to "listModel" pick up a new model.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using Foundation;
    using AppKit;
    using Daldevel.RemoteDesktopManager.Managers;
    using RemoteDesktopManager.Business.DataSources;
    using Client;
    using Daldevel.Utils;

    public abstract class BaseSecurityManagementViewController : BaseViewController
    {
        #region Members

        /// <summary>
        /// Backing field for ListModel; assign it through the property so observers of "listModel"
        /// are notified.
        /// </summary>
        SimpleArrayModel _listModel;
        ISecurityManager _securitySecurityManager;
        SecurityManagementViewController _parent;
        ColumnBinding[] _columnBindings;

        #endregion

        #region Properties

        public BaseSecurityManagementViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BaseSecurityManagementViewController(NSCoder coder) : base(coder)
        {
        }

        public BaseSecurityManagementViewController(string nibName, NSBundle bundle, SecurityManagementViewController parent) : base(nibName, bundle)
        {
	        // Keeps the owning security management controller, which subclasses reach through
	        // Parent.
	        this.Parent = parent;
        }

        /// <summary>
        /// The subclass supplies these; BindColumn binds each column of this table against this
        /// array controller.
        /// </summary>
        protected abstract NSTableView tableViewList { get; }
        protected abstract NSArrayController arrayList { get; }

        [Export("listModel")]
        public SimpleArrayModel ListModel
        {
            get { return _listModel; }
            set
            {
                // The will/did pair around the assignment lets key-value observers and bindings of
                // "listModel" refresh; setting the field alone would leave them stale.
                WillChangeValue("listModel");
                _listModel = value;
                DidChangeValue("listModel");
            }
        }

        public ISecurityManager SecurityManager
        {
            get { return _securitySecurityManager; }
            set { _securitySecurityManager = value; }
        }

        protected ColumnBinding[] ColumnBindings
        {
            get { return _columnBindings; }
            set { _columnBindings = value; }
        }

        protected SecurityManagementViewController Parent
        {
            get
            {
                return _parent;
            }

            private set
            {
                _parent = value;
            }
        }

        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
	        base.AwakeFromNib();

	        // Subclasses need to assign ColumnBindings before the nib wakes, because each binding
	        // is applied here.
	        ColumnBindings.ForEach(this.BindColumn);
        }

        protected override void Initialize()
        {
	        base.Initialize();
	        SecurityManager = new CurrentDataSourceSecurityManager();

	        // Passes false, a non-forced refresh; the manager set just above is already available
	        // to the subclass.
	        RefreshDataList(false);
        }

        public abstract void RefreshDataList(bool forceRefresh);

        void BindColumn(ColumnBinding b)
        {
            ModelBinder.BindColumn(this.tableViewList, this.arrayList, b);
        }

        #endregion

    }
}
