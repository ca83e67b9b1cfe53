/*
 * Asks for a port, showing the default port read-only beside it. Save responds Apply, with the
 * value in Port. UseDefault responds Accept, telling the caller to use DefaultPort. Cancel
 * responds Cancel.
 */
using Client.Helpers;
using Gtk;

namespace Client.Windows.Select
{
	public class PortSelectionWindow : BaseModalDialog
	{
		public PortSelectionWindow(int defaultPort, int port) : this(defaultPort, port, BuilderHelper.CreateBuilder())
		{
		}

		[Builder.Object]
		private readonly SpinButton sbPort;
		[Builder.Object]
		private readonly SpinButton sbDefaultPort;

		private PortSelectionWindow(int defaultPort, int port, Builder builder) : base(builder.GetRawOwnedObject("PortSelectionWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			Port = port;
			DefaultPort = defaultPort;

			sbPort.Value = Port;
			sbDefaultPort.Value = DefaultPort;

			// The default port is shown for reference only and cannot be edited.
			sbDefaultPort.Sensitive = false;
		}

		public int DefaultPort { get; }
		public int Port { get; private set; }

		public void Cancel(object sender, System.EventArgs args)
		{
			Respond(ResponseType.Cancel);
			Hide();
		}

		public void Save(object sender, System.EventArgs args)
		{
			Respond(ResponseType.Apply);
			Hide();
		}

		private void UseDefault(object sender, System.EventArgs args)
		{
			Respond(ResponseType.Accept);
			Hide();
		}

		private void ValueChaged(object sender, System.EventArgs args)
		{
			// Values of 0 or below are rejected and the spinner reverts to the last accepted port;
			// if Port is 3389 and the user enters 0, it shows 3389 again.
			if (sbPort.Value > 0)
			{
				Port = sbPort.ValueAsInt;
			}
			else
			{
				sbPort.Value = Port;
			}
		}
	}
}
