/*
 * Wraps two business entities, GroupInfoEntity and HandbookTemplate, in NSObject subclasses so
 * Cocoa bindings can reach their fields through key-value coding under the exported keys. Each
 * getter reads from the wrapped entity. When there is no entity it returns the type default, and
 * it turns a null string into an empty one. Each setter does nothing when the value is unchanged;
 * otherwise it sends manual KVO notifications around the write and then raises the .NET
 * PropertyChanged event. The static AutomaticallyNotifiesObserversForKey turns off automatic KVO
 * for the keys those setters already notify, so each change reaches observers once.
 */
using System;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.Linq;
using System.ComponentModel;
using System.Security;

namespace Client.Scaffolds
{
	/// <summary>
	/// Exposes a group entity's permission flags, names, description, image and id under KVO keys,
	/// keeping the entity in _info as the single store that every accessor reads and writes.
	/// </summary>
	public class GroupInfoEntityModel: NSObject {
		private GroupInfoEntity _info;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The Objective-C runtime calls this constructor when it builds the managed peer of a
		/// native object; a blank entity is created so the accessors have something to read and
		/// write.
		/// </summary>
		public GroupInfoEntityModel(IntPtr handle) : base(handle)
        {
            _info = new GroupInfoEntity();
        }

		/// <summary>
		/// Setters write into the entity given here, and the GroupInfoEntity property returns that
		/// same object.
		/// </summary>
		public GroupInfoEntityModel(GroupInfoEntity groupInfoEntity)
        {
            _info = groupInfoEntity;
        }

		/// <summary>
		/// Copying the delegate into a local first means a subscriber removed between the check and
		/// the call cannot cause a null invocation.
		/// </summary>
		protected void OnPropertyChanged(string name) {
			var handler = PropertyChanged;
			if (handler != null)
				handler (this, new PropertyChangedEventArgs(name));
		}

		#region IGroupInfoEntity

		[Export ("add")]
		public bool Add { 
			get { 
				// Returns false when no entity is wrapped.
				if(_info == null) {
					return default(bool);
				}
				return _info.Add; 
			} 
			set { 
				// The early equality check means setting the current value sends neither KVO nor
				// PropertyChanged notifications. The order WillChangeValue, assign, DidChangeValue
				// lets KVO observers see the old value before the write and the new one after it.
				if (_info.Add != value) {
					WillChangeValue ("add"); 
					_info.Add = value; 
					DidChangeValue ("add");
					OnPropertyChanged("Add"); 
				} 
			}
		}

		[Export ("createdByLoggedUserName")]
		public string CreatedByLoggedUserName { 
			get { 
				if(_info == null) {
					return default(string);
				}
				// A wrapped entity with a null name yields "" rather than null. Only a missing
				// entity yields null.
				if(_info.CreatedByLoggedUserName == null) {
					return string.Empty;
				}
				return _info.CreatedByLoggedUserName; 
			} 
			set { 
				if (_info.CreatedByLoggedUserName != value) {
					WillChangeValue ("createdByLoggedUserName"); 
					_info.CreatedByLoggedUserName = value; 
					DidChangeValue ("createdByLoggedUserName");
					OnPropertyChanged("CreatedByLoggedUserName"); 
				} 
			}
		}

		[Export ("createdByUserName")]
		public string CreatedByUserName { 
			get { 
				if(_info == null) {
					return default(string);
				}
				if(_info.CreatedByUserName == null) {
					return string.Empty;
				}
				return _info.CreatedByUserName; 
			} 
			set { 
				if (_info.CreatedByUserName != value) {
					WillChangeValue ("createdByUserName"); 
					_info.CreatedByUserName = value; 
					DidChangeValue ("createdByUserName");
					OnPropertyChanged("CreatedByUserName"); 
				} 
			}
		}

		[Export ("groupInfoEntityDelete")]
		public bool Delete { 
			get { 
				if(_info == null) {
					return default(bool);
				}
				return _info.Delete; 
			} 
			set { 
				if (_info.Delete != value) {
					// The notified key is the exported "groupInfoEntityDelete", not "Delete", and
					// must match the switch entry below.
					WillChangeValue ("groupInfoEntityDelete"); 
					_info.Delete = value; 
					DidChangeValue ("groupInfoEntityDelete");
					// .NET listeners get "Delete" while KVO observers get "groupInfoEntityDelete"
					// for the same change.
					OnPropertyChanged("Delete"); 
				} 
			}
		}

