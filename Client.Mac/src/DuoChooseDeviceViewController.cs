/*
 * Lists Duo devices in a collection view and returns the one the user picks. AwakeFromNib wraps
 * each device in a DeviceModel and adds it to the array controller feeding the collection view; a
 * per-item button sets SelectedDevice and closes the dialog with OK. The host's real Cancel button
 * is hidden and its OK button is relabeled as Cancel, and pressing that clears SelectedDevice, so
 * a null result means no choice.
 */
using System;
using System.Drawing;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;

using Analytics;
using Client;
using Core.Windows;
using Daldevel.RemoteDesktopManager.Diagnostics;
using RemoteDesktopManager.AddOn.Components.Preferences;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Utils;
using Docking;
using Daldevel.RemoteDesktopManager.Business;

using Core.Windows.PlatformServices;
using System.Timers;
using System.ComponentModel;
using CoreFoundation;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Core;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DuoChooseDeviceViewController")]
	public partial class DuoChooseDeviceViewController : BaseViewController
	{
        public DuoChooseDeviceViewController(IntPtr handle) : base (handle)
        {
        }
        [Export("initWithCoder:")]
        public DuoChooseDeviceViewController (NSCoder coder) : base (coder)
        {
        }

        public DuoChooseDeviceViewController(DuoDevice[] devices) : base("DuoChooseDeviceViewController", NSBundle.MainBundle)
        {
            // Only this constructor sets Devices, and AwakeFromNib iterates it, so the nib-based
            // constructors leave it null.
            this.Devices = devices;
        }

        public DuoDevice SelectedDevice { get; set; }

        public new DuoChooseDeviceView View
        {
            get { return (DuoChooseDeviceView)base.View; }
        }

        DuoDevice[] Devices { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            //HeaderView
            headerView.Title = UIResources.FrmDuoChooseDevice_WizardTitle;
            headerView.Image = ImageResources.RibbonDuoSelectDeviceLarge;

            //Buttons
            ((NSView)this.DialogHost.CancelButton).Hidden = true;
            this.DialogHost.OKButton.Title = UIResources.butCancel;

            foreach (var device in this.Devices)
            {
                DeviceModel model = new DeviceModel(device);
                this.acDevices.AddObject(model);
            }

            // Scroll to the begining
            if (Devices.Length > 0)
            {
                // FrameForItemAtIndex(0) needs at least one item, hence the length guard.
                var cgRect = cvDevices.FrameForItemAtIndex(0);
                cvDevices.ScrollRectToVisible(cgRect);
            }
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // This button is shown as Cancel, so confirming through it returns no device.
            SelectedDevice = null;
            return true;
        }

        public partial class DeviceModel : NSObject
        {
            readonly DuoDevice _device;

            public DeviceModel(DuoDevice device)
            {
                this._device = device;
            }

            public DuoDevice Device => _device;

            /// <summary>
            /// Bound under the key "name": the UIResources.lblDevice text, a colon and a space,
            /// then the device's DisplayName.
            /// </summary>
            [Export("name")]
            public string Name => Daldevel.RemoteDesktopManager.Properties.UIResources.lblDevice + ": " + _device.DisplayName;
		}

        partial void butUseThisDeviceClick(NSObject sender)
        {
            // The button's cell holds the collection view item, and that item's represented object
            // is the DeviceModel added in AwakeFromNib.
            var chk = ((NSCollectionViewItem)((NSButton)sender).Cell.RepresentedObject).RepresentedObject as DeviceModel;
            this.SelectedDevice = chk.Device;
            this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }
    }
}
