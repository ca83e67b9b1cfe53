using System;
using System.Linq;
using Foundation;
using ObjCRuntime;
using AppKit;
using WebKit;

namespace Client.Scaffolds
{
	public class EquivalentUrlItemModel : NSObject
	{
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			var hander = PropertyChanged;
			if (hander != null)
				hander(this, new System.ComponentModel.PropertyChangedEventArgs(name));
		}

		Daldevel.RemoteDesktopManager.Business.EquivalentUrlItem _currentTemplate;

		public EquivalentUrlItemModel (IntPtr handle) : base (handle)
		{
			this._currentTemplate = new Daldevel.RemoteDesktopManager.Business.EquivalentUrlItem ();
		}

		public EquivalentUrlItemModel (Daldevel.RemoteDesktopManager.Business.EquivalentUrlItem equivalentUrlItem)
		{		
			this._currentTemplate = equivalentUrlItem;
		}

		[Export ("url")]
		public string Url {
			get {
				if (this._currentTemplate == null)
					return null;
				else if (this._currentTemplate.Url == null)
					return String.Empty;
				else 	
					return this._currentTemplate.Url;
			}
			set {
				if (this._currentTemplate.Url != value)
				{
					WillChangeValue ("url");
					this._currentTemplate.Url = value;
					DidChangeValue ("url");
					OnPropertyChanged ("Url");
				}
			}
		}

		[Export ("automaticallyNotifiesObserversForKey:")]
		new public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			var keys = new string[] {
			};
		
			if (keys != null && keys.Contains (key))
				return false;
		
			if (key == "url")
				return false;
		
			return true;
		}

		NSArray __availableCompareTypes;

		[Export("availableCompareTypes")]
		NSArray __AvailableCompareTypes {
			get {
				if (__availableCompareTypes == null)
					__availableCompareTypes = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.BrowserExtensionLinkerCompareType>(null);
				return __availableCompareTypes;
			}
		}

		[Export("compareType")]
		EnumValueModel __CompareType {
			set {
				WillChangeValue ("compareType");
				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.BrowserExtensionLinkerCompareType), value.Value))
					this._currentTemplate.CompareType = default(Daldevel.RemoteDesktopManager.BrowserExtensionLinkerCompareType);
				else
					this._currentTemplate.CompareType = (Daldevel.RemoteDesktopManager.BrowserExtensionLinkerCompareType)value.Value;
				DidChangeValue ("compareType");
			}
		}

		bool CompareTypeHandler (EnumValueModel obj)
		{
			return obj.Value == (int)this._currentTemplate.CompareType;
		}
	}
}
