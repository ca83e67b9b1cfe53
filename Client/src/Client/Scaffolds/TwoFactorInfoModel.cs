using System;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of a data source's two-factor settings. Each property reads and writes the settings object
	/// directly; a setter that changes the value tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public class TwoFactorInfoModel : NSObject
	{
		private readonly TwoFactorInfo _twoFactorInfo;

		public TwoFactorInfoModel(IntPtr handle) : base(handle)
		{
			_twoFactorInfo = new TwoFactorInfo();
		}

		public TwoFactorInfoModel(TwoFactorInfo twoFactorInfo)
		{
			_twoFactorInfo = twoFactorInfo;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		/// <summary>The wrapped settings.</summary>
		public TwoFactorInfo TwoFactorInfo => _twoFactorInfo;

		[Export("accountName")]
		public string AccountName
		{
			get => _twoFactorInfo == null ? null : _twoFactorInfo.AccountName ?? string.Empty;
			set
			{
				if (_twoFactorInfo.AccountName != value)
				{
					WillChangeValue("accountName");
					_twoFactorInfo.AccountName = value;
					DidChangeValue("accountName");
					OnPropertyChanged("AccountName");
				}
			}
		}

		[Export("authenticationType")]
		public Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType AuthenticationType
		{
			get => _twoFactorInfo == null ? default(Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType) : _twoFactorInfo.AuthenticationType;
			set
			{
				if (_twoFactorInfo.AuthenticationType != value)
				{
					WillChangeValue("authenticationType");
					_twoFactorInfo.AuthenticationType = value;
					DidChangeValue("authenticationType");
					OnPropertyChanged("AuthenticationType");
				}
			}
		}

		[Export("countryCode")]
		public string CountryCode
		{
			get => _twoFactorInfo == null ? null : _twoFactorInfo.CountryCode ?? string.Empty;
			set
			{
				if (_twoFactorInfo.CountryCode != value)
				{
					WillChangeValue("countryCode");
					_twoFactorInfo.CountryCode = value;
					DidChangeValue("countryCode");
					OnPropertyChanged("CountryCode");
				}
			}
		}

		[Export("isConfigured")]
		public bool IsConfigured
		{
			get => _twoFactorInfo == null ? default(bool) : _twoFactorInfo.IsConfigured;
			set
			{
				if (_twoFactorInfo.IsConfigured != value)
				{
					WillChangeValue("isConfigured");
					_twoFactorInfo.IsConfigured = value;
					DidChangeValue("isConfigured");
					OnPropertyChanged("IsConfigured");
				}
			}
		}

		[Export("isPreConfigured")]
		public bool IsPreConfigured
		{
			get => _twoFactorInfo == null ? default(bool) : _twoFactorInfo.IsPreConfigured;
			set
			{
				if (_twoFactorInfo.IsPreConfigured != value)
				{
					WillChangeValue("isPreConfigured");
					_twoFactorInfo.IsPreConfigured = value;
					DidChangeValue("isPreConfigured");
					OnPropertyChanged("IsPreConfigured");
				}
			}
		}
	}
}
