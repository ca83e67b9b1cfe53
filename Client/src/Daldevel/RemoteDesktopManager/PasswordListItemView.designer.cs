namespace Daldevel.RemoteDesktopManager
{
	partial class PasswordListItemView
	{
		void ReleaseDesignerOutlets()
		{
		}
	}
}
