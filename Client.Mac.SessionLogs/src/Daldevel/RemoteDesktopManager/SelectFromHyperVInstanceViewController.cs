/*
 * Runs a dialog that lets the user pick a Hyper-V virtual machine. It does this by hosting an
 * embedded list controller inside the gbContainer box. The constructor sets up that embedded
 * controller and loads its data before the view is shown, and AwakeFromNib later places the
 * embedded view in the container. Both OK and a row double-click need a selected machine, and the
 * caller reads the result through CurrentVirtualMachine.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;
using AppKit;
using Foundation;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectFromHyperVInstanceView")]
    public class SelectFromHyperVInstanceView : BaseView
    {
        public SelectFromHyperVInstanceView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectFromHyperVInstanceView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("SelectFromHyperVInstanceViewController")]
    public class SelectFromHyperVInstanceViewController : BaseViewController
    {
        #region Members

        /// <summary>
        /// One embedded controller is created per dialog; the constructor configures it, and
        /// AwakeFromNib shows its view.
        /// </summary>
        private readonly EmbeddedHyperVVirtualMachinesViewController embeddedHyperVVirtualMachinesViewController = new EmbeddedHyperVVirtualMachinesViewController();

        #endregion

        #region Outlets

        [Outlet]
        private NSBox gbContainer { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        #endregion

        #region Constructors

        public SelectFromHyperVInstanceViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectFromHyperVInstanceViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Configures the embedded list before loading it: the list is not silent, shows virtual
        /// machines only, and has its double-click hooked up. serverName is passed as both the
        /// second and third argument to Initialize, and RefreshData runs only after Initialize.
        /// </summary>
        public SelectFromHyperVInstanceViewController(Connection connection, string serverName) : base("SelectFromHyperVInstanceViewController", NSBundle.MainBundle)
        {
            this.embeddedHyperVVirtualMachinesViewController.IsSilent = false;
            this.embeddedHyperVVirtualMachinesViewController.DisplayVirtualMachinesOnly = true;

            this.embeddedHyperVVirtualMachinesViewController.RowDoubleClick += EmbeddedHyperVVirtualMachinesViewControllerRowDoubleClick;

            this.embeddedHyperVVirtualMachinesViewController.Initialize(connection, serverName, serverName, false);
            this.embeddedHyperVVirtualMachinesViewController.RefreshData(false);
        }

        #endregion

        #region Properties

        public HyperVVirtualMachine CurrentVirtualMachine
        {
            get
            {
                // Unwraps the embedded selection into its HyperVVirtualMachine, or returns null
                // when nothing is selected.
                return this.embeddedHyperVVirtualMachinesViewController.CurrentVirtualMachine?.HyperVVirtualMachine;
            }
        }

        public new SelectFromHyperVInstanceView View
        {
            get
            {
                return (SelectFromHyperVInstanceView)base.View;
            }
        }

        #endregion


        #region Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The outlets are connected here, so the header and container can only be filled in
            // this method and not in the constructor.
            hvHeaderView.Image = ImageResources.RibbonHyperVLarge;
            hvHeaderView.Title = Properties.UIResources.FrmSelectFromHyperVInstance_WizardTitle;

            //Add EmbeddedHyperVVirtualMachinesViewController
            this.gbContainer.ContentView = this.embeddedHyperVVirtualMachinesViewController.View;
        }


        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Even after the base check passes, OK is refused while no virtual machine is
            // selected.
            return this.CurrentVirtualMachine != null;
        }
		#endregion

		#region Public Methods

		public void SetCurrentVirtualMachine(string virtualMachineID)
        {
            this.embeddedHyperVVirtualMachinesViewController.SetCurrentVirtualMachine(virtualMachineID);
        }

		#endregion


		#region Events

		/// <summary>
		/// A double-click closes the dialog as OK only when a machine is selected and the
		/// controller is hosted in a dialog; in any other case it does nothing.
		/// </summary>
		private void EmbeddedHyperVVirtualMachinesViewControllerRowDoubleClick(object sender, EventArgs e)
        {
            if (this.embeddedHyperVVirtualMachinesViewController.CurrentVirtualMachine != null && DialogHost != null)
            {
                DialogHost.Close(DialogResult.OK);
            }
        }

		#endregion

        #region Designer

        /// <summary>
        /// Disposes each outlet and sets it to null, skipping any outlet that was never connected.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (gbContainer != null)
            {
                gbContainer.Dispose();
                gbContainer = null;
            }
        }

        #endregion
	}
}
