/*
 * Shows one port-forward rule: a label for its mode, and entries filled with the source host and
 * port and the destination host and port passed to the constructor. All the work happens in the
 * constructor. The mode label is hidden when no mode is given, and the destination fields are
 * hidden when the destination text is empty.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Embedded
{
	public class EmbeddedPortForwardSettingsView : Box
	{
		#region Required Widgets

		#pragma warning disable 649, 169

		[Builder.Object] private readonly Entry txtSource;
		[Builder.Object] private readonly Entry txtDestination;
		[Builder.Object] private readonly Entry txtSourcePort;
		[Builder.Object] private readonly Entry txtDestinationPort;
		[Builder.Object] private readonly Label lblRemoteOrLocal;
		[Builder.Object] private readonly Label lblSource;
		[Builder.Object] private readonly Label lblDestination;
		[Builder.Object] private readonly Label lblSourcePort;
		[Builder.Object] private readonly Label lblDestinationPort;

		
		#pragma warning restore 649, 169
		#endregion

		/// <summary>
		/// A new builder supplies both the root Box and the widget fields.
		/// </summary>
		public EmbeddedPortForwardSettingsView(PortForwardMode? mode, string source, int sourcePort, string destination, int destinationPort) : this(mode, source, sourcePort, destination, destinationPort, BuilderHelper.CreateBuilder())
		{

		}

		private EmbeddedPortForwardSettingsView(PortForwardMode? mode, string source, int sourcePort, string destination, int destinationPort, Builder builder) : base(builder.GetRawOwnedObject("EmbeddedPortForwardSettingsView"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			// Set before the switch, so a mode outside the three cases still shows the local
			// label.
			lblRemoteOrLocal.Text = UIResources.lblLocalPortForward;

			if (mode != null)
			{
				switch (mode)
				{
					case PortForwardMode.Local:
						lblRemoteOrLocal.Text = UIResources.lblLocalPortForward;
						break;
					case PortForwardMode.Remote:
						lblRemoteOrLocal.Text = UIResources.lblRemotePortForward;
						break;
					case PortForwardMode.Dynamic:
						lblRemoteOrLocal.Text = UIResources.lblDynamicPortForward;
						break;
				}
			}
			else
			{
				lblRemoteOrLocal.Visible = false;
			}

			// A null or empty source is shown as "localhost".
			txtSource.Text = !string.IsNullOrEmpty(source) ? source : "localhost";
			txtSourcePort.Text = sourcePort.ToString();
			txtDestination.Text = destination;
			txtDestinationPort.Text = destinationPort.ToString();

			// Visibility depends only on the destination host text; a nonzero destination port
			// alone does not keep these fields visible.
			bool visibility = !string.IsNullOrEmpty(txtDestination.Text);
			lblDestination.Visible = visibility;
			txtDestination.Visible = visibility;
			lblDestinationPort.Visible = visibility;
			txtDestinationPort.Visible = visibility;
		}
	}
}
