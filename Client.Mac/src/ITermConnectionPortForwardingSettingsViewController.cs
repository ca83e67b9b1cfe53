/*
 * Port-forwarding tab for iTerm entries, built in code around an SSH port-forwarding configuration
 * controller. LoadView wraps that controller's view and copies each stored forwarding string into
 * its list. On OK, the list is converted back to strings before base validation runs.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using Client;
	using CoreGraphics;
	using Business;
	using Client.Scaffolds;
	using Daldevel.Utils;
	using System.Linq;
	using Managers;
	
	public class ITermConnectionPortForwardingSettingsViewController : BaseSettingsViewController
	{
		SSHPortForwardingConfigurationViewController forwardingController;

		public ITermConnectionPortForwardingSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, null, null)
		{
		}

		public override void LoadView()
		{
			forwardingController = new SSHPortForwardingConfigurationViewController();

			// The wrapper takes the child's bounds and uses that size as its preferred size.
			BaseView newView = new BaseView(forwardingController.View.Bounds);

			newView.PreferredSize = newView.Frame.Size;
			newView.AddSubview(forwardingController.View);

			this.View = newView;
			SetModelToViewInternal();
		}

		public override bool OnBeforeOKClick()
		{
			// If writing the list back fails, base validation is skipped and OK is refused.
			return SetViewToModelInternal() && base.OnBeforeOKClick();
		}

		void SetModelToViewInternal()
		{
			// A null stored list leaves the editor empty.
			if (ConnectionModel.ITerm.PortForwardings != null)
			{
				ConnectionModel.ITerm.PortForwardings.ForEach(_ =>
					forwardingController.PortForwardingsModel.InsertObject(SSHPortForwardingConfigurationModel.FromString(_)));
			}
		}

		bool SetViewToModelInternal()
		{
			try
			{
				var forwardings = forwardingController.PortForwardingsModel.ContentArray.ToManagedArray<SSHPortForwardingConfigurationModel>();
				ConnectionModel.ITerm.PortForwardings = forwardings.Select(SSHPortForwardingConfigurationModel.AsString).ToArray();

				return true;
			}
			catch (Exception ex)
			{
				// The conversion finishes before the assignment, so on any error the stored
				// forwardings are left as they were and only a log entry is written.
				LogManager.LogError(ex);
				return false;
			}
		}
	}
}
