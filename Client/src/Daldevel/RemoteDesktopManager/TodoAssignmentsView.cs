/*
 * Gives the to-do assignment screen its native-backed view; its constructors only forward the
 * native handle or archive coder to BaseView.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	public partial class TodoAssignmentsView : BaseView
	{
		public TodoAssignmentsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public TodoAssignmentsView (NSCoder coder) : base (coder)
		{
		}
	}
}
