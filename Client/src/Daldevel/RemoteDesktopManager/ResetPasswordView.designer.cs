namespace Daldevel.RemoteDesktopManager
{
	using System.CodeDom.Compiler;
	using System.Windows.Forms;
	using Foundation;
	
	[Register ("ResetPasswordView", false)]
	partial class ResetPasswordView
	{
		void ReleaseDesignerOutlets ()
		{
	
		}

	}
}
