namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.CodeDom.Compiler;
	using AppKit;
	using Business;
	using Client;
	using Client.Controls;
	using Core;
	using Foundation;
	using ObjCRuntime;
	using Managers;
	using Interfaces.Connection;
	using Properties;
	using ConstantsNS = AssemblyConstants;

#pragma warning disable 169, 67

	/// <summary>
	/// Encapsulates the UI of the AzureKeyVaultCredentialSettings
	/// </summary>
	[Register (@"AzureKeyVaultCredentialSettingsView")]
	public class AzureKeyVaultCredentialSettingsView : BaseView
	{
		#region constructors
		public AzureKeyVaultCredentialSettingsView (IntPtr handle) : base(handle)
		{
		}

		[Export(@"initWithCoder:")]
		public AzureKeyVaultCredentialSettingsView (NSCoder coder) : base(coder)
		{
		}
		#endregion

	}
}
