using System;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Base of the views that list entries (the entry tree, the PAM tree, group selection).
	/// MainFormManager registers each list of the main window and then initializes it with the
	/// window, from which a list takes what it shares with it (its context menu).
	/// </summary>
	public class BaseConnectionListViewController : BaseViewController
	{
		public BaseConnectionListViewController(IntPtr handle) : base(handle)
		{
		}

		public BaseConnectionListViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BaseConnectionListViewController(NSCoder coder) : base(coder)
		{
		}

		public BaseConnectionListViewController(string nibName) : base(nibName)
		{
		}

		public BaseConnectionListViewController(ConnectionEngine engine, string nibName) : base(engine, nibName, NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Called once the main window has registered the list.
		/// </summary>
		public virtual void Initialize(IMainFormMac frmMain)
		{
		}
	}
}
