using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services.MacOS;
using Daldevel.RemoteDesktopManager.Business.Expressions;
using Daldevel.Utils;

namespace SessionLogs
{
    [Register("SelectFromHyperVInstanceView")]
    public sealed class HyperVInstanceView : SettingsViewBase
    {
        public HyperVInstanceView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HyperVInstanceView(NSCoder coder) : base(coder)
        {
        }
        private void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("SelectFromHyperVInstanceViewController")]
    public sealed class HyperVInstanceViewController : DialogBase
    {
        private NSBox _gbContainer;
        private RibbonHeaderView _hvHeaderView;

        readonly HyperVInstanceSelector _selectFromHyperVInstance = new HyperVInstanceSelector();

        public HyperVInstanceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HyperVInstanceViewController(NSCoder coder) : base(coder)
        {
        }

        public HyperVInstanceViewController(Connection connection, string serverName) : base("SelectFromHyperVInstanceViewController", NSBundle.MainBundle)
        {
            _selectFromHyperVInstance.IsSilent = false;
            _selectFromHyperVInstance.DisplayVirtualMachinesOnly = true;

            _selectFromHyperVInstance.SelectedInstanceChanged += delegate
            {
                if (_selectFromHyperVInstance.SelectedInstance != null)
                {
                    if (DialogHost != null)
                    {
                        DialogHost.CloseDialog(System.Windows.Forms.DialogResult.OK);
                    }
                }
            };

            _selectFromHyperVInstance.InitializeData(connection, serverName, serverName, false);
            _selectFromHyperVInstance.UpdateData(false);
        }

        [Outlet("gbContainer")]
        private NSBox gbContainer
        {
            get { return this._gbContainer; }
            set { this._gbContainer = value; }
        }

        [Outlet("hvHeaderView")]
        private RibbonHeaderView hvHeaderView
        {
            get { return this._hvHeaderView; }
            set { this._hvHeaderView = value; }
        }

        private void ReleaseDesignerOutlets()
        {
            if (this.hvHeaderView != null)
            {
                this.hvHeaderView.Dispose();
                this.hvHeaderView = null;
            }
            if (this.gbContainer != null)
            {
                this.gbContainer.Dispose();
                this.gbContainer = null;
            }
        }

        public HyperVVirtualMachine SelectedVirtualMachine
        {
            get
            {
                if (_selectFromHyperVInstance.SelectedInstance != null)
                {
                    return _selectFromHyperVInstance.SelectedInstance.VirtualMachine;
                }
                return null;
            }
        }

        public HyperVInstanceView TypedView
        {
            get
            {
                return (HyperVInstanceView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageProvider.ResolveSection(ColorDepth.RibbonHyperVLarge);
            hvHeaderView.Message = LocalizedStrings2.FrmSelectFromHyperVInstance_WizardTitle;

            gbContainer.ContentView = _selectFromHyperVInstance.View;
        }

        public override bool ValidateSelection()
        {
            if (!base.ValidateSelection()) return false;

            return SelectedVirtualMachine != null;
        }

        public void SetSearchText(string filter)
        {
            _selectFromHyperVInstance.FilterVMs(filter);
        }
    }
}
