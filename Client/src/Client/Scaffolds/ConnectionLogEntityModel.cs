using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// Exposes one ConnectionLogEntity to Cocoa bindings (the log lists' array controllers hold
	/// these).
	/// </summary>
	public class ConnectionLogEntityModel : NSObject
	{
		public ConnectionLogEntityModel(ConnectionLogEntity connectionLogEntity)
		{
			ConnectionLogEntity = connectionLogEntity;
		}

		public ConnectionLogEntity ConnectionLogEntity { get; }

		[Export("id")]
		public string ID => ConnectionLogEntity.ID.ToString();

		/// <summary>
		/// The logged entry's id as a string, as the opened-sessions list matches it.
		/// </summary>
		public string ConnectionID => ConnectionLogEntity.ConnectionID?.ToString();

		/// <summary>
		/// The name of the entry's ConnectionLogMessage, or null when it has none.
		/// </summary>
		[Export("messageType")]
		public string MessageType => ConnectionLogEntity.MessageType.HasValue ? ((ConnectionLogMessage)ConnectionLogEntity.MessageType.Value).ToString() : null;

		[Export("durationText")]
		public string DurationText => ConnectionLogEntity.DurationText;
	}
}
