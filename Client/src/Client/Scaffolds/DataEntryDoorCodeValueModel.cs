using System;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// Key-value-coding wrapper around one door of a door code entry, as DataEntryAlarmValueModel wraps an alarm code.
	/// Setters write straight into the wrapped value and tell Cocoa observers, then PropertyChanged listeners.
	/// </summary>
	public class DataEntryDoorCodeValueModel : NSObject
	{
		private readonly DataEntryDoorCodeValue _data;

		public DataEntryDoorCodeValueModel(IntPtr handle) : base(handle)
		{
			_data = new DataEntryDoorCodeValue();
		}

		public DataEntryDoorCodeValueModel(DataEntryDoorCodeValue dataEntryDoorCodeValue) : base()
		{
			_data = dataEntryDoorCodeValue;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("doorCode")]
		public string DoorCode
		{
			get => _data == null ? null : _data.DoorCode ?? string.Empty;
			set
			{
				if (_data.DoorCode != value)
				{
					WillChangeValue("doorCode");
					_data.DoorCode = value;
					DidChangeValue("doorCode");
					OnPropertyChanged("DoorCode");
				}
			}
		}

		[Export("doorLocation")]
		public string DoorLocation
		{
			get => _data == null ? null : _data.DoorLocation ?? string.Empty;
			set
			{
				if (_data.DoorLocation != value)
				{
					WillChangeValue("doorLocation");
					_data.DoorLocation = value;
					DidChangeValue("doorLocation");
					OnPropertyChanged("DoorLocation");
				}
			}
		}

		[Export("isProtected")]
		public bool IsProtected
		{
			get => _data != null && _data.IsProtected;
			set
			{
				if (_data.IsProtected != value)
				{
					WillChangeValue("isProtected");
					_data.IsProtected = value;
					DidChangeValue("isProtected");
					OnPropertyChanged("IsProtected");
				}
			}
		}
	}
}
