/*
 * Small extension helpers: two decode the Base64 key strings of entry password and sensitive
 * records into bytes, and the rest test an ApiException's StatusCode against one HTTP status each.
 */
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;

namespace Daldevel.RemoteDesktopManager.Business.Hub
{
	public static class EntryPasswordExtensions
	{
		public static byte[] ToPasswordKeyBytes(this EntryPassword entryPassword)
		{
			return Cryptography.Utils.DecodeFromBase64(entryPassword.PasswordKey);
		}
	}

	public static class EntrySensitiveExtensions
	{
		public static byte[] ToSensitiveKeyBytes(this EntrySensitive entrySensitive)
		{
			return Cryptography.Utils.DecodeFromBase64(entrySensitive.SensitiveKey);
		}
	}

	public static class ApiExceptionExtensions
	{
		/// <summary>
		/// The codes tested here carry their standard HTTP meanings: 409 Conflict, 403 Forbidden,
		/// 423 Locked, 404 Not Found, 304 Not Modified and 401 Unauthorized.
		/// </summary>
		public static bool IsConflict(this ApiException ex) => ex.StatusCode == 409;

		public static bool IsForbidden(this ApiException ex) => ex.StatusCode == 403;

		public static bool IsLocked(this ApiException ex) => ex.StatusCode == 423;

		public static bool IsNotFound(this ApiException ex) => ex.StatusCode == 404;

		public static bool IsNotModified(this ApiException ex) => ex.StatusCode == 304;

		public static bool IsUnauthorized(this ApiException ex) => ex.StatusCode == 401;
	}
}
