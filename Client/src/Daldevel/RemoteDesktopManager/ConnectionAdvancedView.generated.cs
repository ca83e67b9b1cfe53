/*
 * Registers ConnectionAdvancedView with the native runtime as a Client.BaseView subclass.
 */
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("ConnectionAdvancedView")]
	public class ConnectionAdvancedView : Client.BaseView
	{
		public ConnectionAdvancedView (System.IntPtr handle) : base (handle) {}

		/// <summary>
		/// Lets archived interface data create this view through the coder.
		/// </summary>
		[Foundation.Export ("initWithCoder:")]
   	public ConnectionAdvancedView (Foundation.NSCoder coder) : base(coder) {}
	}
}
