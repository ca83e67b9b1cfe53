/*
 * Shows a dialog listing Duo devices so the user can pick one, exposing the pick through
 * SelectedDevice. Each DuoDevice passed to the constructor is wrapped in a DeviceModel and added
 * to the array controller in AwakeFromNib, and each collection view item's button reports back
 * which item it belongs to. Choosing a device closes the dialog with OK; the host's OK button is
 * relabeled as Cancel and clears SelectedDevice, so that path leaves it null.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DuoChooseDeviceViewController")]
    public class DuoChooseDeviceViewController : BaseViewController
    {
        #region Custom Class

        /// <summary>
        /// Wraps a DuoDevice in an NSObject so the array controller can hold it; the exported name
        /// key joins the lblDevice resource, a colon and the display name, so a device shown as X
        /// reads as that label followed by ": X".
        /// </summary>
        public class DeviceModel : NSObject
        {
            private readonly DuoDevice _device;

            public DeviceModel(DuoDevice device)
            {
                _device = device;
            }

            public DuoDevice Device => _device;

            [Export("name")]
            public string Name => UIResources.lblDevice + ": " + _device.DisplayName;
        }

        #endregion

        #region Variables

        private NSArrayController _acDevices;
        private NSCollectionView _cvDevices;
        private HeaderView _headerView;
        private DuoDevice _selectedDevice;
        private DuoDevice[] _devices;

        #endregion

        #region Constructors

        public DuoChooseDeviceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DuoChooseDeviceViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Only stores the devices; they are loaded into the array controller when the nib awakes,
        /// where a null array would make the foreach throw.
        /// </summary>
        public DuoChooseDeviceViewController(DuoDevice[] devices) : base(nameof(DuoChooseDeviceViewController), NSBundle.MainBundle)
        {
            Devices = devices;
        }

        #endregion

        #region Properties

        public DuoDevice SelectedDevice { get { return _selectedDevice; } set { _selectedDevice = value; } }

        public new DuoChooseDeviceView View => (DuoChooseDeviceView)base.View;

        #endregion

        #region Outlets

        [Outlet] private NSArrayController acDevices { get { return _acDevices; } set { _acDevices = value; } }
        [Outlet] private NSCollectionView cvDevices { get { return _cvDevices; } set { _cvDevices = value; } }
        [Outlet] private HeaderView headerView { get { return _headerView; } set { _headerView = value; } }

        /// <summary>
        /// Disposes each outlet that is set and clears it so repeated calls skip it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (acDevices != null)
            {
                acDevices.Dispose();
                acDevices = null;
            }

            if (cvDevices != null)
            {
                cvDevices.Dispose();
                cvDevices = null;
            }
        }

        #endregion

        #region Actions

        [Action("butUseThisDeviceClick:")]
        private void butUseThisDeviceClick(NSObject sender)
        {
            // The button's cell carries the collection view item as its represented object, and
            // that item's represented object is the DeviceModel added in AwakeFromNib.
            var model = ((sender as NSButton).Cell as NSButtonCell).RepresentedObject as NSCollectionViewItem;

            SelectedDevice = (model.RepresentedObject as DeviceModel).Device;
            DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }

        #endregion

        #region BaseViewController

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            headerView.Title = UIResources.FrmDuoChooseDevice_WizardTitle;
            headerView.Image = ImageResources.RibbonDuoSelectDeviceLarge;

            // With Cancel hidden and OK retitled, the visible button dismisses the dialog through
            // OnBeforeOKClick, which clears SelectedDevice.
            DialogHost.CancelButton.Hidden = true;
            DialogHost.OKButton.Title = UIResources.butCancel;

            foreach (var device in Devices)
            {
                DeviceModel model = new DeviceModel(device);
                acDevices.AddObject(model);
            }

            // FrameForItemAtIndex(0) needs at least one item, so the scroll to the first device is
            // skipped for an empty list.
            if (Devices.Length > 0)
            {
                CGRect deviceRect = cvDevices.FrameForItemAtIndex(0);
                cvDevices.ScrollRectToVisible(deviceRect);
            }
        }

        public override bool OnBeforeOKClick()
        {
            if (base.OnBeforeOKClick() == false)
            {
                return false;
            }

            // The OK button serves as Cancel here, so passing through it means no device was
            // chosen.
            SelectedDevice = null;

            return true;
        }
        #endregion

        #region Methods

        private DuoDevice[] Devices { get { return _devices; } set { _devices = value; } }

        #endregion
    }
}
