using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's session recording settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class RecordingConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.RecordingConnection _recordingConnection;

		public RecordingConnectionModel(IntPtr handle) : base(handle)
		{
			_recordingConnection = new Daldevel.RemoteDesktopManager.Business.RecordingConnection();
		}

		public RecordingConnectionModel(Daldevel.RemoteDesktopManager.Business.RecordingConnection recordingConnection)
		{
			_recordingConnection = recordingConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("customFileName")]
		public string CustomFileName
		{
			get => _recordingConnection == null ? null : _recordingConnection.CustomFileName ?? string.Empty;
			set
			{
				if (_recordingConnection.CustomFileName != value)
				{
					WillChangeValue("customFileName");
					_recordingConnection.CustomFileName = value;
					DidChangeValue("customFileName");
					OnPropertyChanged("CustomFileName");
				}
			}
		}

		[Export("destination")]
		public string Destination
		{
			get => _recordingConnection == null ? null : _recordingConnection.Destination ?? string.Empty;
			set
			{
				if (_recordingConnection.Destination != value)
				{
					WillChangeValue("destination");
					_recordingConnection.Destination = value;
					DidChangeValue("destination");
					OnPropertyChanged("Destination");
				}
			}
		}

		private NSArray _availableDirectoryModes;

		[Export("availableDirectoryModes")]
		public NSArray AvailableDirectoryModes => _availableDirectoryModes ??= UIHelper.GetEnumValues<SessionRecordingDirectoryMode>();

		/// <summary>The choice of AvailableDirectoryModes that holds the setting; an unknown or null choice stores the first value.</summary>
		[Export("directoryMode")]
		public EnumValueModel DirectoryMode
		{
			get => _recordingConnection == null ? null : AvailableDirectoryModes.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)_recordingConnection.DirectoryMode);
			set
			{
				WillChangeValue("directoryMode");
				_recordingConnection.DirectoryMode = value == null || !Enum.IsDefined(typeof(SessionRecordingDirectoryMode), value.Value) ? default : (SessionRecordingDirectoryMode)value.Value;
				DidChangeValue("directoryMode");
				OnPropertyChanged("DirectoryMode");
			}
		}


		private NSArray _availableFileNameModes;

		[Export("availableFileNameModes")]
		public NSArray AvailableFileNameModes => _availableFileNameModes ??= UIHelper.GetEnumValues<SessionRecordingFileNameMode>();

		/// <summary>The choice of AvailableFileNameModes that holds the setting; an unknown or null choice stores the first value.</summary>
		[Export("fileNameMode")]
		public EnumValueModel FileNameMode
		{
			get => _recordingConnection == null ? null : AvailableFileNameModes.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)_recordingConnection.FileNameMode);
			set
			{
				WillChangeValue("fileNameMode");
				_recordingConnection.FileNameMode = value == null || !Enum.IsDefined(typeof(SessionRecordingFileNameMode), value.Value) ? default : (SessionRecordingFileNameMode)value.Value;
				DidChangeValue("fileNameMode");
				OnPropertyChanged("FileNameMode");
			}
		}


		// Editor state the settings view sets: what kind of entry the recording settings belong to, and whether the
		// custom destination and file name fields apply.

		private bool _isRoot;

		[Export("isRoot")]
		public bool IsRoot
		{
			get => _isRoot;
			set
			{
				WillChangeValue("isRoot");
				_isRoot = value;
				DidChangeValue("isRoot");
				OnPropertyChanged("IsRoot");
			}
		}

		private bool _isGroup;

		[Export("isGroup")]
		public bool IsGroup
		{
			get => _isGroup;
			set
			{
				WillChangeValue("isGroup");
				_isGroup = value;
				DidChangeValue("isGroup");
				OnPropertyChanged("IsGroup");
			}
		}

		private bool _isCustomDestination;

		[Export("isCustomDestination")]
		public bool IsCustomDestination
		{
			get => _isCustomDestination;
			set
			{
				WillChangeValue("isCustomDestination");
				_isCustomDestination = value;
				DidChangeValue("isCustomDestination");
				OnPropertyChanged("IsCustomDestination");
			}
		}

		private bool _isCustomFileName;

		[Export("isCustomFileName")]
		public bool IsCustomFileName
		{
			get => _isCustomFileName;
			set
			{
				WillChangeValue("isCustomFileName");
				_isCustomFileName = value;
				DidChangeValue("isCustomFileName");
				OnPropertyChanged("IsCustomFileName");
			}
		}
	}
}
