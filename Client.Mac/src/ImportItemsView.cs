using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Backing view class registered for the nib; it has no outlets, so there is nothing to
    /// release.
    /// </summary>
    [Register("ImportItemsView")]
	public class ImportItemsView : Client.BaseView
	{

		#region Constructors

		// Called when created from unmanaged code
		public ImportItemsView (nint handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ImportItemsView (NSCoder coder) : base (coder)
		{
		}

		#endregion

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
