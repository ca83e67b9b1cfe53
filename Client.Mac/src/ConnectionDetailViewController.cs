/*
 * Shows the properties of the current connection as a two-column Description/Value table.
 * Initialize creates the backing DataTableModel and an ascending sort on the first column.
 * AwakeFromNib binds each column definition to the table and array controller outlets. Each
 * connection change refills the model from the descriptor that the connection type service finds
 * for the connection's type and subtype, or empties it.
 */
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;
using Client.Controls;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using System.ComponentModel;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    public class ConnectionDetailViewController : ConnectionModelViewController
    {
        #region Fields

        /// <summary>
        /// Keys under which the model and sort descriptors are exported, so nib bindings can reach
        /// them by name.
        /// </summary>
        const string PropertiesModelId = "propertiesModel";
        const string SortDescriptorsId = "sortDescriptors";

        private DataTableModel _propertiesModel;
        private NSObject[] _sortDescriptors;

        /// <summary>
        /// The first entry's DataPropertyName also builds the default sort key in Initialize, so
        /// reordering these entries changes the initial sort.
        /// </summary>
        private ColumnBinding[] _bindings = new[] {
            new ColumnBinding { 
                Name = "Description",
                HeaderText = Properties.UIResources.lblDescription,
                DataPropertyName = "Description"
            },
            new ColumnBinding {
                Name = "Value",
                HeaderText = Properties.UIResources.lblValue,
                DataPropertyName = "Value" 
            }
        };
        #endregion

        #region Constructors

        public ConnectionDetailViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionDetailViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionDetailViewController() : base("ConnectionDetailView")
        {
        }
        #endregion

        #region Properties

        [Export(PropertiesModelId)]
        public DataTableModel PropertiesModel
        {
            get
            {
                return _propertiesModel;
            }
            set
            {
                _propertiesModel = value;
            }
        }

        [Export(SortDescriptorsId)]
        public NSObject[] SortDescriptors
        {
            get
            {
                return _sortDescriptors;
            }
            set
            {
                _sortDescriptors = value;
            }
        }

        [Outlet]
        private NSArrayController acList { get; set; }

        [Outlet]
        private NSTableView tvList { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Every column is bound before base.AwakeFromNib runs, so the tvList and acList outlets
        /// must already be connected at this point.
        /// </summary>
        public override void AwakeFromNib()
        {
            _bindings.ForEach(this.BindColumn);

            base.AwakeFromNib();
        }

        protected override void ConnectionDidChange()
        {
            // Base handling runs first, then the list is rebuilt for the new connection.
            base.ConnectionDidChange();

            this.FillListView();
        }

        protected override void Initialize()
        {
            this.PropertiesModel = new DataTableModel();

            // With the first binding's DataPropertyName of "Description", the key path becomes
            // "PropertiesModel.Description", sorted ascending.
            this.SortDescriptors = new NSObject[] { 
                new NSSortDescriptor(string.Format("PropertiesModel.{0}", this._bindings[0].DataPropertyName), true)
            };

            // The model exists before base initialization runs, so FillListView can call it
            // without a null check.
            base.Initialize();
        }

        private void BindColumn(ColumnBinding binding)
        {
            ModelBinder.BindColumn(this.tvList, this.acList, binding);
        }

        private void FillListView()
        {
            // The service may be null. In that case control falls through to the final clear.
            var connectionTypeService = ServiceContainer.Resolve<IBaseConnectionTypeService<ConnectionType, ConnectionTypeDescriptor>>();
            if (connectionTypeService != null)
            {
                // A missing ConnectionModel or Connection also falls through to the clear at the
                // end.
                if (this.ConnectionModel != null && this.ConnectionModel.Connection != null)
                {
                    ConnectionTypeDescriptor descriptor = connectionTypeService.Find(this.ConnectionModel.Connection.ConnectionType, this.ConnectionModel.Connection.ConnectionSubType);

                    // If the type and subtype pair has no descriptor, the table is emptied rather
                    // than left showing the previous connection's values.
                    if (descriptor == null)
                    {
                        this.PropertiesModel.RemoveAllObjects();
                        return;
                    }

                    // The descriptor produces the rows from the connection, and Load replaces the
                    // model's contents with them.
                    this.PropertiesModel.Load(descriptor.GetProperties(this.ConnectionModel.Connection));
                    return;
                }
            }

            this.PropertiesModel.RemoveAllObjects();
        }

        /// <summary>
        /// Disposes each connected outlet and nulls it. The null checks skip outlets that were
        /// never connected or were already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.acList != null)
            {
                this.acList.Dispose();
                this.acList = null;
            }

            if (this.tvList != null)
            {
                this.tvList.Dispose();
                this.tvList = null;
            }
        }
        #endregion
    }
}
