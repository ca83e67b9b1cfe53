using AppKit;
using Foundation;

namespace Client
{
	/// <summary>
	/// Binds a credential picker (a pop-up button beside a user name, shown on development computers) to the
	/// credential keys of its model, through Cocoa bindings.
	/// </summary>
	public static class CredentialPopUpButtonExtensions
	{
		/// <summary>The picker is enabled while the key path holds a credential id.</summary>
		public static void BindHasAccountCredentials(this NSPopUpButton button, NSObject observable, string keyPath)
		{
			button.Bind("enabled", observable, keyPath, new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSIsNotNilTransformerName });
		}

		/// <summary>The picker shows the credential the key path holds.</summary>
		public static void BindGetCredential(this NSPopUpButton button, NSObject observable, string keyPath)
		{
			button.Bind("selectedValue", observable, keyPath);
		}

		/// <summary>
		/// A choice in the picker is written to the key path. The selectedValue binding is two-way, so this is the
		/// binding BindGetCredential makes.
		/// </summary>
		public static void BindSetCredential(this NSPopUpButton button, NSObject observable, string keyPath)
		{
			button.Bind("selectedValue", observable, keyPath);
		}
	}
}
