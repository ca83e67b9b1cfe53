/*
 * Runs the Mac client's dialogs for setting up data source security providers and also exposes
 * repository identifiers. Each Configure method first checks that the provider has the expected
 * concrete type; if it does not, the setup methods return null and the client methods return
 * false. The setup methods then show a sheet and return the serialized configuration in a result
 * object for the caller to keep. The client methods instead prompt for a passphrase, validate it
 * against an existing configuration and, when persist is set, save key data for the data source.
 * The repository service forwards everything to RepositoryManager.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Core;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Mac;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using System;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class BusinessSecurityProviderService : IBusinessSecurityProviderService
	{
		/// <summary>
		/// Returns null when the provider is not a certificate provider. It returns a failed result
		/// with no configuration when the sheet is not confirmed or the chosen certificate cannot
		/// be found. In both failure cases the provider itself is left unchanged.
		/// </summary>
		public SecurityProviderConfigurationResult ConfigureCertificateProvider(ISecurityProvider provider, IConnectionDataSource dataSource)
		{
			if (!(provider is CertificateSecurityProvider certificateSecurityProvider))
			{
				return null;
			}
			SecurityProviderCertificateViewController securityProviderCertificateViewController = new SecurityProviderCertificateViewController();
			if (DialogHelper.RunSheetForController(securityProviderCertificateViewController) == System.Windows.Forms.DialogResult.OK)
			{
				CertificateSecurityProviderConfiguration certificateSecurityProviderConfiguration = new CertificateSecurityProviderConfiguration();
				certificateSecurityProviderConfiguration.Thumbprint = securityProviderCertificateViewController.Thumbprint;
				// The key is generated before the certificate lookup; if the lookup fails, the key
				// is simply dropped.
				byte[] array = EncryptionService.GenerateKey();
				System.Security.Cryptography.X509Certificates.X509Certificate2 x509Certificate = CertificateSecurityProvider.FindCertificate(certificateSecurityProviderConfiguration);
				if (x509Certificate == null)
				{
					return new SecurityProviderConfigurationResult(dataSource, false, null);
				}
				// Hash holds the key encrypted with the certificate. It must be set before
				// serialization so that the saved configuration string includes it.
				certificateSecurityProviderConfiguration.Hash = CertificateSecurityProvider.EncryptHash(array, x509Certificate);
				certificateSecurityProvider.Configuration = certificateSecurityProviderConfiguration;
				string configuration = SerializationManager.SaveObjectToString(certificateSecurityProviderConfiguration);
				// The provider keeps the plain key as a Base64 SecureString, while the returned
				// configuration carries only the certificate-encrypted copy.
				certificateSecurityProvider.SecureKey = StringUtils.ToSecureString(Convert.ToBase64String(array));
				return new SecurityProviderConfigurationResult(dataSource, true, configuration);
			}
			return new SecurityProviderConfigurationResult(dataSource, false, null);
		}

		public bool ConfigureClientSharedPasswordProvider(ISecurityProvider provider, IConnectionDataSource dataSource, object configuration, bool persist = true)
		{
			if (!(provider is SharedPasswordSecurityProvider sharedPasswordSecurityProvider))
			{
				return false;
			}
			if (!(configuration is SharedPasswordSecurityProviderConfiguration sharedPasswordSecurityProviderConfiguration))
			{
				return false;
			}
			// Allows five attempts. A cancel ends at once with false, and a wrong passphrase shows
			// an error and prompts again. After the fifth wrong entry's error, the loop ends and
			// false is returned.
			for (int i = 0; i < 5; i++)
			{
				ISharePasswordResult iSharePasswordResult = Kernel.UIService.ShowSharePasswordPrompt();
				if (iSharePasswordResult.Canceled)
				{
					return false;
				}
				// The passphrase is turned into a derived key with no salt and then
				// Base64-encoded. This encoded string, not the passphrase itself, is what gets
				// validated and, with persist, saved.
				string text = Convert.ToBase64String(AdvancedEncryptionManager.DerivePasswordWithoutSalt(iSharePasswordResult.Passphrase));
				if (sharedPasswordSecurityProvider.Validate(sharedPasswordSecurityProviderConfiguration, StringUtils.ToSecureString(text), false))
				{
					// With persist false, the passphrase is only checked and nothing is written,
					// yet the caller still gets true.
					if (persist)
					{
						SharedPasswordSecurityProvider.SaveKeyData(dataSource, text, false);
					}
					return true;
				}
				MessageHelper.ShowError(MsgResources.ThePassphraseEnteredIsInvalid, null, null);
			}
			return false;
		}

		public bool ConfigureClientSharedPasswordProviderLegacy(ISecurityProvider provider, IConnectionDataSource dataSource, object configuration, bool persist = true)
		{
			if (!(provider is SharedPasswordSecurityProviderLegacy sharedPasswordSecurityProviderLegacy))
			{
				return false;
			}
			if (!(configuration is SharedPasswordSecurityProviderConfigurationLegacy sharedPasswordSecurityProviderConfigurationLegacy))
			{
				return false;
			}
			for (int i = 0; i < 5; i++)
			{
				ISharePasswordResult iSharePasswordResult = Kernel.UIService.ShowSharePasswordPrompt();
				if (iSharePasswordResult.Canceled)
				{
					return false;
				}
				// The legacy check compares the prepared passphrase with the stamp stored in the
				// configuration. Unlike the newer method, the raw passphrase, not a derived form,
				// is what gets saved.
				if (SharedPasswordSecurityProviderLegacy.Validate(sharedPasswordSecurityProviderConfigurationLegacy.PassphraseStamp, SharedPasswordSecurityProviderLegacy.PreparePassphrase(iSharePasswordResult.Passphrase)))
				{
					if (persist)
					{
						SharedPasswordSecurityProviderLegacy.SaveKeyData(dataSource, iSharePasswordResult.Passphrase);
					}
					return true;
				}
				MessageHelper.ShowError(MsgResources.ThePassphraseEnteredIsInvalid, null, null);
			}
			return false;
		}

		public SecurityProviderConfigurationResult ConfigureSharedPasswordProvider(ISecurityProvider provider, IConnectionDataSource dataSource)
		{
			if (!(provider is SharedPasswordSecurityProvider))
			{
				return null;
			}
			SecurityProviderSharePasswordViewController securityProviderSharePasswordViewController = new SecurityProviderSharePasswordViewController();
			if (DialogHelper.RunSheetForController(securityProviderSharePasswordViewController) == System.Windows.Forms.DialogResult.OK)
			{
				// The provider object is not given the password here. Instead, the password
				// travels back to the caller inside the result together with the serialized
				// configuration.
				string configuration = SerializationManager.SaveObjectToString(new SharedPasswordSecurityProviderConfiguration(securityProviderSharePasswordViewController.Password, true));
				return new SharedPasswordSecurityProviderConfigurationResult(dataSource, securityProviderSharePasswordViewController.Password, configuration, true);
			}
			// A cancelled sheet gives a failed result with no configuration, which differs from
			// the null returned for a wrong provider type.
			return new SecurityProviderConfigurationResult(dataSource, false, null);
		}

		public SecurityProviderConfigurationResult ConfigureSharedPasswordProviderLegacy(ISecurityProvider provider, IConnectionDataSource dataSource)
		{
			if (!(provider is SharedPasswordSecurityProviderLegacy sharedPasswordSecurityProviderLegacy))
			{
				return null;
			}
			SecurityProviderSharePasswordViewController securityProviderSharePasswordViewController = new SecurityProviderSharePasswordViewController();
			if (DialogHelper.RunSheetForController(securityProviderSharePasswordViewController) == System.Windows.Forms.DialogResult.OK)
			{
				string configuration = SerializationManager.SaveObjectToString(new SharedPasswordSecurityProviderConfigurationLegacy(SharedPasswordSecurityProviderLegacy.CreateStamp(securityProviderSharePasswordViewController.Password)));
				// Unlike the newer shared-password setup, the legacy provider receives its
				// prepared passphrase right away, while the configuration stores only a stamp made
				// from the password.
				sharedPasswordSecurityProviderLegacy.Passphrase = SharedPasswordSecurityProviderLegacy.PreparePassphrase(securityProviderSharePasswordViewController.Password);
				return new SharedPasswordSecurityProviderConfigurationResultLegacy(dataSource, securityProviderSharePasswordViewController.Password, configuration);
			}
			return new SecurityProviderConfigurationResult(dataSource, false, null);
		}

		public void EncryptPassphraseFiles(bool oldApplicationPasswordEncrypt)
		{
		}

		/// <summary>
		/// Every data source gets the same path, the local application directory.
		/// </summary>
		public string GetConfigurationPath(IConnectionDataSource dataSource)
		{
			return FileManager.LocalApplicationDirectory;
		}
	}

	/// <summary>
	/// Read-only pass-through to RepositoryManager for the default, global and none repository IDs
	/// and for lookups by role or ID.
	/// </summary>
	public class BusinessRepositoryService : IBusinessRepositoryService
	{
		public Guid DefaultRepositoryID
		{
			get
			{
				return RepositoryManager.DefaultRepositoryID;
			}
		}

		public string DefaultRepositoryIDString
		{
			get
			{
				return RepositoryManager.DefaultRepositoryIDString;
			}
		}

		public Guid GlobalRepositoryID
		{
			get
			{
				return RepositoryManager.GlobalRepositoryID;
			}
		}

		public Guid NoneRepositoryID
		{
			get
			{
				return RepositoryManager.NoneRepositoryID;
			}
		}

		public Repository[] GetRepositoriesFromRole(string role)
		{
			return RepositoryManager.GetRepositoriesFromRole(role);
		}

		public string GetRepositoryName(string repositoryId)
		{
			// Takes the ID as a string, unlike the Guid properties above, and leaves the handling
			// of unknown IDs to RepositoryManager.
			return RepositoryManager.GetRepositoryName(repositoryId);
		}
	}
}
