namespace Daldevel.RemoteDesktopManager {
	using System;

	using Foundation;
	using AppKit;
	using ObjCRuntime;
	using Client;
	using Client.Controls;

	[Register ("AzureKeyVaultCredentialSettingsViewController")]
	[EditorForTypeDescriptor (typeof (Business.AzureKeyVaultCredentialResolverConnectionTypeDescriptor))]
	public partial class AzureKeyVaultCredentialSettingsViewController : BaseSettingsViewController {
		#region Octo Generated Base Class

		public AzureKeyVaultCredentialSettingsViewController (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AzureKeyVaultCredentialSettingsViewController (NSCoder coder) : base (coder)
		{
		}

		#pragma warning disable 1591

		public AzureKeyVaultCredentialSettingsViewController (Business.IConnectionTypeDescriptor descriptor) : base (descriptor, Resources.AzureKeyVaultCredentialSettingsView.ID, NSBundle.MainBundle)
		{
		}
		#pragma warning restore 1591

		public new AzureKeyVaultCredentialSettingsView View {
			get {
				return (AzureKeyVaultCredentialSettingsView)base.View;
			}
		}
		#endregion

		[Outlet]
		RDMPasswordView pvClientSecret { get; set; }

		[Action ("butBrowse_Click:")]
		partial void butBrowse_Click (NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (pvClientSecret != null) {
				pvClientSecret.Dispose ();
				pvClientSecret = null;
			}
		}
	}
}