		[Export ("description")]
		public string GroupInfoEntityDescription { 
			get { 
				if(_info == null) {
					return default(string);
				}
				if(_info.Description == null) {
					return string.Empty;
				}
				return _info.Description; 
			} 
			set { 
				if (_info.Description != value) {
					// The notified key is the exported "description" key, not the C# property
					// name, and must stay in step with the case in
					// AutomaticallyNotifiesObserversForKey.
					WillChangeValue ("description"); 
					_info.Description = value; 
					DidChangeValue ("description");
					// PropertyChanged carries the C# name "GroupInfoEntityDescription", so .NET
					// handlers must match that name rather than "description".
					OnPropertyChanged("GroupInfoEntityDescription"); 
				} 
			}
		}

		[Export ("edit")]
		public bool Edit { 
			get { 
				if(_info == null) {
					return default(bool);
				}
				return _info.Edit; 
			} 
			set { 
				if (_info.Edit != value) {
					WillChangeValue ("edit"); 
					_info.Edit = value; 
					DidChangeValue ("edit");
					OnPropertyChanged("Edit"); 
				} 
			}
		}

		[Export ("modifiedLoggedUserName")]
		public string ModifiedLoggedUserName { 
			get { 
				if(_info == null) {
					return default(string);
				}
				if(_info.ModifiedLoggedUserName == null) {
					return string.Empty;
				}
				return _info.ModifiedLoggedUserName; 
			} 
			set { 
				if (_info.ModifiedLoggedUserName != value) {
					WillChangeValue ("modifiedLoggedUserName"); 
					_info.ModifiedLoggedUserName = value; 
					DidChangeValue ("modifiedLoggedUserName");
					OnPropertyChanged("ModifiedLoggedUserName"); 
				} 
			}
		}

		[Export ("modifiedUserName")]
		public string ModifiedUserName { 
			get { 
				if(_info == null) {
					return default(string);
				}
				if(_info.ModifiedUserName == null) {
					return string.Empty;
				}
				return _info.ModifiedUserName; 
			} 
			set { 
				if (_info.ModifiedUserName != value) {
					WillChangeValue ("modifiedUserName"); 
					_info.ModifiedUserName = value; 
					DidChangeValue ("modifiedUserName");
					OnPropertyChanged("ModifiedUserName"); 
				} 
			}
		}

		[Export ("name")]
		public string Name { 
			get { 
				if(_info == null) {
					return default(string);
				}
				if(_info.Name == null) {
					return string.Empty;
				}
				return _info.Name; 
			} 
			set { 
				if (_info.Name != value) {
					WillChangeValue ("name"); 
					_info.Name = value; 
					DidChangeValue ("name");
					OnPropertyChanged("Name"); 
				} 
			}
		}

		/// <summary>
		/// Read-only. With no setter, nothing here ever raises a notification for originalName, and
		/// the key is absent from the switch below, so it keeps the default automatic behaviour.
		/// </summary>
		[Export ("originalName")]
		public string OriginalName { 
			get { 
				if(_info == null) {
					return default(string);
				}
				if(_info.OriginalName == null) {
					return string.Empty;
				}
				return _info.OriginalName; 
			} 
		}

		/// <summary>
		/// Read-only like OriginalName, with the same null-to-empty rule.
		/// </summary>
		[Export ("svgName")]
		public string SvgName { 
			get { 
				if(_info == null) {
					return default(string);
				}
				if(_info.SvgName == null) {
					return string.Empty;
				}
				return _info.SvgName; 
			} 
		}

		[Export ("view")]
		public bool View { 
			get { 
				if(_info == null) {
					return default(bool);
				}
				return _info.View; 
			} 
			set { 
				if (_info.View != value) {
					WillChangeValue ("view"); 
					_info.View = value; 
					DidChangeValue ("view");
					OnPropertyChanged("View"); 
				} 
			}
		}

