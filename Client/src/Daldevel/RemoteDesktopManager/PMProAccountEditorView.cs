using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PMProAccountEditorView")]
	public partial class PMProAccountEditorView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public PMProAccountEditorView(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public PMProAccountEditorView(NSCoder coder) : base(coder)
		{
		}

		#endregion

		/// <summary>
		/// No outlets to release in this view.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
		}
	}
}
