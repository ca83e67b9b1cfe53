using System;
using System.CodeDom.Compiler;
using AppKit;
using Client;
using Foundation;
using Daldevel.RemoteDesktopManager.Core;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SelectAzureKeyVaultEntryView")]
	public class SelectAzureKeyVaultEntryView : BaseView
	{
		public SelectAzureKeyVaultEntryView (IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectAzureKeyVaultEntryView (NSCoder coder) : base (coder)
		{

		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
