/*
 * Registers a native view for selecting an Azure Key Vault entry, which can be built from a native
 * handle or a nib archive and has no outlets to release.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectAzureKeyVaultEntryView")]
    public class SelectAzureKeyVaultEntryView : BaseView
    {
        public SelectAzureKeyVaultEntryView (IntPtr handle) : base (handle)
        {
        }

		[Export("initWithCoder:")]
        public SelectAzureKeyVaultEntryView (NSCoder coder) : base (coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
