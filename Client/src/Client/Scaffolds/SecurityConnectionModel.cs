using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's security (password complexity) settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class SecurityConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.SecurityConnection _securityConnection;

		public SecurityConnectionModel(IntPtr handle) : base(handle)
		{
			_securityConnection = new Daldevel.RemoteDesktopManager.Business.SecurityConnection();
		}

		public SecurityConnectionModel(Daldevel.RemoteDesktopManager.Business.SecurityConnection securityConnection)
		{
			_securityConnection = securityConnection;
		}

		/// <summary>The wrapped settings.</summary>
		public Daldevel.RemoteDesktopManager.Business.SecurityConnection SecurityConnection => _securityConnection;

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("passwordComplexityCustomMinimumLength")]
		public int PasswordComplexityCustomMinimumLength
		{
			get => _securityConnection == null ? default(int) : _securityConnection.PasswordComplexityCustomMinimumLength;
			set
			{
				if (_securityConnection.PasswordComplexityCustomMinimumLength != value)
				{
					WillChangeValue("passwordComplexityCustomMinimumLength");
					_securityConnection.PasswordComplexityCustomMinimumLength = value;
					DidChangeValue("passwordComplexityCustomMinimumLength");
					OnPropertyChanged("PasswordComplexityCustomMinimumLength");
				}
			}
		}

		[Export("passwordComplexityCustomMinimumLowerCase")]
		public int PasswordComplexityCustomMinimumLowerCase
		{
			get => _securityConnection == null ? default(int) : _securityConnection.PasswordComplexityCustomMinimumLowerCase;
			set
			{
				if (_securityConnection.PasswordComplexityCustomMinimumLowerCase != value)
				{
					WillChangeValue("passwordComplexityCustomMinimumLowerCase");
					_securityConnection.PasswordComplexityCustomMinimumLowerCase = value;
					DidChangeValue("passwordComplexityCustomMinimumLowerCase");
					OnPropertyChanged("PasswordComplexityCustomMinimumLowerCase");
				}
			}
		}

		[Export("passwordComplexityCustomMinimumNumeric")]
		public int PasswordComplexityCustomMinimumNumeric
		{
			get => _securityConnection == null ? default(int) : _securityConnection.PasswordComplexityCustomMinimumNumeric;
			set
			{
				if (_securityConnection.PasswordComplexityCustomMinimumNumeric != value)
				{
					WillChangeValue("passwordComplexityCustomMinimumNumeric");
					_securityConnection.PasswordComplexityCustomMinimumNumeric = value;
					DidChangeValue("passwordComplexityCustomMinimumNumeric");
					OnPropertyChanged("PasswordComplexityCustomMinimumNumeric");
				}
			}
		}

		[Export("passwordComplexityCustomMinimumSymbol")]
		public int PasswordComplexityCustomMinimumSymbol
		{
			get => _securityConnection == null ? default(int) : _securityConnection.PasswordComplexityCustomMinimumSymbol;
			set
			{
				if (_securityConnection.PasswordComplexityCustomMinimumSymbol != value)
				{
					WillChangeValue("passwordComplexityCustomMinimumSymbol");
					_securityConnection.PasswordComplexityCustomMinimumSymbol = value;
					DidChangeValue("passwordComplexityCustomMinimumSymbol");
					OnPropertyChanged("PasswordComplexityCustomMinimumSymbol");
				}
			}
		}

		[Export("passwordComplexityCustomMinimumUpperCase")]
		public int PasswordComplexityCustomMinimumUpperCase
		{
			get => _securityConnection == null ? default(int) : _securityConnection.PasswordComplexityCustomMinimumUpperCase;
			set
			{
				if (_securityConnection.PasswordComplexityCustomMinimumUpperCase != value)
				{
					WillChangeValue("passwordComplexityCustomMinimumUpperCase");
					_securityConnection.PasswordComplexityCustomMinimumUpperCase = value;
					DidChangeValue("passwordComplexityCustomMinimumUpperCase");
					OnPropertyChanged("PasswordComplexityCustomMinimumUpperCase");
				}
			}
		}

		[Export("passwordComplexityId")]
		public string PasswordComplexityId
		{
			get => _securityConnection == null ? null : _securityConnection.PasswordComplexityId ?? string.Empty;
			set
			{
				if (_securityConnection.PasswordComplexityId != value)
				{
					WillChangeValue("passwordComplexityId");
					_securityConnection.PasswordComplexityId = value;
					DidChangeValue("passwordComplexityId");
					OnPropertyChanged("PasswordComplexityId");
				}
			}
		}
	}
}
