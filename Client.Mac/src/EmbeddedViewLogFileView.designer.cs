namespace Daldevel.RemoteDesktopManager
{
	using Foundation;
	using System.CodeDom.Compiler;

	[Register ("EmbeddedViewLogFileView")]
	partial class EmbeddedViewLogFileView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
