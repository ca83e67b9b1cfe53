namespace Daldevel.RemoteDesktopManager
{
	using System;

	[Foundation.Register ("PortForwardConnectionSettingsView")]
	public class PortForwardConnectionSettingsView : Client.BaseView
	{
	    public PortForwardConnectionSettingsView (nint handle) : base (handle)
	    {
	    }

	    
	    [Foundation.ExportAttribute ("initWithCoder:")]
	    public PortForwardConnectionSettingsView (Foundation.NSCoder coder) : base (coder)
	    {
	    }
	    
	    void ReleaseDesignerOutlets ()
	    {
	    }
	}
}
