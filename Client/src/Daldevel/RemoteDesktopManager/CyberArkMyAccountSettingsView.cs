/*
 * Declares four BaseView subclasses and registers them under Objective-C names, so nibs can create
 * them and controllers can cast their View to them. Each has only the two native constructors: one
 * wraps an existing native handle, the other decodes from a nib.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The registered name must match the custom class set in the nib, or the controller's cast of
	/// base.View fails.
	/// </summary>
	[Register ("CyberArkAimCredentialSettingsView")]
	public class CyberArkAimCredentialSettingsView : BaseView
	{
		public CyberArkAimCredentialSettingsView (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Called when the view is decoded from a nib.
		/// </summary>
		[Export ("initWithCoder:")]
		public CyberArkAimCredentialSettingsView (NSCoder coder) : base (coder)
		{
		}
	}

	[Register ("CyberArkAimMyAccountSettingsView")]
	public class CyberArkAimMyAccountSettingsView : BaseView
	{
		public CyberArkAimMyAccountSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public CyberArkAimMyAccountSettingsView (NSCoder coder) : base (coder)
		{
		}
	}

	[Register ("CyberArkAimEnterPasswordView")]
	public class CyberArkAimEnterPasswordView : BaseView
	{
		public CyberArkAimEnterPasswordView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public CyberArkAimEnterPasswordView (NSCoder coder) : base (coder)
		{
		}
	}

	[Register ("CyberArkAimReasonView")]
	public class CyberArkAimReasonView : BaseView
	{
		public CyberArkAimReasonView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public CyberArkAimReasonView (NSCoder coder) : base (coder)
		{
		}
	}
}
