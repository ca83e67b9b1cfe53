/*
 * Edits bank data entry settings around a single PIN field. AwakeFromNib binds the pvPin control's
 * Password to ConnectionModel and its text field to this controller's PinConverter and
 * PinViewConvertingNSString keys. Release removes those same three bindings once the base release
 * succeeds. The OK handler skips the base check when the connection has no Standard type info.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Utils.Queue;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BankDataEntrySettingsViewController")]
    [EditorForTypeDescriptor(typeof(DataEntryBankConnectionTypeDescriptor))]
    public class BankDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        public BankDataEntrySettingsViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public BankDataEntrySettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Loads the "BankDataEntrySettingsView" nib from the main bundle.
        /// </summary>
        public BankDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "BankDataEntrySettingsView", NSBundle.MainBundle)
        {
        }

        public new BankDataEntrySettingsView View
        {
            get { return (BankDataEntrySettingsView)base.View; }
        }

        #region Outlet
        [Outlet]
        Client.Controls.RDMPasswordView pvPin { get; set; }
        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Hides the option button and shows the toggle button.
            pvPin.ShowOptionButton = false;
            pvPin.ShowToggleButton = true;
            pvPin.Bind("Password".ToNSString(), ConnectionModel, "Password", ObjectHelper.NSDictionaryEmpty);
            // Setting the continuous-update option to 1 makes Value2 push on every keystroke
            // instead of only when editing ends.
            pvPin.TextField.Bind("Value2".ToNSString(), this, "PinConverter", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvPin.TextField.Bind("Value".ToNSString(), this, "PinViewConvertingNSString", ObjectHelper.NSDictionaryEmpty);
        }

        public override bool OnBeforeOKClick()
        {
            // With no Standard type info, OK returns true straight away.
            if (ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(c => c.DataEntryConnectionType == DataEntryConnectionType.Standard) == null)
            {
                return true;
            }

            return  base.OnBeforeOKClick();
        }

        public override bool Release()
        {
            // If the base release refuses, the bindings stay in place and false is passed on.
            if (!base.Release())
            {
                return false;
            }

            // Removes the keys bound in AwakeFromNib.
            pvPin.TextField.Unbind("Value2".ToNSString());
            pvPin.TextField.Unbind("Value".ToNSString());
            pvPin.Unbind("Password".ToNSString());
            return true;
        }

        // Makes sure we are cleaning up our managed references.
        void ReleaseDesignerOutlets()
        {
            // Disposes the outlet and sets it to null.
            if (pvPin != null)
            {
                pvPin.Dispose();
                pvPin = null;
            }
        }


    }
}
