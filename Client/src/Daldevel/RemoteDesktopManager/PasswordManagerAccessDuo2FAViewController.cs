/*
 * Offers a choice of how to complete a second-factor check for one of several DuoDevice entries,
 * and closes its dialog host with DialogResult.Yes as soon as a factor button is pressed. The
 * devices are wrapped in NSObject instances so Cocoa bindings can read availableDuoDevices and
 * write the choice back through the selectedDuoDevice key, which updates SelectedDuoDevice. Each
 * action stores SelectedDuoFactor before closing, so the caller can read the device and factor
 * pair. The third button serves as either passcode or SMS depending on a constructor flag, and the
 * host's own buttons are reduced to one labelled Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using PasswordManagerAccess;
using PasswordManagerAccess.Common;
using PasswordManagerAccess.DashlaneLegacy;
using Client.Controls;
using Client;
using Daldevel;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Empty view subclass registered under this name for the nib; the controller's View property
    /// casts its base view to it.
    /// </summary>
    [Register("PasswordManagerAccessDuo2FAView")]
    public class PasswordManagerAccessDuo2FAView : BaseView
    {
        public PasswordManagerAccessDuo2FAView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PasswordManagerAccessDuo2FAView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("PasswordManagerAccessDuo2FAViewController")]
    public class PasswordManagerAccessDuo2FAViewController : BaseViewController
    {
        /// <summary>
        /// NSObject wrapper, because NSArray and key-value bindings hold native objects; it exposes
        /// the device name under the exported name key.
        /// </summary>
        private class DuoDeviceObject : NSObject
        {
            public DuoDeviceObject(DuoDevice devie)
            {
                duoDevice = devie;
            }

            public DuoDeviceObject()
            {

            }

            public DuoDevice duoDevice { get; private set; }

            /// <summary>
            /// A null device name appears as an empty string rather than null to bound controls.
            /// </summary>
            [Export("name")]
            string name => duoDevice.Name ?? String.Empty;
        }

        private readonly DuoDevice[] _availableDuoDevices;
        private readonly bool _showUsePasscode;

        public PasswordManagerAccessDuo2FAViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PasswordManagerAccessDuo2FAViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The first device, if any, is preselected, so SelectedDuoDevice has a value even if the
        /// selector is never touched; a null or empty array leaves it null. showPhone defaults to
        /// true.
        /// </summary>
        public PasswordManagerAccessDuo2FAViewController(DuoDevice[] devices, bool showUsePasscode, bool showRememberMe, bool showPhone = true) : 
            base("PasswordManagerAccessDuo2FAView", NSBundle.MainBundle)
        {
            _availableDuoDevices = devices;
            _selectedDuoDevice = devices?.FirstOrDefault();
            _showUsePasscode = showUsePasscode;
            _showRememberMe = showRememberMe;
            _showPhone = showPhone;
        }

        NSArray _availableDevices;

        [Export("availableDuoDevices")]
        NSArray availableDevices
        {
            get
            {
                // Built on first read and cached, so every binding query gets the same wrapper
                // instances; two devices give a two-element NSArray whose items map back through
                // duoDevice.
                if (_availableDevices == null)
                {
                    var list = new List<DuoDeviceObject>();
                    foreach (var el in _availableDuoDevices)
                    {
                        list.Add(new DuoDeviceObject(el));
                    }

                    _availableDevices = NSArray.FromNSObjects(list.ToArray());
                }

                return _availableDevices;
            }
        }

        private bool _rememberMe;

        [Export("rememberMe")]
        public bool RememberMe
        {
            get
            {
                return _rememberMe;
            }

            private set
            {
                WillChangeValue("rememberMe");
                _rememberMe = value;
                DidChangeValue("rememberMe");
            }
        }

        private DuoDevice _selectedDuoDevice;

        /// <summary>
        /// Starts as the constructor's first device and changes only through the selectedDuoDevice
        /// binding setter.
        /// </summary>
        public DuoDevice SelectedDuoDevice
        {
            get
            {
                return _selectedDuoDevice;
            }

            private set
            {
                _selectedDuoDevice = value;
            }
        }

        private DuoFactor _selectedDuoFactor;

        /// <summary>
        /// Stays at its default until one of the three action methods assigns it just before
        /// closing the dialog.
        /// </summary>
        public DuoFactor SelectedDuoFactor
        {
            get
            {
                return _selectedDuoFactor;
            }

            private set
            {
                _selectedDuoFactor = value;
            }
        }

        public new PasswordManagerAccessDuo2FAView View
        {
            get { return (PasswordManagerAccessDuo2FAView)base.View; }
        }

        /// <summary>
        /// One button serves both cases; its title here and the factor chosen in
        /// butUsePasscode_Click both follow _showUsePasscode, so the two stay consistent.
        /// </summary>
        [Export("butPasscodeTitle")]
        private string usePasscodeTitle
        {
            get
            {
                if (_showUsePasscode)
                {
                    return UIResources.butUsePasscode;
                }

                return UIResources.butSendSMS;
            }
        }

        /// <summary>
        /// Write-only target for the selection binding: it maps the wrapper back to its DuoDevice,
        /// ignores a null selection so the previous device stays chosen, and brackets the change
        /// with notifications for the device list key.
        /// </summary>
        [Export("selectedDuoDevice")]
        private DuoDeviceObject selectedDeviceChanged
        {
            set
            {
                WillChangeValue("availableDuoDevices");

                if (value != null)
                {
                    SelectedDuoDevice = value.duoDevice;
                }

                DidChangeValue("availableDuoDevices");
            }
        }

        private bool _showPhone;

        [Export("showPhone")]
        bool showPhone
        {
            get
            {
                return _showPhone;
            }
            set
            {
                WillChangeValue("showPhone");
                _showPhone = value;
                DidChangeValue("showPhone");
            }
        }
        private bool _showRememberMe;

        [Export("showRememberMe")]
        private bool showRememberMe
        {
            get
            {
                return _showRememberMe;
            }

            set
            {
                WillChangeValue("showRememberMe");
                _showRememberMe = value;
                DidChangeValue("showRememberMe");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            hvHeader.Title = UIResources.gbPasswordManagerAccessDuo2FA;
            hvHeader.Image = ImageResources.DashboardDuoLarge;

            // The host's OK button is relabelled Cancel and its cancel button hidden, so the
            // factor buttons are what close the dialog with Yes.
            DialogHost.OKButton.Title = UIResources.butCancel;
            DialogHost.CancelButton.Hidden = true;
        }

        [Outlet]
        private Client.HeaderView hvHeader { get; set; }

        [Outlet]
        private NSView pvDevice { get; set; }

        [Action("butDuoPush_Click:")]
        private void butDuoPush_Click(NSObject sender)
        {
            SelectedDuoFactor = DuoFactor.Push;
            // Yes signals that a factor was chosen; SelectedDuoFactor and SelectedDuoDevice then
            // hold the user's choice.
            DialogHost.Close(DialogResult.Yes);
        }

        [Action("butPhone_Click:")]
        private void butPhone_Click(NSObject sender)
        {
            SelectedDuoFactor = DuoFactor.Phone;
            DialogHost.Close(DialogResult.Yes);
        }

        [Action("butUsePasscode_Click:")]
        private void butUsePasscode_Click(NSObject sender)
        {
            // send passcode
            if (_showUsePasscode)
            {
                SelectedDuoFactor = DuoFactor.Passcode;
            }
            // send SMS passcode
            else
            {
                SelectedDuoFactor = DuoFactor.SMS;
            }

            DialogHost.Close(DialogResult.Yes);
        }

        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (pvDevice != null)
            {
                pvDevice.Dispose();
                pvDevice = null;
            }
        }

        /// <summary>
        /// Matches a wrapper to the current selection by device Id, not by reference.
        /// </summary>
        private bool SelectedDeviceChanged(DuoDeviceObject item)
        {
            return item.duoDevice.Id == SelectedDuoDevice.Id;
        }
    }
}
