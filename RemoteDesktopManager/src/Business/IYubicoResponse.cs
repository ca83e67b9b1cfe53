/*
 * Read-only fields of a validation response: status, one-time password, public ID, nonce,
 * counters, timestamps and URL, plus ResponseMap's key/value pairs.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
	public interface IYubicoResponse
	{
		string H { get; }
		string Nonce { get; }
		string Otp { get; }
		string PublicId { get; }
		IEnumerable<KeyValuePair<string, string>> ResponseMap { get; }
		int SessionCounter { get; }
		YubicoResponseStatus Status { get; }
		string Sync { get; }
		string T { get; }
		int Timestamp { get; }
		string Url { get; }
		int UseCounter { get; }
	}
}
