/*
 * Declares the Cocoa view class for the secure note data entry settings, registered under its own
 * name so nib files can create it through either native constructor.
 */
using System;

using Foundation;

using AppKit;

using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SecureNoteDataEntrySettingsView")]
	public class SecureNoteDataEntrySettingsView : BaseView
	{
		#region Constructors

		/// <summary>
		/// Used by the runtime to wrap a native view that already exists; the base class receives
		/// the handle unchanged.
		/// </summary>
		public SecureNoteDataEntrySettingsView (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Called when the view is unarchived from a nib, through the exported initWithCoder:
		/// selector.
		/// </summary>
		[Export ("initWithCoder:")]
		public SecureNoteDataEntrySettingsView (NSCoder coder) : base (coder)
		{
		}
		#endregion

		#region Methods

		void ReleaseDesignerOutlets()
		{
		}

		#endregion
    }
}
