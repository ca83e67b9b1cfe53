/*
 * Settings tab controller for PuTTY's advanced options. The descriptor constructor hands its
 * descriptor and nib name to BaseSettingsViewController, which loads the nib from the main bundle,
 * and View returns the loaded view cast to its concrete type.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PuttyAdvancedTabViewController")]
    public class PuttyAdvancedTabViewController : BaseSettingsViewController
    {
		#region Constructors

        public PuttyAdvancedTabViewController(IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
        public PuttyAdvancedTabViewController(NSCoder coder) : base(coder)
		{
		}

        public PuttyAdvancedTabViewController(IConnectionTypeDescriptor descriptor) :
            base(descriptor, "PuttyAdvancedTabViewController", NSBundle.MainBundle)
        {
		}
		
		#endregion

        #region Properties

        public new PuttyAdvancedTabView View => (PuttyAdvancedTabView)base.View;
        
        #endregion
	}
}
