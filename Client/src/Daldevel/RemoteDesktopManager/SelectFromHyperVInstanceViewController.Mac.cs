/*
 * Builds a modal picker for a Hyper-V virtual machine by hosting an embedded virtual machine list
 * inside a header and box layout. The constructor configures that list, subscribes to its
 * double-click event and loads its data before the nib awakes. AwakeFromNib then places the list's
 * view in gbContainer. The selection is read through CurrentVirtualMachine, which also decides
 * whether OK is accepted. A double-click on a selected row closes the dialog with OK.
 */
using System;
using System.Windows.Forms;

using AppKit;

using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectFromHyperVInstanceView")]
    public class SelectFromHyperVInstanceView : BaseView
    {
        public SelectFromHyperVInstanceView(IntPtr handle)
        : base(handle)
        {
            
        }
        
        [Export("initWithCoder:")]
        public SelectFromHyperVInstanceView(NSCoder coder)
        : base(coder)
        {
            
        }
    }
    
    [Register("SelectFromHyperVInstanceViewController")]
    public class SelectFromHyperVInstanceViewController : BaseViewController
    {
        [Outlet] NSBox gbContainer { get; set; }
        [Outlet] HeaderView hvHeaderView { get; set; }

        /// <summary>
        /// Created together with the controller, so it exists before the nib loads and can be
        /// configured in the constructor.
        /// </summary>
        readonly EmbeddedHyperVVirtualMachinesViewController _virtualMachinesView = new EmbeddedHyperVVirtualMachinesViewController();

        /// <summary>
        /// Unwraps the selected row to its HyperVVirtualMachine, or returns null when no row is
        /// current.
        /// </summary>
        public HyperVVirtualMachine CurrentVirtualMachine
        {
            get
            {
                if (_virtualMachinesView.CurrentVirtualMachine != null)
                {
                    return _virtualMachinesView.CurrentVirtualMachine.HyperVVirtualMachine;
                }

                return null;
            }
        }
        
        public new SelectFromHyperVInstanceView View
        {
            get { return (SelectFromHyperVInstanceView)base.View; }
        }

        public SelectFromHyperVInstanceViewController(IntPtr handle)
        : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectFromHyperVInstanceViewController(NSCoder coder)
        : base(coder)
        {
        }

        /// <summary>
        /// Sets up and loads the embedded list before the view exists. IsSilent and
        /// DisplayVirtualMachinesOnly are assigned before Initialize and RefreshData run.
        /// </summary>
        public SelectFromHyperVInstanceViewController(Connection connection, string serverName) : base("SelectFromHyperVInstanceView", NSBundle.MainBundle)
        {
            _virtualMachinesView.IsSilent = false;
            _virtualMachinesView.DisplayVirtualMachinesOnly = true;
            _virtualMachinesView.RowDoubleClick += VirtualMachinesView_RowDoubleClick;
            _virtualMachinesView.Initialize(connection, serverName, serverName, false);
            _virtualMachinesView.RefreshData(false);
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeaderView.Image = ImageResources.RibbonHyperVLarge;
            hvHeaderView.Title = UIResources.FrmSelectFromHyperVInstance_WizardTitle;
            // Shows the already loaded list inside the box.
            gbContainer.ContentView = _virtualMachinesView.View;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
	        {
                return false;
	        }

            // Blocks OK until a virtual machine is selected.
            return CurrentVirtualMachine != null;
        }

        private void VirtualMachinesView_RowDoubleClick(object sender, EventArgs e)
        {
            if (_virtualMachinesView.CurrentVirtualMachine != null)
            {
                // Closes only when a row is current and the controller is hosted. When DialogHost
                // is null, nothing happens.
                DialogHost?.Close(DialogResult.OK);
            }
        }

        /// <summary>
        /// Forwards the ID to the embedded list, which decides which row becomes current.
        /// </summary>
        public void SetCurrentVirtualMachine(string virtualMachineID)
        {
            _virtualMachinesView.SetCurrentVirtualMachine(virtualMachineID);
        }
    }
}
