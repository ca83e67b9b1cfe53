/*
 * Holds the connection being batch-edited in a protected property exported as
 * "connectionOverride", so that nib bindings and child controllers in the subclasses can reach it
 * by key path.
 */
using System;
using Foundation;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	public abstract class BaseBatchEditGeneralViewController : BaseViewController
	{
		#region Constructors

		public BaseBatchEditGeneralViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BaseBatchEditGeneralViewController(NSCoder coder) : base(coder)
		{
		}

		public BaseBatchEditGeneralViewController(string nibName, NSBundle bundle) : base(nibName, bundle)
		{
		}

		#endregion

		private ConnectionModel _connectionOverride;

		[Export("connectionOverride")]
		protected ConnectionModel ConnectionOverride
		{
			get { return _connectionOverride; }
			set
			{
				// The will/did-change pair notifies observers by hand, so bindings on
				// "connectionOverride" pick up the new object.
				WillChangeValue("connectionOverride");
				this._connectionOverride = value;
				DidChangeValue("connectionOverride");
			}
		}

	}
}
