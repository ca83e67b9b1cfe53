/*
 * Wraps a RemoteTaskRegistrationInfo so Cocoa bindings can read and edit its author, date and
 * description through key-value coding. Each real change raises both KVO notifications and .NET
 * PropertyChanged. CreationDate is a read-only view that parses the stored Date string again on
 * every read and reformats it for display.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Scaffolds
{
    /// <summary>
    /// Registered with the Objective-C runtime under its C# class name; Preserve keeps all members
    /// through linking.
    /// </summary>
    [Register(nameof(RemoteTaskRegistrationInfoModel)), Preserve(AllMembers = true)]
    public class RemoteTaskRegistrationInfoModel : NSObject
    {
        private PropertyChangedEventHandler _propertyChanged;

        RemoteTaskRegistrationInfo m_RemoteTaskRegistrationInfo;
        public RemoteTaskRegistrationInfo RemoteTaskRegistrationInfo => m_RemoteTaskRegistrationInfo;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string name) => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        //Registered Task
        [Export("author")]
        public string Author
        {
            get
            {
                // With no wrapped object the getter yields null; a null Author on the wrapped
                // object is shown as an empty string.
                return this.m_RemoteTaskRegistrationInfo == null
                    ? null
                    : (this.m_RemoteTaskRegistrationInfo.Author == null ? string.Empty : this.m_RemoteTaskRegistrationInfo.Author);
            }
            set
            {
                // The comparison dereferences the wrapped object, so a setter call requires one.
                // Only a change notifies, KVO first, then PropertyChanged.
                if (this.m_RemoteTaskRegistrationInfo.Author != value)
                {
                    WillChangeValue("author");
                    this.m_RemoteTaskRegistrationInfo.Author = value;
                    DidChangeValue("author");
                    OnPropertyChanged("Author");
                }
            }
        }

        [Export("date")]
        public string Date
        {
            get
            {
                return this.m_RemoteTaskRegistrationInfo == null
                    ? null
                    : (this.m_RemoteTaskRegistrationInfo.Date == null ? string.Empty : this.m_RemoteTaskRegistrationInfo.Date);
            }
            set
            {
                if (this.m_RemoteTaskRegistrationInfo.Date != value)
                {
                    WillChangeValue("date");
                    this.m_RemoteTaskRegistrationInfo.Date = value;
                    DidChangeValue("date");
                    OnPropertyChanged("Date");
                }
            }
        }

        /// <summary>
        /// Exported under the KVO key "description" while the C# name is longer; PropertyChanged
        /// listeners receive the C# name and KVO observers receive the exported key.
        /// </summary>
        [Export("description")]
        public string RemoteTaskRegistrationInfoDescription
        {
            get
            {
                return this.m_RemoteTaskRegistrationInfo == null
                    ? null
                    : (this.m_RemoteTaskRegistrationInfo.Description == null ? string.Empty : this.m_RemoteTaskRegistrationInfo.Description);
            }
            set
            {
                if (this.m_RemoteTaskRegistrationInfo.Description != value)
                {
                    WillChangeValue("description");
                    this.m_RemoteTaskRegistrationInfo.Description = value;
                    DidChangeValue("description");
                    OnPropertyChanged("RemoteTaskRegistrationInfoDescription");
                }
            }
        }

        /// <summary>
        /// Turns off automatic KVO for author, date and description because their setters notify by
        /// hand; every other key, creationDate included, stays automatic.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            var keysNotTriggeredAutomatically = new string[] { };
            if (keysNotTriggeredAutomatically != null)
            {
                if (keysNotTriggeredAutomatically.Contains(key))
                {
                    return false;
                }
            }
            if (key == "author" || key == "date" || key == "description")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Computed again on every read. An empty Date gives an empty string; otherwise
        /// DateTime.Parse reads it with the current culture, throws FormatException if it cannot,
        /// and the result is formatted with the pattern FormatManager returns.
        /// </summary>
        [Export("creationDate")]
        public string CreationDate
        {
            get 
            {
                if(!string.IsNullOrEmpty(Date))
                {
                    var date = DateTime.Parse(Date);

                    return date.ToString(Daldevel.RemoteDesktopManager.Managers.FormatManager.GetDateTimeFormat(false, true));
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Native-handle constructor; it starts from an empty registration info so the setters have
        /// a target.
        /// </summary>
        public RemoteTaskRegistrationInfoModel(IntPtr handle) : base(handle)
        {
            this.m_RemoteTaskRegistrationInfo = new RemoteTaskRegistrationInfo();
        }

        /// <summary>
        /// Holds the passed instance by reference, so edits change it directly.
        /// </summary>
        public RemoteTaskRegistrationInfoModel(Daldevel.RemoteDesktopManager.Business.RemoteTaskRegistrationInfo remoteTaskRegistrationInfo)
        {
            this.m_RemoteTaskRegistrationInfo = remoteTaskRegistrationInfo;
        }
    }
}
