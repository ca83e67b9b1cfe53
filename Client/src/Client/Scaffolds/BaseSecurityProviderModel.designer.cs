using System;
using System.ComponentModel;
using AppKit;
using Foundation;

namespace Client.Scaffolds
{
	public class BaseSecurityProviderModel: NSObject
	{
		protected Daldevel.RemoteDesktopManager.Business.BaseSecurityProvider baseSecurityProvider;

		public BaseSecurityProviderModel (IntPtr handle): base (handle) => baseSecurityProvider = FactoryResolver.Classes[typeof(Daldevel.RemoteDesktopManager.Business.BaseSecurityProvider)].Invoke() as Daldevel.RemoteDesktopManager.Business.BaseSecurityProvider;
		public BaseSecurityProviderModel (Daldevel.RemoteDesktopManager.Business.BaseSecurityProvider baseSecurityProvider) => this.baseSecurityProvider = baseSecurityProvider;
		protected BaseSecurityProviderModel () { }

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged (string name) => PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (name));


		[Export("description")]
		public string BaseSecurityProviderDescription 
		{ 
			get
			{
				if (this.baseSecurityProvider == null)
					return null;
				if (this.baseSecurityProvider.Description == null)
					return "";
				return this.baseSecurityProvider.Description;
			}
		}
		
		[Export("name")]
		public string Name 
		{ 
			get
			{
				if (this.baseSecurityProvider == null)
					return null;
				if (this.baseSecurityProvider.Name == null)
					return "";
				return this.baseSecurityProvider.Name;
			}
		}
		
		[Export("needConfiguration")]
		public bool NeedConfiguration 
		{ 
			get
			{
				if (this.baseSecurityProvider == null)
					return false;
				return this.baseSecurityProvider.NeedConfiguration;
			}
		}
		
		[Export("supportEncryptedData")]
		public bool SupportEncryptedData 
		{ 
			get
			{
				if (this.baseSecurityProvider == null)
					return false;
				return this.baseSecurityProvider.SupportEncryptedData;
			}
		}
		
		[Export("translatedName")]
		public string TranslatedName 
		{ 
			get
			{
				if (this.baseSecurityProvider == null)
					return null;
				if (this.baseSecurityProvider.TranslatedName == null)
					return "";
				return this.baseSecurityProvider.TranslatedName;
			}
		}

		public Daldevel.RemoteDesktopManager.Business.BaseSecurityProvider SecurityProvider => this.baseSecurityProvider;


	}

}
