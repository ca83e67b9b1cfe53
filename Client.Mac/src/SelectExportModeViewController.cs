/*
 * Holds the export choices as key-value-observable properties that Cocoa bindings can read and
 * write: whether to include credentials, whether to use a master key, and the key text.
 * AwakeFromNib connects the password view to these properties. Typed text flows into MasterKey,
 * and the view's enabled state follows UseMasterKey, with no event handlers involved.
 */
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectExportModeViewController")]
	public class SelectExportModeViewController : BaseViewController
	{
		private bool includeCredentials;
		private string masterKey = string.Empty;
		private bool useMasterKey;

		public SelectExportModeViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectExportModeViewController(NSCoder coder) : base(coder)
		{
		}

		public SelectExportModeViewController() : base("SelectExportModeView", NSBundle.MainBundle)
		{
		}

		[Outlet]
		private RDMPasswordView pvMasterKey { get; set; }

		[Export("includeCredentials")]
		public bool IncludeCredentials
		{
			get { return includeCredentials; }
			set
			{
				// The Will/DidChangeValue pair around the assignment notifies key-value observers,
				// so bound controls refresh when the value is set from code; the other two setters
				// follow the same pattern.
				WillChangeValue("includeCredentials");
				includeCredentials = value;
				DidChangeValue("includeCredentials");
			}
		}
		
		[Export("masterKey")]
		public string MasterKey
		{
			get { return masterKey; }
			set
			{
				WillChangeValue("masterKey");
				masterKey = value;
				DidChangeValue("masterKey");
			}
		}

		[Export("useMasterKey")]
		public bool UseMasterKey
		{
			get { return useMasterKey; }
			set
			{
				WillChangeValue("useMasterKey");
				useMasterKey = value;
				DidChangeValue("useMasterKey");
			}
		}

		public new SelectExportModeView View => (SelectExportModeView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			pvMasterKey.ShowOptionButton = true;
			pvMasterKey.ShowToggleButton = true;
			pvMasterKey.TextField.Bind("value".ToNSString(), this, "masterKey", ObjectHelper.NSDictionaryEmpty);
			// Disables the whole password view while UseMasterKey is false.
			pvMasterKey.Bind("enabled".ToNSString(), this, "useMasterKey", ObjectHelper.NSDictionaryEmpty);
		}

		private void ReleaseDesignerOutlets()
		{
			if (pvMasterKey != null)
			{
				pvMasterKey.Dispose();
				pvMasterKey = null;
			}
		}
	}
}
