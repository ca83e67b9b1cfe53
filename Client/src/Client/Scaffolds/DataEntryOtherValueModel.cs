using System;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// Key-value-coding wrapper around one value of an "other" data entry, under the keys its editor binds (Value,
	/// IsProtected). Setters write straight into the wrapped value and tell Cocoa observers, then PropertyChanged listeners.
	/// </summary>
	public class DataEntryOtherValueModel : NSObject
	{
		private readonly DataEntryOtherValue _data;

		public DataEntryOtherValueModel(IntPtr handle) : base(handle)
		{
			_data = new DataEntryOtherValue();
		}

		public DataEntryOtherValueModel(DataEntryOtherValue dataEntryOtherValue) : base()
		{
			_data = dataEntryOtherValue;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("Name")]
		public string Name
		{
			get => _data == null ? null : _data.Name ?? string.Empty;
			set => Set(_data.Name, value, v => _data.Name = v, "Name");
		}

		[Export("Value")]
		public string Value
		{
			get => _data == null ? null : _data.Value ?? string.Empty;
			set => Set(_data.Value, value, v => _data.Value = v, "Value");
		}

		[Export("IsProtected")]
		public bool IsProtected
		{
			get => _data != null && _data.IsProtected;
			set
			{
				if (_data.IsProtected != value)
				{
					WillChangeValue("IsProtected");
					_data.IsProtected = value;
					DidChangeValue("IsProtected");
					OnPropertyChanged("IsProtected");
				}
			}
		}

		private void Set(string current, string value, Action<string> store, string key)
		{
			if (current == value)
				return;
			WillChangeValue(key);
			store(value);
			DidChangeValue(key);
			OnPropertyChanged(key);
		}
	}
}
