using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// KeychainManager.SelectCertificate: the certificate picker of the security provider and CyberArk pages.
	/// </summary>
	internal static class KeychainManagerCertificates
	{
		extension(KeychainManager)
		{
			/// <summary>
			/// Shows, in a sheet over the window, the current user's personal certificates that have a private key;
			/// the callback gets the chosen one's thumbprint, and is not called when the user cancels or has none.
			/// </summary>
			internal static void SelectCertificate(NSWindow window, string title, Action<string> certificateSelected)
			{
				X509Certificate2[] certificates;
				using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
				{
					store.Open(OpenFlags.ReadOnly);
					certificates = store.Certificates.Cast<X509Certificate2>().Where(c => c.HasPrivateKey).ToArray();
				}

				var list = new NSPopUpButton(new CGRect(0, 0, 320, 26), false);
				foreach (var certificate in certificates)
				{
					list.AddItem($"{certificate.GetNameInfo(X509NameType.SimpleName, false)} ({certificate.Thumbprint})");
				}

				if (certificates.Length > 0)
				{
					list.SelectItem(0);
				}

				var alert = new NSAlert { MessageText = title ?? string.Empty, AccessoryView = list };
				alert.AddButton(UIResources.butOk);
				alert.AddButton(UIResources.butCancel);
				alert.BeginSheetForResponse(window, response =>
				{
					var index = (int)list.IndexOfSelectedItem;
					if (response == (nint)NSAlertButtonReturn.First && index >= 0 && index < certificates.Length)
					{
						certificateSelected?.Invoke(certificates[index].Thumbprint);
					}
				});
			}
		}
	}
}
