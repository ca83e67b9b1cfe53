/*
 * Shows an editable port next to a disabled default port. Port starts at the given value and
 * follows the spin button while it stays positive. Save answers Apply, the use-default handler
 * answers Accept and Cancel answers Cancel, so the caller picks between Port and DefaultPort by
 * the response.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Gtk;

namespace Client.Windows.Select
{
    public class PortSelectionWindow : BaseModalDialog
	{
		[Builder.Object] private readonly SpinButton sbPort;
		[Builder.Object] private readonly SpinButton sbDefaultPort;

		public PortSelectionWindow(int defaultPort, int port)
			: this(defaultPort,port, BuilderHelper.CreateBuilder())
		{
		}

		private PortSelectionWindow(int defaultPort, int port, Builder builder)
			: base(builder.GetRawOwnedObject("PortSelectionWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();

			this.Port = port;
			this.DefaultPort = defaultPort;

			this.sbPort.Value = this.Port;
			this.sbDefaultPort.Value = this.DefaultPort;

			// The default is shown for reference only and cannot be edited.
			this.sbDefaultPort.Sensitive = false;

		}

		public int DefaultPort { get; }

		public int Port { get; private set; }

		//Event handlers
		public void Cancel(object sender, EventArgs args)
		{
			this.Respond(ResponseType.Cancel);
			this.Hide();
		}

		public void Save(object sender, EventArgs args)
		{
			this.Respond(ResponseType.Apply);
			this.Hide();
		}

		private void UseDefault(object sender, EventArgs args)
		{
			this.Respond(ResponseType.Accept);
			this.Hide();
		}

		private void ValueChaged(object sender, EventArgs args)
		{
			// Rejects zero or negative input by restoring the last accepted Port; e.g. entering 0
			// after 3389 puts 3389 back.
			if (this.sbPort.Value > 0)
			{
				this.Port = this.sbPort.ValueAsInt;
			}
			else
			{
				this.sbPort.Value = this.Port;
			}
		}
	}
}
