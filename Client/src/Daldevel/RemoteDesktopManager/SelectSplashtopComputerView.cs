/*
 * Shows a fixed list of computers passed to the controller's constructor and lets the user pick
 * one. AwakeFromNib wraps each computer in a ComputerObject and hands the array to the acComputer
 * controller, whose bindings read the exported name and host keys. Accepting the dialog, through
 * OK or the SelectComputer action, copies the selected computer into SelectedComputer for the
 * caller.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using RemoteDesktopManager.AddOn;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

#nullable enable

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(SelectSplashtopComputerView))]
    public partial class SelectSplashtopComputerView : BaseView
    {
        #region Constructors

        public SelectSplashtopComputerView(ObjCRuntime.NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectSplashtopComputerView(NSCoder coder) : base(coder) { }

        #endregion
    }

    [Register(nameof(SelectSplashtopComputerViewController))]
    public partial class SelectSplashtopComputerViewController : BaseViewController
    {
        public SelectSplashtopComputerViewController(ObjCRuntime.NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectSplashtopComputerViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Only this constructor supplies the computers array, which AwakeFromNib enumerates to
        /// build the rows.
        /// </summary>
        public SelectSplashtopComputerViewController(ConnectionEngine engine, SplashtopComputer[] computers) : base(engine, nameof(SelectSplashtopComputerView), NSBundle.MainBundle)
	    {
            this.computers = computers;
        }

        #region Properties

        private readonly SplashtopComputer[] computers;

        /// <summary>
        /// Holds null until OK is accepted with a row selected; the caller reads it after the
        /// dialog closes.
        /// </summary>
        public SplashtopComputer SelectedComputer { get; private set; }

        public new SelectSplashtopComputerView View => (SelectSplashtopComputerView)base.View;

        #endregion

        #region Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.gbBrowseSplashtopComputers;
            headerView.Image = ImageResources.ApplicationRDMLarge;
            // Relabels the host dialog's OK button as the Select text.
            DialogHost.OKButton.Title = UIResources.lblSelect;

            // Builds a fresh NSMutableArray with one ComputerObject per computer, in constructor
            // order, as the controller's content.
            var computerArray = new NSMutableArray();

            foreach (var computer in computers)
            {
                computerArray.Add(new ComputerObject { Computer = computer });
            }

            acComputer.Content = computerArray;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Takes the first selected row; with no selection SelectedComputer keeps its previous
            // value and the method still returns true.
            if (acComputer.SelectedObjects.FirstOrDefault() is ComputerObject model)
                SelectedComputer = model.Computer;

            return true;
        }

        #endregion

        #region Actions

        [Action("SelectComputer:")]
        private void SelectComputer(NSObject sender)
        {
            // Acts only when a row is selected, then runs the OK checks before closing with OK, so
            // SelectedComputer is set before the dialog closes.
            if (!ArrayUtils.IsNullOrEmpty(acComputer.SelectedObjects))
            {
                if (OnBeforeOKClick())
                {
                    DialogHost.Close(System.Windows.Forms.DialogResult.OK);
                }
            }
        }

		#endregion
	}

    partial class SelectSplashtopComputerViewController
    {
        /// <summary>
        /// Binding wrapper with a required init-only Computer property; name and host are exported
        /// for key-value access from the nib.
        /// </summary>
        private class ComputerObject : NSObject
        {
            #region Properties
            public required SplashtopComputer Computer { get; init; }

            [Export("name")]
            string Name => Computer.Name;

            [Export("host")]
            string Host => Computer.Host;

            #endregion
        }
    }

    partial class SelectSplashtopComputerViewController
    {
        [Outlet]
        private NSArrayController acComputer { get; set; } = null!;

        [Outlet]
        private HeaderView headerView { get; set; } = null!;

        /// <summary>
        /// Disposes and clears both outlets; null! keeps the nullable context satisfied after
        /// clearing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acComputer != null)
            {
                acComputer.Dispose();
                acComputer = null!;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null!;
            }
        }
    }
}