		/// <summary>
		/// Keys listed here return false because their setters raise WillChangeValue and
		/// DidChangeValue themselves; a key that also notified automatically would reach observers
		/// twice per change. These strings must match the keys passed to WillChangeValue, which are
		/// the exported key names.
		/// </summary>
		[Export ("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key) {
			var AutomaticallyChangeNotifier= new string[] { };
			if ((AutomaticallyChangeNotifier != null) && AutomaticallyChangeNotifier.Contains (key))
				return false;
			// Both C# property names and exported keys return false. Any other key, for example
			// "id", "smallImage" or "svgName", falls through and returns true.
			switch (key) {
			case "Add":
				return false;
			case "CreatedByLoggedUserName":
				return false;
			case "CreatedByUserName":
				return false;
			case "Delete":
				return false;
			case "GroupInfoEntityDescription":
				return false;
			case "Edit":
				return false;
			case "ModifiedLoggedUserName":
				return false;
			case "ModifiedUserName":
				return false;
			case "Name":
				return false;
			case "View":
				return false;
			case "add":
				return false;
			case "createdByLoggedUserName":
				return false;
			case "createdByUserName":
				return false;
			case "groupInfoEntityDelete":
				return false;
			case "description":
				return false;
			case "edit":
				return false;
			case "modifiedLoggedUserName":
				return false;
			case "modifiedUserName":
				return false;
			case "name":
				return false;
			case "view":
				return false;
			}
			return true;
		}

		/// <summary>
		/// Has no Export attribute, so only C# code sees it. It hands back the wrapped entity
		/// itself for saving or passing on.
		/// </summary>
		public GroupInfoEntity GroupInfoEntity { get {return _info; } }

		[Export ("id")]
		public string ID { 
			// Builds the key from the entity's ID text in upper case, so an ID whose text is
			// "ab12" is exposed as "AB12".
			get { return _info.ID.ToString().ToUpper (); } 
		}

		[Export ("smallImage")]
		public AppKit.NSImage SmallImage { 
			// Converts the entity's image with the ToNSImage extension on every read.
			get { return _info.SmallImage.ToNSImage(); } 
		}
		#endregion
	}

	/// <summary>
	/// Applies the same wrapper pattern to HandbookTemplate. Every exported key here has a setter
	/// and an entry in the switch, so none of them notifies automatically.
	/// </summary>
	public class HandbookTemplateModel: NSObject {
		private HandbookTemplate _info;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Supplies a blank template when the runtime creates the peer from native code.
		/// </summary>
		public HandbookTemplateModel(IntPtr handle) : base(handle)
        {
            _info = new HandbookTemplate();
        }

		public HandbookTemplateModel(HandbookTemplate handbookTemplate)
        {
            _info = handbookTemplate;
        }

		protected void OnPropertyChanged(string name) {
			var handler = PropertyChanged;
			if (handler != null)
				handler (this, new PropertyChangedEventArgs(name));
		}

		#region IHandbookTemplate

		[Export ("data")]
		public string Data { 
			get { 
				if(_info == null) {
					return default(string);
				}
				if(_info.Data == null) {
					return string.Empty;
				}
				return _info.Data; 
			} 
			set { 
				if (_info.Data != value) {
					WillChangeValue ("data"); 
					_info.Data = value; 
					DidChangeValue ("data");
					OnPropertyChanged("Data"); 
				} 
			}
		}

		/// <summary>
		/// The exported key is "iD", not "id", so bindings and observers must use that exact
		/// spelling.
		/// </summary>
		[Export ("iD")]
		public string ID { 
			get { 
				if(_info == null) {
					return default(string);
				}
				// Unlike the group model, ID here is a string field, so a null ID becomes "" in
				// the same way as the other text fields.
				if(_info.ID == null) {
					return string.Empty;
				}
				return _info.ID; 
			} 
			set { 
				if (_info.ID != value) {
					WillChangeValue ("iD"); 
					_info.ID = value; 
					DidChangeValue ("iD");
					OnPropertyChanged("ID"); 
				} 
			}
		}

		[Export ("name")]
		public string Name { 
			get { 
				if(_info == null) {
					return default(string);
				}
				if(_info.Name == null) {
					return string.Empty;
				}
				return _info.Name; 
			} 
			set { 
				if (_info.Name != value) {
					WillChangeValue ("name"); 
					_info.Name = value; 
					DidChangeValue ("name");
					OnPropertyChanged("Name"); 
				} 
			}
		}

		[Export ("sortPriority")]
		public int SortPriority { 
			get { 
				if(_info == null) {
					// Returns 0 when no template is wrapped, so it cannot be told apart from a
					// real priority of 0.
					return default(int);
				}
				return _info.SortPriority; 
			} 
			set { 
				// Notifications fire only when the priority actually changes. Setting 5 twice
				// notifies once.
				if (_info.SortPriority != value) {
					WillChangeValue ("sortPriority"); 
					_info.SortPriority = value; 
					DidChangeValue ("sortPriority");
					OnPropertyChanged("SortPriority"); 
				} 
			}
		}

		/// <summary>
		/// Covers all four exported keys and their C# names; every other key returns true.
		/// </summary>
		[Export ("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key) {
			var AutomaticallyChangeNotifier= new string[] { };
			if ((AutomaticallyChangeNotifier != null) && AutomaticallyChangeNotifier.Contains (key))
				return false;
			switch (key) {
			case "Data":
				return false;
			case "ID":
				return false;
			case "Name":
				return false;
			case "SortPriority":
				return false;
			case "data":
				return false;
			case "iD":
				return false;
			case "name":
				return false;
			case "sortPriority":
				return false;
			}
			return true;
		}
		#endregion
	}
}
