using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Root view of the report-type picker dialog, registered under this name for the nib.
    /// </summary>
    [Register("ReportListView")]
    public class ReportListView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ReportListView (IntPtr handle) : base (handle)
		{
		}


	    // used when loading the designer
	    [Export ("initWithCoder:")]
	    public ReportListView (NSCoder coder) : base (coder)
	    {
	    }
#endregion

	    void ReleaseDesignerOutlets()
	    {
	    }
	}
}
