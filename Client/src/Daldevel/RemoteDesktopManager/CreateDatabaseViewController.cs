using System;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The dialog that sets the options of a database about to be created. It edits the given
	/// settings in place; the caller applies them once the database exists.
	/// </summary>
	[Register("CreateDatabaseViewController")]
	public class CreateDatabaseViewController : Client.BaseViewController
	{
		public CreateDatabaseViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public CreateDatabaseViewController(NSCoder coder) : base(coder)
		{
		}

		public CreateDatabaseViewController(CreateDatabaseSettings settings)
			: base(nameof(CreateDatabaseViewController), NSBundle.MainBundle)
		{
			Settings = settings;
		}

		public CreateDatabaseSettings Settings { get; }
	}
}
