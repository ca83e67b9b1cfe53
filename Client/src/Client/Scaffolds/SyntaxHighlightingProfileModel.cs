/*
 * Adapts a SyntaxHighlightingProfile to AppKit bindings through three exported string keys:
 * description, iD and name. Getters return null only when there is no profile, and return an empty
 * string when the field is null. Setters skip equal values, then send the KVO will/did pair and
 * PropertyChanged. Automatic KVO is turned off for those three keys, so the manual pair is their
 * only KVO notification.
 */
using System;
using System.Linq;

using ObjCRuntime;
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Client.Scaffolds
{
    /// <summary>
    /// Wraps one SyntaxHighlightingProfile for Cocoa bindings and .NET PropertyChanged listeners.
    /// </summary>
    public class SyntaxHighlightingProfileModel : NSObject
    {
        /// <summary>
        /// Raised once per changed iD or name, and twice for a description change.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Local copy keeps the null check and the call on the same delegate.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #region Constructors

        // Called when created from unmanaged code
        public SyntaxHighlightingProfileModel(NativeHandle handle) : base(handle)
        {
            this.syntaxHighlightingProfile = new SyntaxHighlightingProfile();
        }

        /// <summary>
        /// Refers to the profile the caller passed in, not a copy, so edits here are visible to
        /// every holder of that profile.
        /// </summary>
        protected SyntaxHighlightingProfile syntaxHighlightingProfile
        { get; set; }
        
        public SyntaxHighlightingProfileModel(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, SyntaxHighlightingProfile syntaxHighlightingProfile)
        {
            this.syntaxHighlightingProfile = syntaxHighlightingProfile;
            this.engine = engine;
        }
        
        #endregion
        /// <summary>
        /// Leaves the profile null. Getters then return null, and setters dereference null.
        /// </summary>
        protected SyntaxHighlightingProfileModel() { }
        /// <summary>
        /// Exported as description, which shadows NSObject's own description, so any logging or
        /// debugging of this object shows the profile text.
        /// </summary>
        [Export("description")]
        public string SyntaxHighlightingProfileDescription
        {
            get
            {
                if (syntaxHighlightingProfile == null)
                {
                    return null;
                }

                return this.syntaxHighlightingProfile.Description ?? string.Empty;
            }
            set
            {
                // Null and empty strings compare as different, so writing an empty string over a
                // null description still notifies, even though the getter already showed an empty
                // string.
                if (this.syntaxHighlightingProfile.Description != value)
                {
                    this.WillChangeValue("description");
                    this.syntaxHighlightingProfile.Description = value;
                    this.DidChangeValue("description");
                    // Listeners receive both the entity's name Description and this property's name.
                    this.OnPropertyChanged("Description");
                    this.OnPropertyChanged(nameof(this.SyntaxHighlightingProfileDescription));
                }
            }
        }
        /// <summary>
        /// The key is iD, the lower-camel form of ID, and it must match the case in the switch
        /// below.
        /// </summary>
        [Export("iD")]
        public string ID
        {
            get
            {
                if (syntaxHighlightingProfile == null)
                {
                    return null;
                }

                return this.syntaxHighlightingProfile.ID ?? string.Empty;
            }
            set
            {
                if (this.syntaxHighlightingProfile.ID != value)
                {
                    this.WillChangeValue("iD");
                    this.syntaxHighlightingProfile.ID = value;
                    this.DidChangeValue("iD");
                    this.OnPropertyChanged(nameof(this.ID));
                }
            }
        }
        [Export("name")]
        public string Name
        {
            get
            {
                if (syntaxHighlightingProfile == null)
                {
                    return null;
                }

                return this.syntaxHighlightingProfile.Name ?? string.Empty;
            }
            set
            {
                if (this.syntaxHighlightingProfile.Name != value)
                {
                    this.WillChangeValue("name");
                    this.syntaxHighlightingProfile.Name = value;
                    this.DidChangeValue("name");
                    this.OnPropertyChanged(nameof(this.Name));
                }
            }
        }
        static readonly string[] KeysIgnoringAutoNotification = new string[]{};

        /// <summary>
        /// Every settable key is notified by hand in its setter, so returning false avoids
        /// duplicate notifications.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if (KeysIgnoringAutoNotification != null
                && KeysIgnoringAutoNotification.Contains(key))
            {
                return false;
            }
            else
            {
                // Cases must match the Export strings exactly. Any other key, including unknown
                // ones, falls through to true.
                switch (key)
                {
                    case "description":
                    case "iD":
                    case "name":
                        return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Returns the wrapped profile itself, so edits made through it bypass all notifications.
        /// </summary>
        public SyntaxHighlightingProfile SyntaxHighlightingProfile
        {
            get { return syntaxHighlightingProfile; }
        }

        private readonly Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine;
    }
}
