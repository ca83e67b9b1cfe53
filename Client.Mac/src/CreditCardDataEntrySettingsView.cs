/*
 * Registers a nib-backed credit card data-entry settings view that adds only the two native
 * constructors to BaseView and has no outlets to release.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("CreditCardDataEntrySettingsView")]
    public class CreditCardDataEntrySettingsView : BaseView
    {
        #region Constructors

        public CreditCardDataEntrySettingsView (IntPtr handle) : base (handle){ }

        [Export ("initWithCoder:")]
        public CreditCardDataEntrySettingsView (NSCoder coder) : base (coder) { }

        #endregion

        private void ReleaseDesignerOutlets ()
        {
        }
    }
}
