using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Root view registered for the nib; no outlets are wired, so releasing outlets does nothing.
    /// </summary>
    [Register("GroupInfoAssignView")]
    public class GroupInfoAssignView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public GroupInfoAssignView (IntPtr handle) : base (handle)
		{
		}


	    // used when loading the designer
	    [Export ("initWithCoder:")]
	    public GroupInfoAssignView (NSCoder coder) : base (coder)
	    {
	    }
#endregion

	    void ReleaseDesignerOutlets()
	    {
	    }
	}
}
