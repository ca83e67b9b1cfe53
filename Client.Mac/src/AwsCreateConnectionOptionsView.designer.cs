using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class AwsCreateConnectionOptionsView : BaseView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
