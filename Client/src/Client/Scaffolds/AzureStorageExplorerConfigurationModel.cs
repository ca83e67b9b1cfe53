using System;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// Wraps an AzureStorageExplorerConfiguration for Cocoa bindings: each property reads and writes the
	/// wrapped object and notifies key-value observers (under the names the editor binds) and
	/// PropertyChanged listeners.
	/// </summary>
	public class AzureStorageExplorerConfigurationModel : NSObject
	{
		private AzureStorageExplorerConfiguration _configuration;

		public AzureStorageExplorerConfigurationModel(IntPtr handle) : base(handle)
		{
			_configuration = new AzureStorageExplorerConfiguration();
		}

		public AzureStorageExplorerConfigurationModel(AzureStorageExplorerConfiguration configuration)
		{
			_configuration = configuration;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		[Export("AccountName")]
		public string AccountName
		{
			get { return _configuration.AccountName ?? string.Empty; }
			set
			{
				if (_configuration.AccountName != value)
				{
					WillChangeValue("AccountName");
					_configuration.AccountName = value;
					DidChangeValue("AccountName");
					OnPropertyChanged("AccountName");
				}
			}
		}

		[Export("AccountSharedKey")]
		public string AccountSharedKey
		{
			get { return _configuration.AccountSharedKey ?? string.Empty; }
			set
			{
				if (_configuration.AccountSharedKey != value)
				{
					WillChangeValue("AccountSharedKey");
					_configuration.AccountSharedKey = value;
					DidChangeValue("AccountSharedKey");
					OnPropertyChanged("AccountSharedKey");
				}
			}
		}

		[Export("LocalPath")]
		public string LocalPath
		{
			get { return _configuration.LocalPath ?? string.Empty; }
			set
			{
				if (_configuration.LocalPath != value)
				{
					WillChangeValue("LocalPath");
					_configuration.LocalPath = value;
					DidChangeValue("LocalPath");
					OnPropertyChanged("LocalPath");
				}
			}
		}

		[Export("UseDevelopmentStorage")]
		public bool UseDevelopmentStorage
		{
			get { return _configuration.UseDevelopmentStorage; }
			set
			{
				if (_configuration.UseDevelopmentStorage != value)
				{
					WillChangeValue("UseDevelopmentStorage");
					_configuration.UseDevelopmentStorage = value;
					DidChangeValue("UseDevelopmentStorage");
					OnPropertyChanged("UseDevelopmentStorage");
				}
			}
		}

		[Export("UseSSL")]
		public bool UseSSL
		{
			get { return _configuration.UseSSL; }
			set
			{
				if (_configuration.UseSSL != value)
				{
					WillChangeValue("UseSSL");
					_configuration.UseSSL = value;
					DidChangeValue("UseSSL");
					OnPropertyChanged("UseSSL");
				}
			}
		}

		/// <summary>The wrapped configuration as the XML the add-on's properties hold.</summary>
		public string ToXml()
		{
			return _configuration.ToXml();
		}
	}
}
