/*
 * Wraps a CyberArkSafe in an NSObject so its description and safe name can be bound through
 * key-value observing, and adds its own PropertyChanged event for C# listeners. Setters change the
 * safe only when the value differs and notify by hand, so AutomaticallyNotifiesObserversForKey
 * turns off automatic notification for both keys. Unlike the other models, it does not consult
 * NSObject's answer first.
 */
namespace Client.Scaffolds
{
	using System;
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using Daldevel.RemoteDesktopManager.Localizations;
	using Foundation;
	using ObjCRuntime;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Managers;

	public class CyberArkSafeModel : NSObject
	{
		private static readonly string[] KeysIgnoringAutoNotification = null;

		protected CyberArkSafe cyberArkSafe { set; get; }

		[Export("description")]
		public string? CyberArkSafeDescription
		{
			get
			{
				if (this.cyberArkSafe == null)
				{
					return null;
				}
				if (this.cyberArkSafe.Description == null)
				{
					return string.Empty;
				}
				return this.cyberArkSafe.Description;
			}
			set
			{
				// Compares with the stored value, so a stored null and an assigned empty string
				// count as different and trigger notification, though both read back as empty.
				if (this.cyberArkSafe.Description != value)
				{
					this.WillChangeValue("description");
					this.cyberArkSafe.Description = value;
					this.DidChangeValue("description");
				
					this.OnPropertyChanged(nameof(this.CyberArkSafeDescription));
				}
			}		
		}

		[Export("safeName")]
		public string? SafeName
		{
			get
			{
				if (this.cyberArkSafe == null)
				{
					return null;
				}
				if (this.cyberArkSafe.SafeName == null)
				{
					return string.Empty;
				}
				return this.cyberArkSafe.SafeName;
			}
			set
			{
				if (this.cyberArkSafe.SafeName != value)
				{
					this.WillChangeValue("safeName");
					this.cyberArkSafe.SafeName = value;
					this.DidChangeValue("safeName");
				
					this.OnPropertyChanged(nameof(this.SafeName));
				}
			}		
		}


		public event PropertyChangedEventHandler? PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		public CyberArkSafeModel(NativeHandle handle) : base(handle)
		{
			// A peer created from a native handle starts with a safe built from an empty string,
			// so reads return values instead of null.
			this.cyberArkSafe = new CyberArkSafe(string.Empty);
		}
		
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if ((KeysIgnoringAutoNotification != null) && (KeysIgnoringAutoNotification.Contains(key)))
			{
				return false;
			}
			switch (key)
			{
				case "description":
				case "safeName":
					return false;
			}
			return true;
		}
		
		public CyberArkSafe CyberArkSafe  => this.cyberArkSafe;

		public CyberArkSafeModel(ConnectionEngine engine, CyberArkSafe cyberArkSafe)
		{
			this.cyberArkSafe = cyberArkSafe;
			this.engine = engine;
		}
		
		/// <summary>
		/// Leaves the safe unset; the getters then return null until cyberArkSafe is assigned.
		/// </summary>
		protected CyberArkSafeModel()
		{
		}
		
		readonly ConnectionEngine engine;
	}
	
}
