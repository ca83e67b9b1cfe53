using System;
using System.Timers;
using System.Linq;

using AppKit;
using Foundation;
using CoreGraphics;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;

using Daldevel.RemoteDesktopManager.Business.DataSources;

// @file MySQLConnectionDataSourceModel.cs @brief Cocoa Binding Model.
namespace Client.Scaffolds
{
	/// <summary>
	/// MySQL connection data source model.
	/// </summary>
	public partial class MySQLConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
	{
		/// <summary>
		/// Gets a value indicating whether this
		/// <see cref="T:Client.Scaffolds.MySQLConnectionDataSourceModel"/> username editable.
		/// </summary>
		/// <value><c>true</c> if username editable; otherwise, <c>false</c>.</value>
        [Export("userNameEditable")]
        public bool UserNameEditable
		{
			get
			{
                if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
                    return false;
				
				return this.c6d9326312e8a5e9e7858000a041ed4e0.UserNameEditable;
			}
			set
			{
                // Assigning an equal value posts no notification at all.
                if (this.c6d9326312e8a5e9e7858000a041ed4e0.UserNameEditable != value)
				{
                    // Automatic notification is off for this key, so the change is bracketed by
                    // hand; the Will call must come before the assignment and the Did call after
                    // it.
                    this.WillChangeValue("userNameEditable");
                    this.c6d9326312e8a5e9e7858000a041ed4e0.UserNameEditable = value;
                    this.DidChangeValue("userNameEditable");
                    // Notifies PropertyChanged listeners as well as Cocoa key-value observers.
                    this.OnPropertyChanged("userNameEditable");
				}
			}
		}
		/// <summary>
		/// Gets the version stamp.
		/// </summary>
		/// <value>The version stamp.</value>
        [Export("versionStamp")]
        public string VersionStamp
        {
            get
            {
                // With no data source this returns null, but a data source whose value is null
                // yields an empty string instead.
                if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
                    return null;
				
				return this.c6d9326312e8a5e9e7858000a041ed4e0.VersionStamp ?? string.Empty;
			}
			set
			{
                if (this.c6d9326312e8a5e9e7858000a041ed4e0.VersionStamp != value)
				{
                    this.WillChangeValue("versionStamp");
                    this.c6d9326312e8a5e9e7858000a041ed4e0.VersionStamp = value;
                    this.DidChangeValue("versionStamp");
                    this.OnPropertyChanged("versionStamp");
				}
			}
		}
		/// <summary>
		/// Gets the yubikey.
		/// </summary>
		/// <value>The yubikey.</value>
        [Export("yubikey")]
        public string Yubikey
        {
            get
            {
                if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
                    return null;
				
				return this.c6d9326312e8a5e9e7858000a041ed4e0.Yubikey ?? string.Empty;
			}
			set
			{
                if (this.c6d9326312e8a5e9e7858000a041ed4e0.Yubikey != value)
				{
                    this.WillChangeValue("yubikey");
                    this.c6d9326312e8a5e9e7858000a041ed4e0.Yubikey = value;
                    this.DidChangeValue("yubikey");
                    this.OnPropertyChanged("yubikey");
				}
			}
		}
		/// <summary>
		/// Automatically notifies observers for key.
		/// </summary>
		/// <returns><c>true</c>, if notifies observers for key, <c>false</c> otherwise.</returns>
		/// <param name="key">Key.</param>
        [Export("automaticallyNotifiesObserversForKey:")]
        static public bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// Keys in this collection also report false, so their setters must post their own
			// WillChangeValue/DidChangeValue pairs or observers hear nothing.
			if (c1d497cd77c2d240a42dbb1cc2805da05 != null)
			{
				if (c1d497cd77c2d240a42dbb1cc2805da05.Contains(key)) return false;
			}
				
			switch (key)
			{
				case "userNameEditable":
					return false;
				case "versionStamp":
					return false;
				case "yubikey":
					return false;
				default:
					// Any other key keeps Cocoa's automatic notification.
					return true;
			}
		}
		/// <summary>
		/// Gets the available offline modes.
		/// </summary>
		/// <value>The available offline modes.</value>
        [Export("availableOfflineModes")]
        public NSArray AvailableOfflineModes
		{
            // Built on first read and cached, so every later read returns the same array; only
            // ConnectionDisabled is offered.
            get => this.cbceb731d69c70fe7ba1338b763b1d415 ?? (this.cbceb731d69c70fe7ba1338b763b1d415 = UIHelper.GetEnumValues(new Daldevel.RemoteDesktopManager.OfflineMode[]
			{ 
			    Daldevel.RemoteDesktopManager.OfflineMode.ConnectionDisabled
			}));
		}
		/// <summary>
		/// Gets the available ping online methods.
		/// </summary>
		/// <value>The available ping online methods.</value>
        [Export("availablePingOnlineMethods")]
        public NSArray AvailablePingOnlineMethods
		{
            // Cached after the first read; offers only NoPing and PortBool.
            get => this.c5faa240064a2569fd7b02fab428c63aa ?? (this.c5faa240064a2569fd7b02fab428c63aa = UIHelper.GetEnumValues(new Daldevel.RemoteDesktopManager.PingOnlineMethod[]
			{ 
			    Daldevel.RemoteDesktopManager.PingOnlineMethod.NoPing, Daldevel.RemoteDesktopManager.PingOnlineMethod.PortBool
			}));
		}
		/// <summary>
		/// Gets the available session caching types.
		/// </summary>
		/// <value>The available session caching types.</value>
        [Export("availableSessionCachingTypes")]
        public NSArray AvailableSessionCachingTypes
		{
            // Cached after the first read; NoCache is the only choice.
            get => this.c4a27b16a7d12b9d4118f3113188da4bd ?? (this.c4a27b16a7d12b9d4118f3113188da4bd = UIHelper.GetEnumValues(new Daldevel.RemoteDesktopManager.SessionCachingType[]
			{ 
			    Daldevel.RemoteDesktopManager.SessionCachingType.NoCache
			}));
		}
		/// <summary>
		/// Gets the data source.
		/// </summary>
		/// <value>The data source.</value>
        public BaseConnectionDataSource DataSource
		{
			get { return this.c6d9326312e8a5e9e7858000a041ed4e0; }
		}
		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
        [Export ("id")]
        public string ID
        {
            get
            {
                // Upper-case text of the data source ID, so the same ID always gives the same
                // string regardless of how its text form is cased.
                return this.c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : this.c6d9326312e8a5e9e7858000a041ed4e0.ID.ToString().ToUpper();
            }
        }

        /// <summary>
        /// Gets the data source.
        /// </summary>
        /// <value>The data source.</value>
        public MySQLConnectionDataSource MySQLConnectionDataSource
        {
            get { return this.c6d9326312e8a5e9e7858000a041ed4e0; }
        }
    }
}
