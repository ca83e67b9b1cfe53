using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
	public partial class VPNConnectionModel
	{
		/// <summary>
		/// Whether the VPN's dynamic port forces the local host (as the Mac VPN model sets it); observers of
		/// defaultValue are notified.
		/// </summary>
		public void SetForceLocalhostWithDynamicPort(DefaultBoolean force)
		{
			WillChangeValue(@"defaultValue");
			c52f5a4b5da7c853b8068889fe9dc3069.ForceLocalhostWithDynamicPort = force;
			DidChangeValue(@"defaultValue");
		}
	}
}
