/*
 * Registers the SelectZohoVaultEntryView Cocoa type so a nib can create it from a handle or a
 * coder; it adds no outlets or behaviour.
 */
using Client;

using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{

	[Register ("SelectZohoVaultEntryView")]
	public class SelectZohoVaultEntryView : BaseView
	{
		#region Constructors
		public SelectZohoVaultEntryView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectZohoVaultEntryView(NSCoder coder) : base(coder)
		{			
		}
		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}
}
