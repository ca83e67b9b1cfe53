/*
 * Edits a single port forward in a dialog. The constructor wraps a new PortForward, built from the
 * given entity's fields or from defaults, in a PortForwardModel. AwakeFromNib observes the model's
 * Mode so that the isDynamic flag follows it. Validate checks the hosts and, in dynamic mode,
 * clears the destination before accepting.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace SessionLogs
{
	[Register("EditPortForwardViewController")]
	public sealed class EditPortForwardViewController : DialogBase
	{
		private bool _isDynamic;

		#region Outlets

		/// <summary>
		/// Setting this raises the will/did change notifications, so key-value observers of
		/// isDynamic see each change.
		/// </summary>
		[Export("isDynamic")]
		public bool isDynamic
		{
			get { return _isDynamic; }
			set
			{
				WillChangeValue("isDynamic");
				_isDynamic = value;
				DidChangeValue("isDynamic");
			}
		}

		private PortForwardModel _portForward;

		[Export("portForward")]
		public PortForwardModel portForward
		{
			get { return _portForward; }
			private set
			{
				WillChangeValue("portForward");
				_portForward = value;
				DidChangeValue("portForward");
			}
		}

		#endregion

		
		// Called when created from unmanaged code
		public EditPortForwardViewController(IntPtr handle) : base(handle)
		{
			
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public EditPortForwardViewController(NSCoder coder) : base(coder)
		{
		}

		private readonly KeyValueObserver _observer = new KeyValueObserver();

		/// <summary>
		/// With no entity, the defaults are an empty source, source port 1, an empty destination,
		/// destination port 1 and Local mode. Otherwise the model wraps a new PortForward copied
		/// field by field, not the passed entity itself.
		/// </summary>
		public EditPortForwardViewController(PortForward portforwardEntity = null) : base("EditPortForwardViewController", NSBundle.MainBundle)
		{
			if (portforwardEntity == null)
				portForward = new PortForwardModel(new PortForward("", 1, string.Empty, 1, PortForwardMode.Local));
			else
				portForward = new PortForwardModel(new PortForward(portforwardEntity.Source, portforwardEntity.SourcePort, portforwardEntity.Destination, portforwardEntity.DestinationPort, portforwardEntity.Mode));
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The observer uses only the New option, so it fires on later Mode changes, not at
			// registration.
			_observer.AddObserver(this, "portForward.Mode", NSKeyValueObservingOptions.New, new KeyValueObserver.ChangeHandler(KVOCallBack));
			// Sets isDynamic here because the observer above does not report the current Mode.
			isDynamic = portForward.MyPortForward.Mode == Daldevel.RemoteDesktopManager.PortForwardMode.Dynamic;
		}

		private void KVOCallBack(string keyPath, NSObject ofObject, NSDictionary change)
		{
			isDynamic = portForward.MyPortForward.Mode == Daldevel.RemoteDesktopManager.PortForwardMode.Dynamic;
		}
		public new EditPortForwardView TypedView 
		{
			get 
			{
				return (EditPortForwardView)base.TypedView;
			}
		}

		public override bool Validate()
		{
			if (!base.Validate()) return false;

			if (string.IsNullOrEmpty(portForward.SourceHost))
			{
				ApplicationServices.MessageDialogs.DisplayErrorMessage(MessageResources.TheSourceCannotBeEmpty, false);
				return false;
			}

			// A dynamic forward has no destination, so only the other modes require a destination
			// host.
			if (portForward.MyPortForward.Mode != PortForwardMode.Dynamic)
			{
				if (string.IsNullOrEmpty(portForward.DestinationHost))
				{
					ApplicationServices.MessageDialogs.DisplayErrorMessage(MessageResources.TheDestinationCannotBeEmpty, false);
					return false;
				}
			}

			// Validate changes the model when it succeeds: a dynamic forward with destination
			// "host" and port 22 leaves here with "" and 0.
			if (portForward.MyPortForward.Mode == PortForwardMode.Dynamic)
			{
				portForward.DestinationHost = string.Empty;
				portForward.DestinationPort = 0;
			}

			return true;
		}

		protected override void Dispose (bool disposing)
		{
			// Disposes the Mode observer before the base controller is disposed.
			_observer.Dispose();

			base.Dispose (disposing);
		}
	}
}
