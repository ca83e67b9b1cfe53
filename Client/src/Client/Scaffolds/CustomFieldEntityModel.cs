/*
 * Exposes a CustomFieldEntity to Cocoa bindings and .NET listeners as exported key-value
 * properties: a hidden flag, a title and three value strings. Getters forward to the wrapped
 * entity. Setters notify by hand, in the order will-change, assign, did-change, then
 * PropertyChanged. AutomaticallyNotifiesObserversForKey disables automatic notification for all
 * five keys, so each change is reported once.
 */
using System;
using System.ComponentModel;
using AppKit;
using ObjCRuntime;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;


namespace Client.Scaffolds
{
	public class CustomFieldEntityModel : NSObject
	{
		private readonly ConnectionEngine engine;

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Used when the runtime wraps an existing native instance. It starts from an empty entity
		/// and leaves the engine null.
		/// </summary>
		public CustomFieldEntityModel(NativeHandle handle) : base(handle)
		{
			customFieldEntity = new CustomFieldEntity();
		}

		/// <summary>
		/// Null only after the protected parameterless constructor. Getters then return false or
		/// null, and setters throw because they dereference it unchecked.
		/// </summary>
		protected CustomFieldEntity customFieldEntity
		{
			get;
			set;
		}

		public CustomFieldEntityModel(ConnectionEngine engine, CustomFieldEntity customFieldEntity)
		{
			this.customFieldEntity = customFieldEntity;
			this.engine = engine;
		}

		protected CustomFieldEntityModel()
		{
		}

		[Export("customFieldHidden")]
		public bool CustomFieldHidden
		{
			get
			{
				// Returns false both when the entity is missing and when the flag is off, so a
				// binding cannot tell these two cases apart.
				if (customFieldEntity == null) return false;
				return customFieldEntity.CustomFieldHidden;
			}

			set
			{
				if (customFieldEntity.CustomFieldHidden != value)
				{
					WillChangeValue("customFieldHidden");
					customFieldEntity.CustomFieldHidden = value;
					DidChangeValue("customFieldHidden");
					OnPropertyChanged("CustomFieldHidden");
				}
			}
		}

		[Export("customFieldTitle")]
		public string CustomFieldTitle
		{
			get
			{
				if (customFieldEntity == null) return null;
				return customFieldEntity.CustomFieldTitle == null ? string.Empty : customFieldEntity.CustomFieldTitle;
			}

			set
			{
				// Compares against the raw field. If the stored title is null, assigning "" still
				// notifies and stores "", even though the getter already returned "".
				if (customFieldEntity.CustomFieldTitle != value)
				{
					WillChangeValue("customFieldTitle");
					customFieldEntity.CustomFieldTitle = value;
					DidChangeValue("customFieldTitle");
					OnPropertyChanged("CustomFieldTitle");
				}
			}
		}

		[Export("customFieldValue")]
		public string CustomFieldValue
		{
			get
			{
				if (customFieldEntity == null) return null;
				return customFieldEntity.CustomFieldValue == null ? string.Empty : customFieldEntity.CustomFieldValue;
			}

			set
			{
				if (customFieldEntity.CustomFieldValue != value)
				{
					WillChangeValue("customFieldValue");
					customFieldEntity.CustomFieldValue = value;
					DidChangeValue("customFieldValue");
					OnPropertyChanged("CustomFieldValue");
				}
			}
		}

		/// <summary>
		/// CustomFieldValueSensitive and SafeCustomFieldValueSensitive are separate fields on the
		/// entity; in this class, setting one neither changes nor notifies the other.
		/// </summary>
		[Export("customFieldValueSensitive")]
		public string CustomFieldValueSensitive
		{
			get
			{
				if (customFieldEntity == null) return null;
				return customFieldEntity.CustomFieldValueSensitive == null ? string.Empty : customFieldEntity.CustomFieldValueSensitive;
			}

			set
			{
				if (customFieldEntity.CustomFieldValueSensitive != value)
				{
					WillChangeValue("customFieldValueSensitive");
					customFieldEntity.CustomFieldValueSensitive = value;
					DidChangeValue("customFieldValueSensitive");
					OnPropertyChanged("CustomFieldValueSensitive");
				}
			}
		}

		[Export("safeCustomFieldValueSensitive")]
		public string SafeCustomFieldValueSensitive
		{
			get
			{
				if (customFieldEntity == null) return null;
				return customFieldEntity.SafeCustomFieldValueSensitive == null ? string.Empty : customFieldEntity.SafeCustomFieldValueSensitive;
			}

			set
			{
				if (customFieldEntity.SafeCustomFieldValueSensitive != value)
				{
					WillChangeValue("safeCustomFieldValueSensitive");
					customFieldEntity.SafeCustomFieldValueSensitive = value;
					DidChangeValue("safeCustomFieldValueSensitive");
					OnPropertyChanged("SafeCustomFieldValueSensitive");
				}
			}
		}

/// <summary>
/// Must list each writable exported key verbatim. If a key is left out, the runtime's automatic
/// notification would be sent alongside the setter's manual one.
/// </summary>
static readonly string[] KeysIgnoringAutoNotification = {
			 "customFieldHidden",
			 "customFieldTitle",
			 "customFieldValue",
			 "customFieldValueSensitive",
			 "safeCustomFieldValueSensitive",
		};
		/// <summary>
		/// Any key in the array returns false straight away; keys such as unrelated inherited ones
		/// reach the default and keep automatic notification.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if (KeysIgnoringAutoNotification != null && Array.Exists(KeysIgnoringAutoNotification, (string x) => x == key))
				return false;

			switch(key)
			{
				case "customFieldHidden":
				case "customFieldTitle":
				case "customFieldValue":
				case "customFieldValueSensitive":
				case "safeCustomFieldValueSensitive":
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Not exported; it hands .NET callers the wrapped entity with every edit applied.
		/// </summary>
		public CustomFieldEntity CustomFieldEntity => customFieldEntity;
	}
}
