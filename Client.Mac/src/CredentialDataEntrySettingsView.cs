/*
 * Registers an empty view for credential data-entry settings; apart from its two constructors it
 * adds no behaviour, and DisposeUIElements has nothing to release.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Core.Mac.Console;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Main;
using Foundation;
using SparkleLib;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{    
	[Register("CredentialDataEntrySettingsView")]
	public class CredentialDataEntrySettingsView : BaseView
	{
		public CredentialDataEntrySettingsView (IntPtr handle) : base (handle) {}

		[Export("initWithCoder:")]
		public CredentialDataEntrySettingsView (NSCoder coder) : base (coder) {}

		void DisposeUIElements () {}
	}
}
