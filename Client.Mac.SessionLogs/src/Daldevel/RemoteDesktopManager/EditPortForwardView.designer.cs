namespace Daldevel.RemoteDesktopManager
{
	using System;

	[Foundation.Register ("EditPortForwardView")]
	public class EditPortForwardView : Client.BaseView
	{
	    public EditPortForwardView (nint handle) : base (handle)
	    {
	    }

	    
	    [Foundation.ExportAttribute ("initWithCoder:")]
	    public EditPortForwardView (Foundation.NSCoder coder) : base (coder)
	    {
	    }
	    
	    void ReleaseDesignerOutlets ()
	    {
	    }
	}
}
