namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The names under which a recording sends the session's identifiers to the recording server:
	/// the names the video-frame recorder sends to the same server.
	/// </summary>
	public static class KnownMetadataNames
	{
		public const string metadata_idMetadataName = "session";

		public const string metadata_repoIdMetadataName = "sessionRepoId";

		public const string metadata_logIdMetadataName = "sessionLogId";

		public const string metadata_connectionTypeMetadataName = "sessionType";
	}
}
