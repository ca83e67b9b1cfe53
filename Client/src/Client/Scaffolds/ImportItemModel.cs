/*
 * Wraps an add-on ImportItem in an NSObject so Cocoa key-value coding and bindings can read and
 * edit its existList, group, host and name, plus selected and source values held only in this
 * wrapper. The string getters return null when no item is wrapped and an empty string when the
 * item's field is null. Setters bracket each write with WillChangeValue and DidChangeValue. The
 * item-backed setters also raise the .NET PropertyChanged event, so both kinds of listener hear
 * the change.
 */
using System;
using System.Linq;
using Foundation;
using System.ComponentModel;
using AddOn = global::RemoteDesktopManager.AddOn.ImportItem;

namespace Client.Scaffolds
{
	public class ImportItemModel : NSObject
	{
		private PropertyChangedEventHandler propertyChanged;
		private global::RemoteDesktopManager.AddOn.ImportItem item;
		/// <summary>
		/// Extra keys to exclude from automatic notification; while null, only the fixed key list
		/// in AutomaticallyNotifiesObserversForKey applies.
		/// </summary>
		private static readonly string[] manuallyNotifiedKeys;
		private bool selected = false;
		private string source = string.Empty;

		public ImportItemModel(IntPtr handle) : base(handle)
		{
			// Builds a fresh item by calling the factory registered for the ImportItem type; the
			// as-cast leaves item null if the factory returns another type.
			item = global::RemoteDesktopManager.AddOn.AddOnApi.Local.Classes[typeof(global::RemoteDesktopManager.AddOn.ImportItem)]() as AddOn;
		}

		public ImportItemModel(AddOn importItem)
		{
			item = importItem;
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Lock-free subscribe: if another thread swapped the handler list between the read
				// and the CompareExchange, the loop retries with the newer list, so no
				// subscription is lost.
				PropertyChangedEventHandler a = propertyChanged;
				PropertyChangedEventHandler b;
				do
				{
					b = a;
					PropertyChangedEventHandler c = (PropertyChangedEventHandler)Delegate.Combine(b, value);
					a = System.Threading.Interlocked.CompareExchange(ref propertyChanged, c, b);
				}
				while (a != b);
			}
			remove
			{
				PropertyChangedEventHandler a = propertyChanged;
				PropertyChangedEventHandler b;
				do
				{
					b = a;
					PropertyChangedEventHandler c = (PropertyChangedEventHandler)Delegate.Remove(b, value);
					a = System.Threading.Interlocked.CompareExchange(ref propertyChanged, c, b);
				}
				while (a != b);
			}
		}

		protected void OnPropertyChanged(string name)
		{
			// Copying to a local keeps a concurrent unsubscribe from clearing the field between
			// the null check and the call.
			var eventHandler = propertyChanged;
			if (eventHandler != null)
			{
				eventHandler(this, new PropertyChangedEventArgs(name));
			}
		}

		[Export (@"existList")]
		public string ExistList
		{
			get
			{
				if (item == null)
				{
					return null;
				}
				if (item.ExistList == null)
				{
					return string.Empty;
				}
				return item.ExistList;
			}
			set
			{
				// The equality check means assigning the current value, such as "a" when it is
				// already "a", sends no notifications at all.
				if (item.ExistList != value)
				{
					WillChangeValue(@"existList");
					item.ExistList = value;
					DidChangeValue(@"existList");

					OnPropertyChanged(@"ExistList");
				}
			}
		}

		[Export (@"group")]
		public string Group
		{
			get
			{
				if (item == null)
				{
					return null;
				}
				if (item.Group == null)
				{
					return string.Empty;
				}
				return item.Group;
			}
			set
			{
				if (item.Group != value)
				{
					WillChangeValue(@"group");
					item.Group = value;
					DidChangeValue(@"group");

					OnPropertyChanged(@"Group");
				}
			}
		}

		[Export (@"host")]
		public string Host
		{
			get
			{
				if (item == null)
				{
					return null;
				}
				if (item.Host == null)
				{
					return string.Empty;
				}
				return item.Host;
			}
			set
			{
				if (item.Host != value)
				{
					WillChangeValue(@"host");
					item.Host = value;
					DidChangeValue(@"host");

					OnPropertyChanged(@"Host");
				}
			}
		}

		[Export (@"name")]
		public string Name
		{
			get
			{
				if (item == null)
				{
					return null;
				}
				if (item.Name == null)
				{
					return string.Empty;
				}
				return item.Name;
			}
			set
			{
				if (item.Name != value)
				{
					WillChangeValue(@"name");
					item.Name = value;
					DidChangeValue(@"name");

					OnPropertyChanged(@"Name");
				}
			}
		}

		/// <summary>
		/// Cocoa asks this per key; returning false leaves notification to the setters' own
		/// WillChangeValue and DidChangeValue calls.
		/// </summary>
		[Export (@"automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if (manuallyNotifiedKeys != null)
			{
				if (manuallyNotifiedKeys.Contains(key))
				{
					return false;
				}
			}

			// These keys are announced by hand in their setters, so Cocoa must not add its
			// own notifications. Otherwise observers would hear each change twice.
			if (key == @"existList" || key == @"group" || key == @"host" || key == @"name" || key == @"selected")
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gives .NET callers the wrapped item itself; it is not exported to Objective-C.
		/// </summary>
		public global::RemoteDesktopManager.AddOn.ImportItem ImportItem
		{
			get
			{
				return item;
			}
		}

		[Export (@"selected")]
		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				// Unlike the item-backed setters, this one has no equality check and raises no
				// PropertyChanged event.
				WillChangeValue(@"selected");
				selected = value;
				DidChangeValue(@"selected");
			}
		}

		[Export (@"source")]
		public string Source
		{
			get
			{
				return source;
			}
			set
			{
				WillChangeValue(@"source");
				source = value;
				DidChangeValue(@"source");
			}
		}
	}
}
