/*
 * Wraps a PortKnock business object in an NSObject so Cocoa bindings can read and edit it through
 * the key-value coding keys port, sortPriority and protocolType. Setters pass values to the
 * wrapped object and raise Key-Value Observing notices by hand, while port and sortPriority
 * changes also fire the .NET PropertyChanged event.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using System;
using System.ComponentModel;
using System.Linq;

namespace Client.Scaffolds
{
	public class PortKnockModel : NSObject
	{
		PortKnock _portKnock;

		static readonly string[] fields;

		public PortKnockModel(IntPtr handle) : base(handle)
		{
			_portKnock = new PortKnock();
		}

		public PortKnockModel(PortKnock portKnock)
		{
			_portKnock = portKnock;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		[Export("port")]
		public int Port
		{
			get
			{
				if (_portKnock == null)
				{
					return 0;
				}

				return _portKnock.Port;
			}
			set
			{
				// Equal values are ignored, so assigning 80 to a port already at 80 sends no
				// notification.
				if (_portKnock.Port != value)
				{
					WillChangeValue("port");
					_portKnock.Port = value;
					DidChangeValue("port");
					OnPropertyChanged(nameof(Port));
				}
			}
		}

		[Export("sortPriority")]
		public int SortPriority
		{
			get
			{
				if (_portKnock == null)
				{
					return 0;
				}

				return _portKnock.SortPriority;
			}
			set
			{
				if (_portKnock.SortPriority != value)
				{
					WillChangeValue("sortPriority");
					_portKnock.SortPriority = value;
					DidChangeValue("sortPriority");
					OnPropertyChanged(nameof(SortPriority));
				}
			}
		}

		[Export("automaticallyNotifiesObserversForKey:")]
		public new static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if (fields != null)
			{
				if (fields.Contains(key))
				{
					return false;
				}
			}

			// Automatic observing is off for these keys, so the setters' explicit change calls are
			// the only notices observers get.
			if (key == "port" || key == "sortPriority")
			{
				return false;
			}

			return true;
		}

		public PortKnock PortKnock => _portKnock;

		/// <summary>
		/// Read-only localized text of the enum; observers learn of changes only through
		/// SetProtocolType.
		/// </summary>
		[Export(nameof(protocolType))]
		string protocolType => LocalizationManager.GetEnumText(_portKnock.ProtocolType);

		public void SetProtocolType(PortKnockProtocolType type)
		{
            WillChangeValue(nameof(protocolType));
            _portKnock.ProtocolType = type;
            DidChangeValue(nameof(protocolType));
        }
	}
}
