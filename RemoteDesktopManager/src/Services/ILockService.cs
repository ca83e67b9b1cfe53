/*
 * Locks the application and unlocks either the application or a data source. Flags report which
 * second factors are available, and settable properties hold those factors' settings. Other
 * methods save or clear the stored logon. Lock takes whether to minimize and whether the lock is
 * automatic.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface ILockService : IService
	{
		bool CanLockApplication { get; }

		bool CanLockWithApplicationPassword { get; }

		bool CanLockWithDuo { get; }

		bool CanLockWithGoogleAuthenticator { get; }

		bool CanLockWithWindowsPassword { get; }

		bool CanLockWithYubikey { get; }

		string DuoAuthenticationAccountName { get; set; }

		string GoogleAuthenticatorKey { get; set; }

		string IntegratedValue { get; }

		bool IsLocked { get; }

		bool ProtectWithFingerprint { get; set; }

		string Yubikey { get; set; }

		void ClearApplicationLogon();

		void DisconnectDataSource(AutoDisconnectState state);

		/// <summary>
		/// localKeyAlreadyObtained defaults to false; callers that already hold the local key pass
		/// true.
		/// </summary>
		bool EnsureApplicationUnlocked(string password, bool localKeyAlreadyObtained = false);

		bool EnsureDataSourceUnlockedTwoFactor(TwoFactorInfo mfaInfo);

		bool EnsureDataSourceUnlockedTwoFactorLegacy(BaseConnectionDataSource dataSource);

		void EnsureLockedIfNeeded();

		void Lock(bool minimize, bool isAutomatic = false);

		void SaveApplicationLogon(string password, int nIterations = 1000);

		void SaveIntegratedFlag();
    }
}
