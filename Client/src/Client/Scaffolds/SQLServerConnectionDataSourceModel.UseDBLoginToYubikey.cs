/*
 * Exposes settings of a backing object, held in one field, to Cocoa bindings as key-value-coded
 * properties. Each getter reads through that field with fallbacks when it is null. Each setter
 * writes through only on a real change, brackets the write with will/did-change notifications,
 * then raises an "UpdateState" property-changed event.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Scaffolds
{
    public partial class SQLServerConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
    {
		/// <summary>
		/// The exported key is the name bindings and key-value observing use, so renaming it
		/// detaches anything bound to the old key.
		/// </summary>
		[Export("useDBLogin")]
		public bool UseDBLogin
		{
			get
			{
				// With no backing object the flag reads as false.
				return (c06ed4042f4c1392e64e2e84dcedc2639 != null ? c06ed4042f4c1392e64e2e84dcedc2639.UseDBLogin : false);
			}
			set
			{
				// The setter reads the backing object without a null test, so that object must be
				// assigned before any property is set; the equality check keeps a repeated value
				// from notifying.
				if (c06ed4042f4c1392e64e2e84dcedc2639.UseDBLogin != value)
				{
					// WillChangeValue before the write and DidChangeValue after it, with the same
					// key, let observers see old and new values.
					WillChangeValue(NotifyProperties.UseDBLogin);
					c06ed4042f4c1392e64e2e84dcedc2639.UseDBLogin = value;
					DidChangeValue(NotifyProperties.UseDBLogin);
					// Every property raises this same event name rather than its own name.
					OnPropertyChanged("UpdateState");
				}
			}
		}
		[Export("user")]
		public String User
		{
			get
			{
				// No backing object gives null, a stored null user gives "", otherwise the stored
				// user; so a bound field shows blank for a missing user.
				return (c06ed4042f4c1392e64e2e84dcedc2639 != null ? (c06ed4042f4c1392e64e2e84dcedc2639.User != null ? c06ed4042f4c1392e64e2e84dcedc2639.User : String.Empty) : null);
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.User != value)
				{
					WillChangeValue(NotifyProperties.User);
					c06ed4042f4c1392e64e2e84dcedc2639.User = value;
					DidChangeValue(NotifyProperties.User);
					OnPropertyChanged("UpdateState");
				}
			}
		}
		[Export("userCancelled")]
		public bool UserCancelled
		{
			get
			{
				return (c06ed4042f4c1392e64e2e84dcedc2639 != null ? c06ed4042f4c1392e64e2e84dcedc2639.UserCancelled : false);
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.UserCancelled != value)
				{
					WillChangeValue(NotifyProperties.UserCancelled);
					c06ed4042f4c1392e64e2e84dcedc2639.UserCancelled = value;
					DidChangeValue(NotifyProperties.UserCancelled);
					OnPropertyChanged("UpdateState");
				}
			}
		}
		[Export("userNameEditable")]
		public bool UserNameEditable
		{
			get
			{
				return (c06ed4042f4c1392e64e2e84dcedc2639 != null ? c06ed4042f4c1392e64e2e84dcedc2639.UserNameEditable : false);
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.UserNameEditable != value)
				{
					WillChangeValue(NotifyProperties.UserNameEditable);
					c06ed4042f4c1392e64e2e84dcedc2639.UserNameEditable = value;
					DidChangeValue(NotifyProperties.UserNameEditable);
					OnPropertyChanged("UpdateState");
				}
			}
		}
		[Export("versionStamp")]
		public string VersionStamp
		{
			get
			{
				return (c06ed4042f4c1392e64e2e84dcedc2639 != null ? (c06ed4042f4c1392e64e2e84dcedc2639.VersionStamp != null ? c06ed4042f4c1392e64e2e84dcedc2639.VersionStamp : String.Empty) : null);
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.VersionStamp != value)
				{
					WillChangeValue(NotifyProperties.VersionStamp);
					c06ed4042f4c1392e64e2e84dcedc2639.VersionStamp = value;
					DidChangeValue(NotifyProperties.VersionStamp);
					OnPropertyChanged("UpdateState");
				}
			}
		}
		[Export("webAppPhysicalPath")]
		public string WebAppPhysicalPath
		{
			get
			{
				return (c06ed4042f4c1392e64e2e84dcedc2639 != null ? (c06ed4042f4c1392e64e2e84dcedc2639.WebAppPhysicalPath != null ? c06ed4042f4c1392e64e2e84dcedc2639.WebAppPhysicalPath : String.Empty) : null);
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.WebAppPhysicalPath != value)
				{
					WillChangeValue(NotifyProperties.WebAppPhysicalPath);
					c06ed4042f4c1392e64e2e84dcedc2639.WebAppPhysicalPath = value;
					DidChangeValue(NotifyProperties.WebAppPhysicalPath);
					OnPropertyChanged("UpdateState");
				}
			}
		}
		[Export("yubikey")]
		public String Yubikey
		{
			get
			{
				return (c06ed4042f4c1392e64e2e84dcedc2639 != null ? (c06ed4042f4c1392e64e2e84dcedc2639.Yubikey != null ? c06ed4042f4c1392e64e2e84dcedc2639.Yubikey : String.Empty) : null);
			}
			set
			{
				// The comparison uses the stored value, not the getter's result: a stored null
				// reads as "", yet setting "" still counts as a change and notifies.
				if (c06ed4042f4c1392e64e2e84dcedc2639.Yubikey != value)
				{
					WillChangeValue(NotifyProperties.Yubikey);
					c06ed4042f4c1392e64e2e84dcedc2639.Yubikey = value;
					DidChangeValue(NotifyProperties.Yubikey);
					OnPropertyChanged("UpdateState");
				}
			}
		}

    }
}
