/*
 * Exposes a connection model to Cocoa bindings under a private exported key, and hands that
 * model's connection to callers through the touch-connection interface; both read the same backing
 * field.
 */
using System;
using AppKit;
using CoreGraphics;
using Client;
using Foundation;


namespace Daldevel.RemoteDesktopManager
{
	[Register("BatchEditGeneralView")]
	public partial class BatchEditGeneralView : BaseView, Business.ITouchConnection
	{
		private Client.Scaffolds.ConnectionModel connectionOverrideValue;

		public BatchEditGeneralView(IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditGeneralView(NSCoder coder) : base (coder)
		{
		}

		public virtual Business.Connection TouchConnection
		{
			// Yields null when no model has been assigned, rather than throwing.
			get { return this.connectionOverride?.Connection; }
		}

		[Export("connectionOverride")]
		private Client.Scaffolds.ConnectionModel connectionOverride
		{
			get { return this.connectionOverrideValue; }
			set
			{
				// The notification key matches the exported key, so observers of
				// connectionOverride are told when it is reassigned.
				this.WillChangeValue(nameof(connectionOverride));
				this.connectionOverrideValue = value;
				this.DidChangeValue(nameof(connectionOverride));
			}
		}
	}
}
