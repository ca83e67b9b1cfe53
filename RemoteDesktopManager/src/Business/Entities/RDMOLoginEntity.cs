/*
 * Holds the outcome of a login. The three-argument constructor records only the server and
 * database versions plus a result code. The seven-argument constructor fills in the session key,
 * user data, expiration and token, and marks the result as Success. No constructor sets Messages,
 * DebugInfo or ServerSerial, so they stay null until assigned.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	public class RDMOLoginEntity
	{
		public RDMOLoginEntity()
		{
		}

		public RDMOLoginEntity(string serverVersion, int databaseVersion, RDMOLoginResult result)
		{
			this.ServerVersion = serverVersion;
			this.DatabaseVersion = databaseVersion;
			this.Result = result;
		}

		/// <summary>
		/// Result is fixed to Success here. Any other outcome goes through the three-argument
		/// constructor or a later assignment to Result.
		/// </summary>
		public RDMOLoginEntity(string sessionKey, UserInfoEntity userInfo, UserEntity userEntity,
			DateTime? serverExpiration, string serverVersion, int databaseVersion, Guid tokenId)
		{
			this.SessionKey = sessionKey;
			this.UserInfo = userInfo;
			this.UserEntity = userEntity;
			this.ServerExpiration = serverExpiration;
			this.ServerVersion = serverVersion;
			this.DatabaseVersion = databaseVersion;
			this.TokenId = tokenId;
			this.Result = RDMOLoginResult.Success;
		}

		public int DatabaseVersion { get; set; }

		public string DebugInfo { get; set; }

		public RDMOMessage[] Messages { get; set; }

		public RDMOLoginResult Result { get; set; }

		public DateTime? ServerExpiration { get; set; }

		public string ServerSerial { get; set; }

		public string ServerVersion { get; set; }

		public string SessionKey { get; set; }

		public Guid TokenId { get; set; }

		public UserEntity UserEntity { get; set; }

		public UserInfoEntity UserInfo { get; set; }
	}
}
