using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Base of the pages that show or edit one entry. The entry's model is the controller's
	/// represented object: hosts set ConnectionModel or bind "representedObject", and each change
	/// reaches ConnectionDidChange.
	/// </summary>
	[Register("ConnectionModelViewController")]
	public class ConnectionModelViewController : BaseViewController
	{
		private NSObject representedObject;

		public ConnectionModelViewController()
		{
		}

		public ConnectionModelViewController(IntPtr handle) : base(handle)
		{
		}

		public ConnectionModelViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionModelViewController(NSCoder coder) : base(coder)
		{
		}

		public ConnectionModelViewController(string nibName) : base(nibName)
		{
		}

		public ConnectionModelViewController(ConnectionEngine engine) : base(engine)
		{
		}

		public ConnectionModelViewController(ConnectionEngine engine, string nibName) : base(engine, nibName, NSBundle.MainBundle)
		{
		}

		[Export("representedObject")]
		public override NSObject RepresentedObject
		{
			get { return representedObject; }
			set
			{
				WillChangeValue("representedObject");
				WillChangeValue("connectionModel");
				representedObject = value;
				DidChangeValue("connectionModel");
				DidChangeValue("representedObject");
				ConnectionDidChange();
			}
		}

		[Export("connectionModel")]
		public ConnectionModel ConnectionModel
		{
			get { return RepresentedObject as ConnectionModel; }
			set { RepresentedObject = value; }
		}

		/// <summary>
		/// Called after the represented model is replaced (also by null).
		/// </summary>
		protected virtual void ConnectionDidChange()
		{
		}
	}
}
