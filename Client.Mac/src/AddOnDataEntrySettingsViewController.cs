/*
 * Declares the registered view controller for add-on data entry settings on top of
 * BgalvoTecEntrySettingsViewController, with a typed accessor for its view.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;

    [Foundation.Register("AddOnDataEntrySettingsViewController")]
    public class AddOnDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        public AddOnDataEntrySettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public AddOnDataEntrySettingsViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes the descriptor to the base with a resource name from the string table and the
        /// main bundle, where the view is looked up.
        /// </summary>
        public AddOnDataEntrySettingsViewController(Business.IConnectionTypeDescriptor descriptor) : base(descriptor, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18524), Foundation.NSBundle.MainBundle)
        {
        }

        public new AddOnDataEntrySettingsView View
        {
            // Throws an invalid cast exception if the loaded view is not an
            // AddOnDataEntrySettingsView.
            get { return (AddOnDataEntrySettingsView)base.View; }
        }
    }
}
