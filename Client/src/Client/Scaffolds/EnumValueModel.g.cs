using System;
using System.Linq;
using Foundation;
using ObjCRuntime;
using AppKit;
using WebKit;

namespace Client.Scaffolds
{
	public class EnumValueModel : NSObject
	{
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			var hander = PropertyChanged;
			if (hander != null)
				hander(this, new System.ComponentModel.PropertyChangedEventArgs(name));
		}

		Daldevel.RemoteDesktopManager.Localizations.EnumValue _currentTemplate;

		public EnumValueModel (IntPtr handle) : base (handle)
		{
			this._currentTemplate = FactoryResolver.Classes[typeof(Daldevel.RemoteDesktopManager.Localizations.EnumValue)].Invoke() as Daldevel.RemoteDesktopManager.Localizations.EnumValue;
		}

		public EnumValueModel (Daldevel.RemoteDesktopManager.Localizations.EnumValue enumValue)
		{		
			this._currentTemplate = enumValue;
		}

		/// <summary>A choice that is a plain name with its text (no enum behind it, so it has no Value).</summary>
		public EnumValueModel (string name, string text) : this (new Daldevel.RemoteDesktopManager.Localizations.EnumValue (null, name, text))
		{
		}

		[Export ("name")]
		public string Name {
			get {
				if (this._currentTemplate == null)
					return null;
				else if (this._currentTemplate.Name == null)
					return String.Empty;
				else 	
					return this._currentTemplate.Name;
			}
		}

		[Export ("text")]
		public string Text {
			get {
				if (this._currentTemplate == null)
					return null;
				else if (this._currentTemplate.Text == null)
					return String.Empty;
				else 	
					return this._currentTemplate.Text;
			}
			set {
				if (this._currentTemplate.Text != value)
				{
					WillChangeValue ("text");
					this._currentTemplate.Text = value;
					DidChangeValue ("text");
					OnPropertyChanged ("Text");
				}
			}
		}

		/// <summary>The choice's text as the pop-ups that list choices by display name read it.</summary>
		[Export ("displayName")]
		public string DisplayName {
			get { return this.Text; }
		}

		[Export ("value")]
		public int Value {
			get {
				if (this._currentTemplate == null)
					return default(int);

				return this._currentTemplate.Value;
			}
		}

		[Export ("automaticallyNotifiesObserversForKey:")]
		new public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			var keys = new string[] {
			};
		
			if (keys != null && keys.Contains (key))
				return false;
		
			if (key == "text")
				return false;
		
			return true;
		}

		[Export ("compare:")]
		public NSComparisonResult Compare(EnumValueModel value)
		{
			var lStr  = new NSString(this.Text ?? String.Empty);
			var rStr  = new NSString(value.Text ?? String.Empty);
			return lStr.Compare(rStr);
		}
	}
}
