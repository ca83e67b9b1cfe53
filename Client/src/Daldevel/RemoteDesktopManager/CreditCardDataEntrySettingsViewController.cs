/*
 * Edits the credit card fields of a data entry connection on macOS through ten password-style text
 * views, wired to the connection model by Cocoa bindings. AwakeFromNib sets up the fields and the
 * bindings. It also starts key-value observation of the hide-sensitive flag, and ObserveValue
 * reacts to changes of that flag. OnBeforeOKClick wipes the card data when the entry has no credit
 * card type. Release undoes the bindings and the observer, and has to run after AwakeFromNib has
 * wired them up. The outlets are shared state between setup and teardown, and every bound field
 * except the card number takes its editable state from the card number field.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helpers.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using AppKit;
using Client;
using CoreAnimation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Controls;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The attribute links this controller to the credit card data entry descriptor as its editor.
    /// Register exposes the class to the Objective-C runtime under the given name, so nib files can
    /// create it.
    /// </summary>
    [Client.EditorForTypeDescriptor(typeof(DataEntryCreditCardConnectionTypeDescriptor))]
    [Register("CreditCardDataEntrySettingsViewController")]
    public class CreditCardDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        #region Constructors

        /// <summary>
        /// Used by the runtime when it wraps an existing native instance. All setup is left to
        /// AwakeFromNib.
        /// </summary>
        public CreditCardDataEntrySettingsViewController(IntPtr handle) : base(handle)
        {
            
        }

        /// <summary>
        /// Called when the controller is unarchived from a nib or storyboard through initWithCoder.
        /// </summary>
        [Export("initWithCoder:")]
        public CreditCardDataEntrySettingsViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// Creates the controller in code from a descriptor and loads the
        /// CreditCardDataEntrySettingsView nib from the main bundle. Loading the nib fills the
        /// outlets and then triggers AwakeFromNib.
        /// </summary>
        public CreditCardDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "CreditCardDataEntrySettingsView", NSBundle.MainBundle)
        {

        }

        #endregion

        #region Outlets

        /// <summary>
        /// Holds the card number. It is the only field whose reveal toggle can be shown, and the
        /// other nine fields bind their editable state to its text field.
        /// </summary>
        [Outlet]
        Client.Controls.RDMPasswordView pvCardNumber { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvExpirationMonth { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvExpirationYear { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvPassword { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvPin { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvSecureCode { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvSecurity { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvValidFromMonth { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvValidFromYear { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvVerifiedBy { get; set; }

        /// <summary>
        /// Disposes each outlet and sets it to null. The null checks make a second call skip
        /// outlets that are already released. pvSecureCode is listed last here, but the order makes
        /// no difference, since each outlet is handled on its own.
        /// </summary>
        void ReleaseDesignerOutlets()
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

        #region Properties

        /// <summary>
        /// Hides the base View with the concrete view type. The cast throws InvalidCastException if
        /// the loaded view is of any other type.
        /// </summary>
        public new CreditCardDataEntrySettingsView View => (CreditCardDataEntrySettingsView)base.View;

        /// <summary>
        /// Exported so Objective-C bindings can read it by key. It is not cached: each read asks
        /// DataSourceManager for the current data source again.
        /// </summary>
        [Export("mustResolveSensitiveProperties")]
        public bool MustResolveSensitiveProperties => DataSourceManager.GetCurrentDataSource().MustResolveSensitiveProperties; 

        #endregion

        #region Methods

        /// <summary>
        /// Runs after the nib has filled the outlets, so every pv field must be connected in the
        /// nib by now, or the first member access throws.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // When the data source demands it, hiding is forced on before anything reads the flag,
            // so the toggle setup below and the delayed reveal both see true.
            if (MustResolveSensitiveProperties)
            {
                ConnectionModel.DataEntry.CreditCardHideSensitive = true;
            }

            // Observes this controller through the full key path, so ObserveValue fires whenever
            // the flag changes. It also fires when ConnectionModel or DataEntry is replaced. The
            // key path and the zero context must match the RemoveObserver call in Release.
            AddObserver(this, new NSString("ConnectionModel.DataEntry.CreditCardHideSensitive"), NSKeyValueObservingOptions.New, IntPtr.Zero);

            pvCardNumber.ShowOptionButton = false;
            // The toggle appears only while sensitive data is hidden. With hiding off, the number
            // is shown outright, and a reveal button has no purpose.
            pvCardNumber.ShowToggleButton = ConnectionModel.DataEntry.CreditCardHideSensitive;
            // The option value 1 turns on continuous updates, so the model changes on each
            // keystroke and not only when editing ends.
            pvCardNumber.TextField.Bind("value", this, "ConnectionModel.DataEntry.CreditCardNumber", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // Input is enabled only while Model.CanWrite is true, and the view is visible only
            // while the connection model reports CanReadConnection. The same pair of bindings is
            // repeated for every field below.
            pvCardNumber.TextField.Bind("enabled", this, "Model.CanWrite", ObjectHelper.NSDictionaryEmpty);
            pvCardNumber.Bind("visible", this.ConnectionModel, "CanReadConnection", ObjectHelper.NSDictionaryEmpty);
            
            pvValidFromMonth.ShowOptionButton = false;
            pvValidFromMonth.ShowToggleButton = false;
            // DigitStringFormatter is attached only to the date fields and pvSecurity. The pin,
            // password, verified-by and secure code fields get no formatter.
            pvValidFromMonth.TextField.Formatter = new Client.DigitStringFormatter();
            // Makes this field follow the card number field's editable state, so changing that one
            // field changes every dependent field.
            pvValidFromMonth.TextField.Bind("editable", pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            // Unlike the other value bindings, this one and the valid-from year target the
            // DataEntry object as it is now, not a key path from this controller. If
            // ConnectionModel.DataEntry is later replaced, the binding stays on the old object.
            pvValidFromMonth.TextField.Bind("value", ConnectionModel.DataEntry, "CreditCardValidMonth", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvValidFromMonth.TextField.Bind("enabled", this, "Model.CanWrite", ObjectHelper.NSDictionaryEmpty);
            pvValidFromMonth.Bind("visible", this.ConnectionModel, "CanReadConnection", ObjectHelper.NSDictionaryEmpty);

            pvValidFromYear.ShowOptionButton = false;
            pvValidFromYear.ShowToggleButton = false;
            pvValidFromYear.TextField.Formatter = new Client.DigitStringFormatter();
            pvValidFromYear.TextField.Bind("editable", pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvValidFromYear.TextField.Bind("value", ConnectionModel.DataEntry, "CreditCardValidYear", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvValidFromYear.TextField.Bind("enabled", this, "Model.CanWrite", ObjectHelper.NSDictionaryEmpty);
            pvValidFromYear.Bind("visible", this.ConnectionModel, "CanReadConnection", ObjectHelper.NSDictionaryEmpty);

            pvExpirationMonth.ShowOptionButton = false;
            pvExpirationMonth.ShowToggleButton = false;
            pvExpirationMonth.TextField.Formatter = new Client.DigitStringFormatter();
            pvExpirationMonth.TextField.Bind("editable", pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvExpirationMonth.TextField.Bind("value", this, "ConnectionModel.DataEntry.CreditCardExpirationMonth", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvExpirationMonth.TextField.Bind("enabled", this, "Model.CanWrite", ObjectHelper.NSDictionaryEmpty);
            pvExpirationMonth.Bind("visible", this.ConnectionModel, "CanReadConnection", ObjectHelper.NSDictionaryEmpty);

            pvExpirationYear.ShowOptionButton = false;
            pvExpirationYear.ShowToggleButton = false;
            pvExpirationYear.TextField.Formatter = new Client.DigitStringFormatter();
            pvExpirationYear.TextField.Bind("editable", pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvExpirationYear.TextField.Bind("value", this, "ConnectionModel.DataEntry.CreditCardExpirationYear", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvExpirationYear.TextField.Bind("enabled", this, "Model.CanWrite", ObjectHelper.NSDictionaryEmpty);
            pvExpirationYear.Bind("visible", this.ConnectionModel, "CanReadConnection", ObjectHelper.NSDictionaryEmpty);

            pvSecurity.ShowOptionButton = false;
            pvSecurity.ShowToggleButton = false;
            pvSecurity.TextField.Formatter = new Client.DigitStringFormatter();
            pvSecurity.TextField.Bind("editable", pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvSecurity.TextField.Bind("value", this, "ConnectionModel.DataEntry.CreditCardSecurity", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvSecurity.TextField.Bind("enabled", this, "Model.CanWrite", ObjectHelper.NSDictionaryEmpty);
            pvSecurity.Bind("visible", this.ConnectionModel, "CanReadConnection", ObjectHelper.NSDictionaryEmpty);

            pvPin.ShowOptionButton = false;
            pvPin.ShowToggleButton = false;
            pvPin.TextField.Bind("editable", pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvPin.TextField.Bind("value", this, "ConnectionModel.DataEntry.CreditCardPin", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvPin.TextField.Bind("enabled", this, "Model.CanWrite", ObjectHelper.NSDictionaryEmpty);
            pvPin.Bind("visible", this.ConnectionModel, "CanReadConnection", ObjectHelper.NSDictionaryEmpty);

            pvPassword.ShowOptionButton = false;
            pvPassword.ShowToggleButton = false;
            pvPassword.TextField.Bind("editable", pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvPassword.TextField.Bind("value", this, "ConnectionModel.DataEntry.CreditCardPassword", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvPassword.TextField.Bind("enabled", this, "Model.CanWrite", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind("visible", this.ConnectionModel, "CanReadConnection", ObjectHelper.NSDictionaryEmpty);

            pvVerifiedBy.ShowOptionButton = false;
            pvVerifiedBy.ShowToggleButton = false;
            pvVerifiedBy.TextField.Bind("editable", pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvVerifiedBy.TextField.Bind("value", this, "ConnectionModel.DataEntry.CreditCardVerifiedBy", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvVerifiedBy.TextField.Bind("enabled", this, "Model.CanWrite", ObjectHelper.NSDictionaryEmpty);
            pvVerifiedBy.Bind("visible", this.ConnectionModel, "CanReadConnection", ObjectHelper.NSDictionaryEmpty);

            pvSecureCode.ShowOptionButton = false;
            pvSecureCode.ShowToggleButton = false;
            pvSecureCode.TextField.Bind("editable", pvCardNumber.TextField, "editable", ObjectHelper.NSDictionaryEmpty);
            pvSecureCode.TextField.Bind("value", this, "ConnectionModel.DataEntry.CreditCardSecureCode", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvSecureCode.TextField.Bind("enabled", this, "Model.CanWrite", ObjectHelper.NSDictionaryEmpty);
            pvSecureCode.Bind("visible", this.ConnectionModel, "CanReadConnection", ObjectHelper.NSDictionaryEmpty);

            // Reveals the card number only when hiding is off. When hiding is on, the number stays
            // masked, and the toggle set up above is the way to show it.
            if (!ConnectionModel.DataEntry.CreditCardHideSensitive)
            {
                // The change is made about 200 ms later, not at once. The continuation runs on a
                // thread-pool thread, so the ShowsText change goes through ThreadManager.Invoke.
                Task.Delay(200).ContinueWith(_ =>
                {
                    ThreadManager.Invoke(() => { pvCardNumber.TextField.ShowsText = true; }, false, false);
                });            
            }
        }

        /// <summary>
        /// Called by KVO for the observer registered in AwakeFromNib, and for any other observation
        /// that the base class relies on.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            // Only the hide-sensitive key path is handled here. The return keeps it from reaching
            // the base implementation, and every other key path is passed on.
            if ((string)keyPath == "ConnectionModel.DataEntry.CreditCardHideSensitive")
            {
                // The toggle and the visible text stay opposite: flag true shows the toggle and
                // masks the number, flag false removes the toggle and shows the number.
                pvCardNumber.ShowToggleButton = ConnectionModel.DataEntry.CreditCardHideSensitive;
                pvCardNumber.TextField.ShowsText = !pvCardNumber.ShowToggleButton;
                return;
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        /// <summary>
        /// Runs before the dialog's OK is accepted. Returning true lets it proceed.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            // Checks whether any connection type entry on the data entry has the CreditCard type.
            // With no such entry, the stored card data has no type to belong to.
            if (ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(p => p.DataEntryConnectionType == DataEntryConnectionType.CreditCard) == null)
            {
                // Sets every credit card field to empty, including owner and type, which have no
                // field in this view. Hiding is reset to false, and the method returns true at
                // once without asking the base class.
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
                return true;
            }

            // When a credit card type entry exists, the data is kept, and the base class decides
            // whether OK may proceed.
            return base.OnBeforeOKClick();
        }

        /// <summary>
        /// Tears down in reverse of AwakeFromNib, but only if the base release succeeds. When
        /// base.Release returns false, the method returns false, and the observer and all bindings
        /// stay in place.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            // Must use the same key path and context as AddObserver in AwakeFromNib, so the
            // matching registration is removed.
            RemoveObserver(this, new NSString("ConnectionModel.DataEntry.CreditCardHideSensitive"), IntPtr.Zero);

            // The card number field never bound editable, so only its value, enabled and visible
            // bindings are removed. Each of the other fields also drops the editable binding that
            // points at this field.
            pvCardNumber.TextField.Unbind("value");
            pvCardNumber.TextField.Unbind("enabled");
            pvCardNumber.Unbind("visible");

            pvExpirationMonth.TextField.Unbind("editable");
            pvExpirationMonth.TextField.Unbind("value");
            pvExpirationMonth.TextField.Unbind("enabled");
            pvExpirationMonth.Unbind("visible");

            pvExpirationYear.TextField.Unbind("editable");
            pvExpirationYear.TextField.Unbind("value");
            pvExpirationYear.TextField.Unbind("enabled");
            pvExpirationYear.Unbind("visible");

            pvSecurity.TextField.Unbind("editable");
            pvSecurity.TextField.Unbind("value");
            pvSecurity.TextField.Unbind("enabled");
            pvSecurity.Unbind("visible");

            pvPin.TextField.Unbind("editable");
            pvPin.TextField.Unbind("value");
            pvPin.TextField.Unbind("enabled");
            pvPin.Unbind("visible");

            pvPassword.TextField.Unbind("editable");
            pvPassword.TextField.Unbind("value");
            pvPassword.TextField.Unbind("enabled");
            pvPassword.Unbind("visible");

            pvVerifiedBy.TextField.Unbind("editable");
            pvVerifiedBy.TextField.Unbind("value");
            pvVerifiedBy.TextField.Unbind("enabled");
            pvVerifiedBy.Unbind("visible");

            pvValidFromMonth.TextField.Unbind("editable");
            pvValidFromMonth.TextField.Unbind("value");
            pvValidFromMonth.TextField.Unbind("enabled");
            pvValidFromMonth.Unbind("visible");

            pvValidFromYear.TextField.Unbind("editable");
            pvValidFromYear.TextField.Unbind("value");
            pvValidFromYear.TextField.Unbind("enabled");
            pvValidFromYear.Unbind("visible");

            pvSecureCode.TextField.Unbind("editable");
            pvSecureCode.TextField.Unbind("value");
            pvSecureCode.TextField.Unbind("enabled");
            pvSecureCode.Unbind("visible");

            // Reports success once the base release has succeeded and every observer and binding
            // made here is gone.
            return true;
        }

        #endregion
    }
}
