/*
 * Registered custom view for the PuTTY general tab, supplying only the constructors used by native
 * allocation and nib loading.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PuttyGeneralTabView")]
	public class PuttyGeneralTabView : BaseView
	{
		#region Constructors

		public PuttyGeneralTabView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PuttyGeneralTabView(NSCoder coder) : base(coder)
		{
		}

		#endregion

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
