namespace Daldevel.RemoteDesktopManager
{
	using Foundation;
	using System.CodeDom.Compiler;

	[Register ("DeleteLogView")]
	partial class DeleteLogView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
