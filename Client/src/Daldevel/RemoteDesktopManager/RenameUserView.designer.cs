namespace Daldevel.RemoteDesktopManager
{
	using System.CodeDom.Compiler;
	using System.Windows.Forms;
	using Foundation;
	
	[Register ("RenameUserView", false)]
	partial class RenameUserView
	{
		void ReleaseDesignerOutlets ()
		{
	
		}

	}
}
