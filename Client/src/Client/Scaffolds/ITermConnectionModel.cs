using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's iTerm settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class ITermConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.ITermConnection _iTermConnection;

		public ITermConnectionModel(IntPtr handle) : base(handle)
		{
			_iTermConnection = new Daldevel.RemoteDesktopManager.Business.ITermConnection();
		}

		public ITermConnectionModel(Daldevel.RemoteDesktopManager.Business.ITermConnection iTermConnection)
		{
			_iTermConnection = iTermConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("customColorBackground")]
		public string CustomColorBackground
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorBackground ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorBackground != value)
				{
					WillChangeValue("customColorBackground");
					_iTermConnection.CustomColorBackground = value;
					DidChangeValue("customColorBackground");
					OnPropertyChanged("CustomColorBackground");
				}
			}
		}

		[Export("customColorBold")]
		public string CustomColorBold
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorBold ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorBold != value)
				{
					WillChangeValue("customColorBold");
					_iTermConnection.CustomColorBold = value;
					DidChangeValue("customColorBold");
					OnPropertyChanged("CustomColorBold");
				}
			}
		}

		[Export("customColorBrightBlack")]
		public string CustomColorBrightBlack
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorBrightBlack ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorBrightBlack != value)
				{
					WillChangeValue("customColorBrightBlack");
					_iTermConnection.CustomColorBrightBlack = value;
					DidChangeValue("customColorBrightBlack");
					OnPropertyChanged("CustomColorBrightBlack");
				}
			}
		}

		[Export("customColorBrightBlue")]
		public string CustomColorBrightBlue
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorBrightBlue ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorBrightBlue != value)
				{
					WillChangeValue("customColorBrightBlue");
					_iTermConnection.CustomColorBrightBlue = value;
					DidChangeValue("customColorBrightBlue");
					OnPropertyChanged("CustomColorBrightBlue");
				}
			}
		}

		[Export("customColorBrightCyan")]
		public string CustomColorBrightCyan
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorBrightCyan ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorBrightCyan != value)
				{
					WillChangeValue("customColorBrightCyan");
					_iTermConnection.CustomColorBrightCyan = value;
					DidChangeValue("customColorBrightCyan");
					OnPropertyChanged("CustomColorBrightCyan");
				}
			}
		}

		[Export("customColorBrightGreen")]
		public string CustomColorBrightGreen
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorBrightGreen ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorBrightGreen != value)
				{
					WillChangeValue("customColorBrightGreen");
					_iTermConnection.CustomColorBrightGreen = value;
					DidChangeValue("customColorBrightGreen");
					OnPropertyChanged("CustomColorBrightGreen");
				}
			}
		}

		[Export("customColorBrightMagenta")]
		public string CustomColorBrightMagenta
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorBrightMagenta ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorBrightMagenta != value)
				{
					WillChangeValue("customColorBrightMagenta");
					_iTermConnection.CustomColorBrightMagenta = value;
					DidChangeValue("customColorBrightMagenta");
					OnPropertyChanged("CustomColorBrightMagenta");
				}
			}
		}

		[Export("customColorBrightRed")]
		public string CustomColorBrightRed
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorBrightRed ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorBrightRed != value)
				{
					WillChangeValue("customColorBrightRed");
					_iTermConnection.CustomColorBrightRed = value;
					DidChangeValue("customColorBrightRed");
					OnPropertyChanged("CustomColorBrightRed");
				}
			}
		}

		[Export("customColorBrightWhite")]
		public string CustomColorBrightWhite
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorBrightWhite ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorBrightWhite != value)
				{
					WillChangeValue("customColorBrightWhite");
					_iTermConnection.CustomColorBrightWhite = value;
					DidChangeValue("customColorBrightWhite");
					OnPropertyChanged("CustomColorBrightWhite");
				}
			}
		}

		[Export("customColorBrightYellow")]
		public string CustomColorBrightYellow
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorBrightYellow ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorBrightYellow != value)
				{
					WillChangeValue("customColorBrightYellow");
					_iTermConnection.CustomColorBrightYellow = value;
					DidChangeValue("customColorBrightYellow");
					OnPropertyChanged("CustomColorBrightYellow");
				}
			}
		}

		[Export("customColorCursor")]
		public string CustomColorCursor
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorCursor ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorCursor != value)
				{
					WillChangeValue("customColorCursor");
					_iTermConnection.CustomColorCursor = value;
					DidChangeValue("customColorCursor");
					OnPropertyChanged("CustomColorCursor");
				}
			}
		}

		[Export("customColorCursorText")]
		public string CustomColorCursorText
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorCursorText ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorCursorText != value)
				{
					WillChangeValue("customColorCursorText");
					_iTermConnection.CustomColorCursorText = value;
					DidChangeValue("customColorCursorText");
					OnPropertyChanged("CustomColorCursorText");
				}
			}
		}

		[Export("customColorForeground")]
		public string CustomColorForeground
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorForeground ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorForeground != value)
				{
					WillChangeValue("customColorForeground");
					_iTermConnection.CustomColorForeground = value;
					DidChangeValue("customColorForeground");
					OnPropertyChanged("CustomColorForeground");
				}
			}
		}

		[Export("customColorNormalBlack")]
		public string CustomColorNormalBlack
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorNormalBlack ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorNormalBlack != value)
				{
					WillChangeValue("customColorNormalBlack");
					_iTermConnection.CustomColorNormalBlack = value;
					DidChangeValue("customColorNormalBlack");
					OnPropertyChanged("CustomColorNormalBlack");
				}
			}
		}

		[Export("customColorNormalBlue")]
		public string CustomColorNormalBlue
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorNormalBlue ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorNormalBlue != value)
				{
					WillChangeValue("customColorNormalBlue");
					_iTermConnection.CustomColorNormalBlue = value;
					DidChangeValue("customColorNormalBlue");
					OnPropertyChanged("CustomColorNormalBlue");
				}
			}
		}

		[Export("customColorNormalCyan")]
		public string CustomColorNormalCyan
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorNormalCyan ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorNormalCyan != value)
				{
					WillChangeValue("customColorNormalCyan");
					_iTermConnection.CustomColorNormalCyan = value;
					DidChangeValue("customColorNormalCyan");
					OnPropertyChanged("CustomColorNormalCyan");
				}
			}
		}

		[Export("customColorNormalGreen")]
		public string CustomColorNormalGreen
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorNormalGreen ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorNormalGreen != value)
				{
					WillChangeValue("customColorNormalGreen");
					_iTermConnection.CustomColorNormalGreen = value;
					DidChangeValue("customColorNormalGreen");
					OnPropertyChanged("CustomColorNormalGreen");
				}
			}
		}

		[Export("customColorNormalMagenta")]
		public string CustomColorNormalMagenta
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorNormalMagenta ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorNormalMagenta != value)
				{
					WillChangeValue("customColorNormalMagenta");
					_iTermConnection.CustomColorNormalMagenta = value;
					DidChangeValue("customColorNormalMagenta");
					OnPropertyChanged("CustomColorNormalMagenta");
				}
			}
		}

		[Export("customColorNormalRed")]
		public string CustomColorNormalRed
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorNormalRed ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorNormalRed != value)
				{
					WillChangeValue("customColorNormalRed");
					_iTermConnection.CustomColorNormalRed = value;
					DidChangeValue("customColorNormalRed");
					OnPropertyChanged("CustomColorNormalRed");
				}
			}
		}

		[Export("customColorNormalWhite")]
		public string CustomColorNormalWhite
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorNormalWhite ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorNormalWhite != value)
				{
					WillChangeValue("customColorNormalWhite");
					_iTermConnection.CustomColorNormalWhite = value;
					DidChangeValue("customColorNormalWhite");
					OnPropertyChanged("CustomColorNormalWhite");
				}
			}
		}

		[Export("customColorNormalYellow")]
		public string CustomColorNormalYellow
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorNormalYellow ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorNormalYellow != value)
				{
					WillChangeValue("customColorNormalYellow");
					_iTermConnection.CustomColorNormalYellow = value;
					DidChangeValue("customColorNormalYellow");
					OnPropertyChanged("CustomColorNormalYellow");
				}
			}
		}

		[Export("customColorSelectedText")]
		public string CustomColorSelectedText
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorSelectedText ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorSelectedText != value)
				{
					WillChangeValue("customColorSelectedText");
					_iTermConnection.CustomColorSelectedText = value;
					DidChangeValue("customColorSelectedText");
					OnPropertyChanged("CustomColorSelectedText");
				}
			}
		}

		[Export("customColorSelection")]
		public string CustomColorSelection
		{
			get => _iTermConnection == null ? null : _iTermConnection.CustomColorSelection ?? string.Empty;
			set
			{
				if (_iTermConnection.CustomColorSelection != value)
				{
					WillChangeValue("customColorSelection");
					_iTermConnection.CustomColorSelection = value;
					DidChangeValue("customColorSelection");
					OnPropertyChanged("CustomColorSelection");
				}
			}
		}

		[Export("portForwardings")]
		public string[] PortForwardings
		{
			get => _iTermConnection == null ? default(string[]) : _iTermConnection.PortForwardings;
			set
			{
				if (_iTermConnection.PortForwardings != value)
				{
					WillChangeValue("portForwardings");
					_iTermConnection.PortForwardings = value;
					DidChangeValue("portForwardings");
					OnPropertyChanged("PortForwardings");
				}
			}
		}
	}
}
