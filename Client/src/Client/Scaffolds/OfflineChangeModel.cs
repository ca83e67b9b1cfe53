using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// Wraps one offline change for the sync list: its decision, and the offline and live versions
	/// of the entry it compares.
	/// </summary>
	public class OfflineChangeModel : NSObject
	{
		public OfflineChangeModel(OfflineChange change)
		{
			Change = change;
		}

		public OfflineChange Change { get; }

		[Export("accept")]
		public bool Accept
		{
			get => Change.Accept == true;
			set
			{
				WillChangeValue("accept");
				Change.Accept = value;
				DidChangeValue("accept");
			}
		}

		public bool LiveExists => Change.Live != null;

		public string LiveName => Change.Live?.Name;

		public DateTime? LiveUpdateTime => Change.Live?.UpdateDateTime;

		public string LiveXml => Change.LiveXml;

		public OfflineAction OfflineAction => Change.Offline.OfflineAction;

		public string OfflineName => Change.Offline?.Name;

		public DateTime? OfflineUpdateTime => Change.Offline?.UpdateDateTime;

		public string OfflineXml => Change.OfflineXml;

		public string OriginalXml => Change.OriginalXml;
	}
}
