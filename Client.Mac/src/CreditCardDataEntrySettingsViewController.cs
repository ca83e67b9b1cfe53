/*
 * Edits the credit-card fields of a data-entry connection on macOS. A nib-loaded view controller
 * binds ten password-style views to the represented object's DataEntry and watches the
 * hide-sensitive flag to decide whether the card number is masked. AwakeFromNib sets up the
 * bindings and the observer, and ObserveValue reacts when the flag changes. OnBeforeOKClick wipes
 * the card data when the connection has no credit-card type. Release removes the observer and
 * bindings, so it must come after AwakeFromNib, which is the only place they are added.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The first attribute ties this editor to the credit-card data-entry descriptor type. Register
    /// exposes the class to the Objective-C runtime under this name, so a nib can create it.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DataEntryCreditCardConnectionTypeDescriptor))]
    [Register("CreditCardDataEntrySettingsViewController")]
    public class CreditCardDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        /// <summary>
        /// Used by the runtime when it wraps an already existing native controller.
        /// </summary>
        public CreditCardDataEntrySettingsViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Called when the controller is unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public CreditCardDataEntrySettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named "DataEntrySettingsViewController" from the main bundle, not a nib
        /// named after this class.
        /// </summary>
        public CreditCardDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor)
            : base (descriptor, "DataEntrySettingsViewController", NSBundle.MainBundle)
        {
        }

        #region Outlets
        /// <summary>
        /// Outlets are set by the nib when it loads and stay null before that, so AwakeFromNib is
        /// the first point where they can be used.
        /// </summary>
        [Outlet]
        private RDMPasswordView pvCardNumber { get; set; }

        [Outlet]
        private RDMPasswordView pvExpirationMonth { get; set; }

        [Outlet]
        private RDMPasswordView pvExpirationYear { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        [Outlet]
        private RDMPasswordView pvPin { get; set; }

        [Outlet]
        private RDMPasswordView pvSecurity { get; set; }

        [Outlet]
        private RDMPasswordView pvVerifiedBy { get; set; }

        [Outlet]
        private RDMPasswordView pvValidFromMonth { get; set; }

        [Outlet]
        private RDMPasswordView pvValidFromYear { get; set; }

        [Outlet]
        private RDMPasswordView pvSecureCode { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        /// Disposes each connected outlet and sets it to null. The null checks skip outlets the nib
        /// left unconnected, and they make a second call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (pvCardNumber != null)
            {
                pvCardNumber.Dispose();
                pvCardNumber = null;
            }

            if (pvExpirationMonth != null)
            {
                pvExpirationMonth.Dispose();
                pvExpirationMonth = null;
            }

            if (pvExpirationYear != null)
            {
                pvExpirationYear.Dispose();
                pvExpirationYear = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (pvPin != null)
            {
                pvPin.Dispose();
                pvPin = null;
            }

            if (pvSecurity != null)
            {
                pvSecurity.Dispose();
                pvSecurity = null;
            }

            if (pvVerifiedBy != null)
            {
                pvVerifiedBy.Dispose();
                pvVerifiedBy = null;
            }

            if (pvValidFromMonth != null)
            {
                pvValidFromMonth.Dispose();
                pvValidFromMonth = null;
            }

            if (pvValidFromYear != null)
            {
                pvValidFromYear.Dispose();
                pvValidFromYear = null;
            }

            if (pvSecureCode != null)
            {
                pvSecureCode.Dispose();
                pvSecureCode = null;
            }
        }
        #endregion

        /// <summary>
        /// Hides the base View with a typed cast, which throws InvalidCastException if the nib's
        /// root view is of another type.
        /// </summary>
        public CreditCardDataEntrySettingsView View => (CreditCardDataEntrySettingsView)base.View;

        /// <summary>
        /// Exported so nib bindings can read it by key. The value is read from the current data
        /// source on every access and is never cached.
        /// </summary>
        [Export("mustResolveSensitiveProperties")]
        public bool MustResolveSensitiveProperties => DataSourceManager.GetCurrentDataSource().MustResolveSensitiveProperties;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The flag is forced on before it is read below, so a data source that must resolve
            // sensitive properties always starts with the card number masked.
            if (MustResolveSensitiveProperties)
            {
                ConnectionModel.DataEntry.CreditCardHideSensitive = true;
            }

            // The key path runs through representedObject, so a change to the flag on the
            // DataEntry reaches ObserveValue. ObserveValue reads the model again instead of using
            // the change dictionary.
            AddObserver(this, new NSString("representedObject.DataEntry.CreditCardHideSensitive"), NSKeyValueObservingOptions.New, IntPtr.Zero);

            pvCardNumber.ShowOptionButton = false;
            // The reveal toggle appears only while the number is hidden. For example, a flag of
            // true shows the toggle, and a flag of false leaves no toggle.
            pvCardNumber.ShowToggleButton = ConnectionModel.DataEntry.CreditCardHideSensitive;

            // Continuous updates push every keystroke into CreditCardNumber, not only the final
            // value when editing ends.
            pvCardNumber.TextField.Bind("value".ToNSString(), this, "representedObject.DataEntry.CreditCardNumber".ToNSString(), new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));
            // Only the card number follows representedObject.IsEditable directly. Every other
            // field binds its editable state to this text field, so a change to IsEditable reaches
            // all of them through it.
            pvCardNumber.TextField.Bind("editable".ToNSString(), this, "representedObject.IsEditable".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            // Binds each password view's ConnectionModel to the controller's ConnectionModel under
            // the key "ConnectionModel". The same binding is repeated for every field below.
            pvCardNumber.Bind("ConnectionModel".ToNSString(), ConnectionModel, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);

            pvValidFromMonth.ShowOptionButton = false;
            pvValidFromMonth.ShowToggleButton = false;
            // The month, year and security fields get a DigitStringFormatter. PIN, password,
            // verified-by and secure code accept any text.
            pvValidFromMonth.TextField.Formatter = new DigitStringFormatter();
            pvValidFromMonth.TextField.Bind("editable".ToNSString(), pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            // Unlike the other values, this binds to the DataEntry object captured now rather than
            // through a representedObject key path. A later change of representedObject does not
            // move this binding.
            pvValidFromMonth.TextField.Bind("value".ToNSString(), ConnectionModel.DataEntry, "CreditCardValidFromMonth", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));
            // The valid-from fields and secure code take their placeholder from
            // representedObject.Placeholder.
            pvValidFromMonth.TextField.Bind("placeholderString".ToNSString(), this, "representedObject.Placeholder".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            pvValidFromMonth.Bind("ConnectionModel".ToNSString(), ConnectionModel, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);

            pvValidFromYear.ShowOptionButton = false;
            pvValidFromYear.ShowToggleButton = false;
            pvValidFromYear.TextField.Formatter = new DigitStringFormatter();
            pvValidFromYear.TextField.Bind("editable".ToNSString(), pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvValidFromYear.TextField.Bind("value".ToNSString(), ConnectionModel.DataEntry, "CreditCardValidFromYear", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));
            pvValidFromYear.TextField.Bind("placeholderString".ToNSString(), this, "representedObject.Placeholder".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            pvValidFromYear.Bind("ConnectionModel".ToNSString(), ConnectionModel, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);

            pvExpirationMonth.ShowOptionButton = false;
            pvExpirationMonth.ShowToggleButton = false;
            pvExpirationMonth.TextField.Formatter = new DigitStringFormatter();
            pvExpirationMonth.TextField.Bind("editable".ToNSString(), pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvExpirationMonth.TextField.Bind("value".ToNSString(), this, "representedObject.DataEntry.CreditCardExpirationMonth".ToNSString(), new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));
            pvExpirationMonth.TextField.Bind("placeholderString".ToNSString(), this, "representedObject.IsEditable".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            pvExpirationMonth.Bind("ConnectionModel".ToNSString(), ConnectionModel, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);

            pvExpirationYear.ShowOptionButton = false;
            pvExpirationYear.ShowToggleButton = false;
            pvExpirationYear.TextField.Formatter = new DigitStringFormatter();
            pvExpirationYear.TextField.Bind("editable".ToNSString(), pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvExpirationYear.TextField.Bind("value".ToNSString(), this, "representedObject.DataEntry.CreditCardExpirationYear".ToNSString(), new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));
            pvExpirationYear.TextField.Bind("placeholderString".ToNSString(), this, "representedObject.IsEditable".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            pvExpirationYear.Bind("ConnectionModel".ToNSString(), ConnectionModel, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);

            // The security field keeps its toggle hidden like the other fields. Only the card
            // number's toggle follows the hide flag.
            pvSecurity.ShowOptionButton = false;
            pvSecurity.ShowToggleButton = false;
            pvSecurity.TextField.Formatter = new DigitStringFormatter();
            pvSecurity.TextField.Bind("editable".ToNSString(), pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvSecurity.TextField.Bind("value".ToNSString(), this, "representedObject.DataEntry.CreditCardSecurity".ToNSString(), new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));
            pvSecurity.TextField.Bind("placeholderString".ToNSString(), this, "representedObject.IsEditable".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            pvSecurity.Bind("ConnectionModel".ToNSString(), ConnectionModel, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);

            pvPin.ShowOptionButton = false;
            pvPin.ShowToggleButton = false;
            pvPin.TextField.Bind("editable".ToNSString(), pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvPin.TextField.Bind("value".ToNSString(), this, "representedObject.DataEntry.CreditCardPin".ToNSString(), new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));
            pvPin.TextField.Bind("placeholderString".ToNSString(), this, "representedObject.IsEditable".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            pvPin.Bind("ConnectionModel".ToNSString(), ConnectionModel, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);

            pvPassword.ShowOptionButton = false;
            pvPassword.ShowToggleButton = false;
            pvPassword.TextField.Bind("editable".ToNSString(), pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvPassword.TextField.Bind("value".ToNSString(), this, "representedObject.DataEntry.CreditCardPassword".ToNSString(), new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));
            pvPassword.TextField.Bind("placeholderString".ToNSString(), this, "representedObject.IsEditable".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind("ConnectionModel".ToNSString(), ConnectionModel, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);

            pvVerifiedBy.ShowOptionButton = false;
            pvVerifiedBy.ShowToggleButton = false;
            pvVerifiedBy.TextField.Bind("editable".ToNSString(), pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvVerifiedBy.TextField.Bind("value".ToNSString(), this, "representedObject.DataEntry.CreditCardVerifiedBy".ToNSString(), new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));
            pvVerifiedBy.TextField.Bind("placeholderString".ToNSString(), this, "representedObject.IsEditable".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            pvVerifiedBy.Bind("ConnectionModel".ToNSString(), ConnectionModel, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);

            pvSecureCode.ShowOptionButton = false;
            pvSecureCode.ShowToggleButton = false;
            pvSecureCode.TextField.Bind("editable".ToNSString(), pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvSecureCode.TextField.Bind("value".ToNSString(), this, "representedObject.DataEntry.CreditCardSecureCode".ToNSString(), new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));
            pvSecureCode.TextField.Bind("placeholderString".ToNSString(), this, "representedObject.Placeholder".ToNSString(), ObjectHelper.NSDictionaryEmpty);
            pvSecureCode.Bind("ConnectionModel".ToNSString(), ConnectionModel, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);

            // When the number is not hidden, it is revealed 200 ms later. The Task is discarded,
            // so nothing waits on it and any exception it raises is not observed.
            if (!ConnectionModel.DataEntry.CreditCardHideSensitive)
            {
                // The change to ShowsText is passed to ThreadManager.Invoke rather than set
                // directly inside the continuation.
                _ = System.Threading.Tasks.Task.Delay(200).ContinueWith(_ => ThreadManager.Invoke(() => pvCardNumber.TextField.ShowsText = true, false, false));
            }
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            // Handles only the key path registered in AwakeFromNib.
            if (keyPath == "representedObject.DataEntry.CreditCardHideSensitive")
            {
                // Keeps the toggle and the visibility in step. With the flag true, the toggle
                // shows and the text is masked. With the flag false, there is no toggle and the
                // text shows.
                pvCardNumber.ShowToggleButton = ConnectionModel.DataEntry.CreditCardHideSensitive;
                pvCardNumber.TextField.ShowsText = !pvCardNumber.ShowToggleButton;
            }
            else
            {
                // Any other key path goes to the base class, which may have registered its own
                // observers.
                base.ObserveValue(keyPath, ofObject, change, context);
            }
        }

        public override bool OnBeforeOKClick()
        {
            // Looks in the saved connection's DataEntry, not in ConnectionModel.DataEntry, for a
            // type entry whose DataEntryConnectionType is CreditCard.
            if (ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(x => x.DataEntryConnectionType == DataEntryConnectionType.CreditCard) is null)
            {
                // Owner, number, security code, expiry, type, PIN, password, verified-by, secure
                // code and valid-from are cleared, and the hide flag is reset to false.
                ConnectionModel.DataEntry.CreditCardOwner = string.Empty;
                ConnectionModel.DataEntry.CreditCardNumber = string.Empty;
                ConnectionModel.DataEntry.CreditCardSecurity = string.Empty;
                ConnectionModel.DataEntry.CreditCardExpirationMonth = string.Empty;
                ConnectionModel.DataEntry.CreditCardExpirationYear = string.Empty;
                ConnectionModel.DataEntry.CreditCardType = string.Empty;
                ConnectionModel.DataEntry.CreditCardPin = string.Empty;
                ConnectionModel.DataEntry.CreditCardPassword = string.Empty;
                ConnectionModel.DataEntry.CreditCardVerifiedBy = string.Empty;
                ConnectionModel.DataEntry.CreditCardSecureCode = string.Empty;
                ConnectionModel.DataEntry.CreditCardValidFromMonth = string.Empty;
                ConnectionModel.DataEntry.CreditCardValidFromYear = string.Empty;
                ConnectionModel.DataEntry.CreditCardHideSensitive = false;

                // Returns true without calling the base, so the base class's own OK handling is
                // skipped when the card data has just been cleared.
                return true;
            }

            // If a credit-card entry exists, the card fields are kept and the base class decides.
            return base.OnBeforeOKClick();
        }

        public override bool Release()
        {
            // If the base refuses, this returns false and leaves the observer and every binding in
            // place, so a later call can still remove them.
            if (!base.Release())
            {
                return false;
            }

            // Matches the AddObserver in AwakeFromNib. KVO raises an exception when an observer
            // that was never registered is removed.
            RemoveObserver(this, "representedObject.DataEntry.CreditCardHideSensitive");
            // The card number has no placeholder binding, so only its value and editable bindings
            // are undone.
            pvCardNumber.TextField.Unbind("value");
            pvCardNumber.TextField.Unbind("editable");
            // Each remaining field undoes the editable, value and placeholderString bindings that
            // AwakeFromNib set on its text field.
            pvExpirationMonth.TextField.Unbind("editable");
            pvExpirationMonth.TextField.Unbind("value");
            pvExpirationMonth.TextField.Unbind("placeholderString");
            pvExpirationYear.TextField.Unbind("editable");
            pvExpirationYear.TextField.Unbind("value");
            pvExpirationYear.TextField.Unbind("placeholderString");
            pvSecurity.TextField.Unbind("editable");
            pvSecurity.TextField.Unbind("value");
            pvSecurity.TextField.Unbind("placeholderString");
            pvPin.TextField.Unbind("editable");
            pvPin.TextField.Unbind("value");
            pvPin.TextField.Unbind("placeholderString");
            pvPassword.TextField.Unbind("editable");
            pvPassword.TextField.Unbind("value");
            pvPassword.TextField.Unbind("placeholderString");
            pvVerifiedBy.TextField.Unbind("editable");
            pvVerifiedBy.TextField.Unbind("value");
            pvVerifiedBy.TextField.Unbind("placeholderString");
            pvValidFromMonth.TextField.Unbind("editable");
            pvValidFromMonth.TextField.Unbind("value");
            pvValidFromMonth.TextField.Unbind("placeholderString");
            pvValidFromYear.TextField.Unbind("editable");
            pvValidFromYear.TextField.Unbind("value");
            pvValidFromYear.TextField.Unbind("placeholderString");
            pvSecureCode.TextField.Unbind("editable");
            pvSecureCode.TextField.Unbind("value");
            pvSecureCode.TextField.Unbind("placeholderString");

            // Reports that the base release succeeded and this controller's bindings are gone.
            return true;
        }
    }
}
