/*
 * Wraps a RemoteTaskAction business object so Cocoa bindings can read and edit it through
 * key-value coding. Each exported string property reads through to the wrapped object and turns a
 * null field into an empty string. When a value changes, the property sends manual KVO
 * notifications and also raises PropertyChanged under a name with a "Wrapper" suffix. Automatic
 * KVO is switched off for these keys, so observers get only the manual notifications. The action
 * type is shown as an EnumValueModel chosen from a cached list of RemoteTaskActionType values, and
 * setting it maps back to the enum.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using AppKit;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public class RemoteTaskActionModel : NSObject
    {
        /// <summary>
        /// Every property reads and writes this object directly, and getters return null when it is
        /// null.
        /// </summary>
        private RemoteTaskAction remoteTaskAction;
        private static readonly string[] unSupportedKeys;
        private NSArray availableActionTypesArray;

        /// <summary>
        /// Builds an empty RemoteTaskAction so the getters have an object to read when the model is
        /// created from a native handle.
        /// </summary>
        public RemoteTaskActionModel(IntPtr handle) : base(handle)
        {
            remoteTaskAction = new RemoteTaskAction();
        }

        /// <summary>
        /// Keeps the caller's instance rather than a copy, so edits made through the model show up
        /// in the caller's object.
        /// </summary>
        public RemoteTaskActionModel(RemoteTaskAction remoteTaskAction)
        {
            this.remoteTaskAction = remoteTaskAction;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers pass the "Wrapper" names rather than the KVO keys, so .NET listeners and Cocoa
        /// observers use different names for the same change.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        [Export("arguments")]
        public string Arguments
        {
            get
            {
                // A missing wrapped object gives null, while a missing field gives an empty string
                // that bound text controls can show.
                if (this.remoteTaskAction == null)
                {
                    return null;
                }

                if (this.remoteTaskAction.Arguments == null)
                {
                    return string.Empty;
                }

                return this.remoteTaskAction.Arguments;
            }
            set
            {
                // Skipping equal values avoids notifications for no-op writes; the Will/Did pair
                // lets observers see both the old and the new value.
                if (this.remoteTaskAction.Arguments != value)
                {
                    this.WillChangeValue("arguments");
                    this.remoteTaskAction.Arguments = value;
                    this.DidChangeValue("arguments");
                    this.OnPropertyChanged("argumentsWrapper");
                }
            }
        }

        [Export("id")]
        public string Id
        {
            // Uses the same null handling and notification order as Arguments, under the key "id".
            get
            {
                if (this.remoteTaskAction == null)
                {
                    return null;
                }

                if (this.remoteTaskAction.Id == null)
                {
                    return string.Empty;
                }

                return this.remoteTaskAction.Id;
            }
            set
            {
                if (this.remoteTaskAction.Id != value)
                {
                    this.WillChangeValue("id");
                    this.remoteTaskAction.Id = value;
                    this.DidChangeValue("id");
                    this.OnPropertyChanged("idWrapper");
                }
            }
        }

        [Export("path")]
        public string Path
        {
            // Uses the same read-through pattern as Arguments, under the key "path".
            get
            {
                if (this.remoteTaskAction == null)
                {
                    return null;
                }

                if (this.remoteTaskAction.Path == null)
                {
                    return string.Empty;
                }

                return this.remoteTaskAction.Path;
            }
            set
            {
                if (this.remoteTaskAction.Path != value)
                {
                    this.WillChangeValue("path");
                    this.remoteTaskAction.Path = value;
                    this.DidChangeValue("path");
                    this.OnPropertyChanged("pathWrapper");
                }
            }
        }

        [Export("workingDirectory")]
        public string WorkingDirectory
        {
            // Uses the same read-through pattern as Arguments, under the key "workingDirectory".
            get
            {
                if (this.remoteTaskAction == null)
                {
                    return null;
                }

                if (this.remoteTaskAction.WorkingDirectory == null)
                {
                    return string.Empty;
                }

                return this.remoteTaskAction.WorkingDirectory;
            }
            set
            {
                if (this.remoteTaskAction.WorkingDirectory != value)
                {
                    this.WillChangeValue("workingDirectory");
                    this.remoteTaskAction.WorkingDirectory = value;
                    this.DidChangeValue("workingDirectory");
                    this.OnPropertyChanged("workingDirectoryWrapper");
                }
            }
        }
        
        
        /// <summary>
        /// Each setter calls WillChangeValue and DidChangeValue itself, so returning false for
        /// these five keys stops Cocoa from sending a second, automatic notification for each
        /// change.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
			// Keys in unSupportedKeys also get no automatic notification, but only when that array
			// has been set.
			if (unSupportedKeys != null)
			{
				if (unSupportedKeys.Contains(key))
				{
					return false;
				}
			}

			if (key == "arguments" || key == "id" || key == "path" || key == "workingDirectory" || key == "actionType")
			{
				return false;
			}

			return true;
        }

        [Export("actionLabel")]
        public string ActionLabel
        {
            get
            {
                // The label is the same localized text whatever the action's Type is.
                return Daldevel.RemoteDesktopManager.Properties.UIResources.lblStartAProgramOrScript;
            }
        }

        [Export("actionType")]
        public Client.Scaffolds.EnumValueModel ActionType
        {
            get
            {
                if (this.remoteTaskAction == null)
                {
                    return null;
                }

                // Finds the list entry whose integer Value equals the enum's integer; if Type
                // casts to 2, the entry with Value 2 is returned, and if no entry matches, null is
                // returned.
                return NSArray.FromArray<EnumValueModel>(this.AvailableActionTypes).FirstOrDefault(ExistActionType);
            }
            set
            {
                // Unlike the string setters, this one does not compare values first, so every
                // assignment notifies observers.
                this.WillChangeValue("actionType");
                
                {
                    // A null value or an undefined number, such as 99, falls back to Executable.
                    if (value == null || !Enum.IsDefined(typeof(RemoteTaskActionType), value.Value))
                    {
                        this.remoteTaskAction.Type = RemoteTaskActionType.Executable;
                    }
                    else
                    {
                        this.remoteTaskAction.Type = (RemoteTaskActionType)value.Value;
                    }
                }
                
                this.DidChangeValue("actionType");
            }
        }

        [Export("availableActionTypes")]
        public NSArray AvailableActionTypes
        {
            get
            {
                if (this.availableActionTypesArray == null)
                {
                    // The list is built on the first read, and the same array is returned on later
                    // reads.
                    this.availableActionTypesArray = UIHelper.GetEnumValues<RemoteTaskActionType>(null);
                }
                return this.availableActionTypesArray;
            }
        }
        /// <summary>
        /// Returns the wrapped instance itself, so it reflects every edit made through this model.
        /// </summary>
        public RemoteTaskAction RemoteTaskAction
        {
            get
            {
                return remoteTaskAction;
            }
        }

        #region Private Methods

        /// <summary>
        /// Serves as the FirstOrDefault predicate in ActionType, matching entries by integer value
        /// rather than by reference.
        /// </summary>
        private bool ExistActionType(EnumValueModel e)
        {
            return e.Value == (int)remoteTaskAction.Type;
        }

        #endregion
    }
}
