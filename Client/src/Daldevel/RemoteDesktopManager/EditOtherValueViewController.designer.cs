using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class EditOtherValueViewController
	{
		[Outlet]
		Client.Controls.RDMPasswordView pvValue { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (pvValue != null)
			{
				pvValue.Dispose();
				pvValue = null;
			}
		}
	}
}
