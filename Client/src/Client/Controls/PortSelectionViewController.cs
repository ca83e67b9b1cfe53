using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Controls
{
	/// <summary>
	/// The content of the port selector's popover, as the port dialog of the other front end: the port field,
	/// the default port shown for reference, and Default, Cancel and Save. Closing the popover by any way but
	/// Cancel keeps the port typed; a value of zero or below is refused and the field goes back to the last port.
	/// </summary>
	public class PortSelectionViewController : NSViewController
	{
		private readonly NSTextField portField = new NSTextField();
		private readonly NSTextField defaultPortField = NSTextField.CreateLabel(string.Empty);
		private int port;
		private int defaultPort;
		private int defaultPortLabel = -1;

		/// <summary>Closes the popover; the selector view sets it.</summary>
		public EventHandler Close { get; set; }

		public bool Canceled { get; private set; }

		public int Port
		{
			get => port;
			set
			{
				port = value;
				portField.IntValue = value;
			}
		}

		public int DefaultPort
		{
			get => defaultPort;
			set
			{
				defaultPort = value;
				UpdateDefaultPortField();
			}
		}

		/// <summary>The default shown when above -1, else DefaultPort (as the selector's tooltip).</summary>
		public int DefaultPortLabel
		{
			get => defaultPortLabel;
			set
			{
				defaultPortLabel = value;
				UpdateDefaultPortField();
			}
		}

		/// <summary>Prepares a new opening: nothing canceled yet.</summary>
		public void Reset()
		{
			Canceled = false;
		}

		public override void LoadView()
		{
			var view = new NSView(new CGRect(0, 0, 260, 96));

			var portLabel = NSTextField.CreateLabel(UIResources.lblPort);
			portLabel.Frame = new CGRect(12, 62, 80, 22);
			portField.Frame = new CGRect(96, 62, 152, 22);
			portField.Changed += (sender, e) => AcceptTypedPort();

			defaultPortField.Frame = new CGRect(96, 38, 152, 22);

			var defaultButton = NSButton.CreateButton(UIResources.butDefault, () =>
			{
				Port = DefaultPort;
				Close?.Invoke(this, EventArgs.Empty);
			});
			defaultButton.Frame = new CGRect(12, 6, 76, 28);

			var cancelButton = NSButton.CreateButton(UIResources.butCancel, () =>
			{
				Canceled = true;
				Close?.Invoke(this, EventArgs.Empty);
			});
			cancelButton.Frame = new CGRect(92, 6, 76, 28);

			var saveButton = NSButton.CreateButton(UIResources.butSave, () =>
			{
				AcceptTypedPort();
				Close?.Invoke(this, EventArgs.Empty);
			});
			saveButton.Frame = new CGRect(172, 6, 76, 28);

			view.AddSubview(portLabel);
			view.AddSubview(portField);
			view.AddSubview(defaultPortField);
			view.AddSubview(defaultButton);
			view.AddSubview(cancelButton);
			view.AddSubview(saveButton);
			View = view;
		}

		private void AcceptTypedPort()
		{
			if (portField.IntValue > 0)
			{
				port = portField.IntValue;
			}
			else
			{
				portField.IntValue = port;
			}
		}

		private void UpdateDefaultPortField()
		{
			defaultPortField.StringValue = string.Format(UIResources.lblDefaultPortX, DefaultPortLabel <= -1 ? DefaultPort : DefaultPortLabel);
		}
	}
}
