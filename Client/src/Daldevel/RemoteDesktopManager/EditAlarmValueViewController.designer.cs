using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class EditAlarmValueViewController
	{
		[Outlet]
		Client.Controls.RDMPasswordView pvAlarmCode { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (pvAlarmCode != null)
			{
				pvAlarmCode.Dispose();
				pvAlarmCode = null;
			}
		}
	}
}
