/*
 * Holds one user's row in a security group rights list as a Cocoa object. FullName,
 * IsAdministrator, IsMember and UserName are exported under key names, and each setter wraps its
 * assignment in WillChangeValue and DidChangeValue so key-value observers and bindings see every
 * update. The other properties are plain and send no notifications.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public class SecurityGroupRightInfo : NSObject
	{
		public CustomSecurity CustomSecurity { get; set; }
		[Export("fullName")]
		public string FullName {
			get { return fullName; }
			set {
				WillChangeValue("fullName");
				fullName = value;
				DidChangeValue("fullName");
			}
		}
		string fullName;
		public string ID { get; set; }
		[Export("isAdministrator")]
		public bool IsAdministrator {
			get { return isAdministrator; }
			set {
				WillChangeValue("isAdministrator");
				isAdministrator = value;
				DidChangeValue("isAdministrator");
			}
		}
		bool isAdministrator;
		[Export("isMember")]
		public bool IsMember {
			get { return isMember; }
			set {
				WillChangeValue("isMember");
				isMember = value;
				DidChangeValue("isMember");
			}
		}
		bool isMember;
		public UserEntity UserEntity { get; set; }
		public Guid[] UserGroupInfos { get; set; }
		/// <summary>
		/// UserName is exported as "name", so observers and bindings must use that key, not the
		/// property name.
		/// </summary>
		[Export("name")]
		public string UserName {
			get { return userName; }
			set {
				WillChangeValue("name");
				userName = value;
				DidChangeValue("name");
			}
		}
		string userName;
	}
}
