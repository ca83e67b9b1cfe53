/*
 * Exposes fields of the object held in c776a41b8682456bb5342249892ced939 as Objective-C key-value
 * properties, so AppKit bindings and observers can read and edit them by the key in each Export
 * attribute. Each getter first checks that the wrapped object exists. If it is missing, string
 * getters return null, int getters return 0 and bool getters return false. If it exists, a null
 * string field comes back as an empty string, so callers can tell "no object" from "no value".
 * Each setter writes through to the wrapped object only when the value differs, then raises two
 * notifications: Cocoa KVO under the exported key and OnPropertyChanged under the C# property
 * name. Some properties have only a getter, so nothing in this file announces changes to them.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using System.Runtime.CompilerServices;

namespace Client.Scaffolds
{
	public partial class ConnectionModel : NSObject
	{
		/// <summary>
		/// Traced example: with no wrapped object, reading personalConnectionID yields null; with
		/// an object whose PersonalConnectionID is null, it yields ""; with "abc" stored, it yields
		/// "abc".
		/// </summary>
		[Export("personalConnectionID")]
		public string PersonalConnectionID 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.PersonalConnectionID == null ? string.Empty : c776a41b8682456bb5342249892ced939.PersonalConnectionID;
			}
			// Setters read the wrapped object without checking for null, so it must be assigned
			// before any value is written through this property or any other setter here.
			set
			{
				// The string comparison is by value, so assigning an equal string sends no
				// notification. Setting "" over a stored null counts as a change and notifies,
				// even though the getter already returned "" for both.
				if (c776a41b8682456bb5342249892ced939.PersonalConnectionID != value)
				{
					// WillChangeValue must come before the assignment and DidChangeValue after it,
					// so KVO observers see the old value and then the new one. Its key must match
					// the Export name exactly, or observers bound to that key never hear of the
					// change.
					WillChangeValue("personalConnectionID");
					c776a41b8682456bb5342249892ced939.PersonalConnectionID = value;
					DidChangeValue("personalConnectionID");
					// This second notification uses the C# name, not the exported key, for
					// listeners that go through OnPropertyChanged rather than KVO.
					this.OnPropertyChanged("PersonalConnectionID");
				}
			}
		}

		/// <summary>
		/// Returns 0 when there is no wrapped object, so a stored port of 0 and a missing object
		/// look the same to callers.
		/// </summary>
		[Export("pingConnectionScanPort")]
		public int PingConnectionScanPort 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return 0;
				}

				return c776a41b8682456bb5342249892ced939.PingConnectionScanPort;
			}
			set
			{
				// Int comparison is plain equality: writing 22 over a stored 22 raises no
				// notification.
				if (c776a41b8682456bb5342249892ced939.PingConnectionScanPort != value)
				{
					WillChangeValue("pingConnectionScanPort");
					c776a41b8682456bb5342249892ced939.PingConnectionScanPort = value;
					DidChangeValue("pingConnectionScanPort");
					this.OnPropertyChanged("PingConnectionScanPort");
				}
			}
		}

		/// <summary>
		/// Read-only: with no setter here, no KVO or OnPropertyChanged event is raised from this
		/// class when the underlying label changes, so bound views may keep showing the old value.
		/// </summary>
		[Export("portLabel")]
		public string PortLabel 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.PortLabel == null ? string.Empty : c776a41b8682456bb5342249892ced939.PortLabel;
			}
		}

		/// <summary>
		/// Same null and empty rules as the other string properties: null without a wrapped object,
		/// "" when the stored ID is null.
		/// </summary>
		[Export("privateKeyConnectionID")]
		public string PrivateKeyConnectionID 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.PrivateKeyConnectionID == null ? string.Empty : c776a41b8682456bb5342249892ced939.PrivateKeyConnectionID;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.PrivateKeyConnectionID != value)
				{
					WillChangeValue("privateKeyConnectionID");
					c776a41b8682456bb5342249892ced939.PrivateKeyConnectionID = value;
					DidChangeValue("privateKeyConnectionID");
					this.OnPropertyChanged("PrivateKeyConnectionID");
				}
			}
		}

		/// <summary>
		/// The search string is passed to the wrapped object unchanged; no trimming or case change
		/// happens here.
		/// </summary>
		[Export("privateKeySearchString")]
		public string PrivateKeySearchString 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.PrivateKeySearchString == null ? string.Empty : c776a41b8682456bb5342249892ced939.PrivateKeySearchString;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.PrivateKeySearchString != value)
				{
					WillChangeValue("privateKeySearchString");
					c776a41b8682456bb5342249892ced939.PrivateKeySearchString = value;
					DidChangeValue("privateKeySearchString");
					this.OnPropertyChanged("PrivateKeySearchString");
				}
			}
		}

		/// <summary>
		/// Returns false both when there is no wrapped object and when the stored flag is false.
		/// </summary>
		[Export("promptCredentials")]
		public bool PromptCredentials 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.PromptCredentials;
			}
			set
			{
				// Writing false while the stored flag is already false sends no notification.
				if (c776a41b8682456bb5342249892ced939.PromptCredentials != value)
				{
					WillChangeValue("promptCredentials");
					c776a41b8682456bb5342249892ced939.PromptCredentials = value;
					DidChangeValue("promptCredentials");
					this.OnPropertyChanged("PromptCredentials");
				}
			}
		}

		/// <summary>
		/// Uses the same change-then-notify sequence as the other setters, keyed as
		/// promptOnConnectionCredentialConnectionID for KVO.
		/// </summary>
		[Export("promptOnConnectionCredentialConnectionID")]
		public string PromptOnConnectionCredentialConnectionID 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.PromptOnConnectionCredentialConnectionID == null ? string.Empty : c776a41b8682456bb5342249892ced939.PromptOnConnectionCredentialConnectionID;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.PromptOnConnectionCredentialConnectionID != value)
				{
					WillChangeValue("promptOnConnectionCredentialConnectionID");
					c776a41b8682456bb5342249892ced939.PromptOnConnectionCredentialConnectionID = value;
					DidChangeValue("promptOnConnectionCredentialConnectionID");
					this.OnPropertyChanged("PromptOnConnectionCredentialConnectionID");
				}
			}
		}

		/// <summary>
		/// The value is stored as given; nothing here checks or parses it.
		/// </summary>
		[Export("quickConnectValue")]
		public string QuickConnectValue 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.QuickConnectValue == null ? string.Empty : c776a41b8682456bb5342249892ced939.QuickConnectValue;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.QuickConnectValue != value)
				{
					WillChangeValue("quickConnectValue");
					c776a41b8682456bb5342249892ced939.QuickConnectValue = value;
					DidChangeValue("quickConnectValue");
					this.OnPropertyChanged("QuickConnectValue");
				}
			}
		}

		/// <summary>
		/// The exported key is rDPFileName, with a lowercase r and uppercase DP. Bindings and the
		/// WillChangeValue and DidChangeValue calls below must use that exact spelling.
		/// </summary>
		[Export("rDPFileName")]
		public string RDPFileName 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.RDPFileName == null ? string.Empty : c776a41b8682456bb5342249892ced939.RDPFileName;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.RDPFileName != value)
				{
					WillChangeValue("rDPFileName");
					c776a41b8682456bb5342249892ced939.RDPFileName = value;
					DidChangeValue("rDPFileName");
					this.OnPropertyChanged("RDPFileName");
				}
			}
		}

		/// <summary>
		/// Read-only; returns 0 when there is no wrapped object, and changes to the stored height
		/// are not announced from here.
		/// </summary>
		[Export("rdpScreenHeight")]
		public int RdpScreenHeight 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return 0;
				}

				return c776a41b8682456bb5342249892ced939.RdpScreenHeight;
			}
		}

		/// <summary>
		/// Paired with RdpScreenHeight and handled the same way: getter only, 0 when there is no
		/// wrapped object.
		/// </summary>
		[Export("rdpScreenWidth")]
		public int RdpScreenWidth 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return 0;
				}

				return c776a41b8682456bb5342249892ced939.RdpScreenWidth;
			}
		}

		/// <summary>
		/// Getter only; a null stored name is returned as "".
		/// </summary>
		[Export("remoteAppName")]
		public string RemoteAppName 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.RemoteAppName == null ? string.Empty : c776a41b8682456bb5342249892ced939.RemoteAppName;
			}
		}

		/// <summary>
		/// Settable, unlike RepositoryName below. Writing a new ID notifies only repositoryID and
		/// RepositoryID, not repositoryName, so a bound name field is not told to refresh by this
		/// setter.
		/// </summary>
		[Export("repositoryID")]
		public string RepositoryID 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.RepositoryID == null ? string.Empty : c776a41b8682456bb5342249892ced939.RepositoryID;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.RepositoryID != value)
				{
					WillChangeValue("repositoryID");
					c776a41b8682456bb5342249892ced939.RepositoryID = value;
					DidChangeValue("repositoryID");
					this.OnPropertyChanged("RepositoryID");
				}
			}
		}

		/// <summary>
		/// Getter only; it gives a name alongside RepositoryID, but no event is raised for it here.
		/// </summary>
		[Export("repositoryName")]
		public string RepositoryName 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.RepositoryName == null ? string.Empty : c776a41b8682456bb5342249892ced939.RepositoryName;
			}
		}

		/// <summary>
		/// Returns false when there is no wrapped object, the same as an explicit false.
		/// </summary>
		[Export("securityGroupInherited")]
		public bool SecurityGroupInherited 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.SecurityGroupInherited;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.SecurityGroupInherited != value)
				{
					WillChangeValue("securityGroupInherited");
					c776a41b8682456bb5342249892ced939.SecurityGroupInherited = value;
					DidChangeValue("securityGroupInherited");
					this.OnPropertyChanged("SecurityGroupInherited");
				}
			}
		}

		/// <summary>
		/// Getter only, like SecurityGroupString below; changing SecurityGroupInherited through its
		/// setter does not notify either of these keys.
		/// </summary>
		[Export("securityGroupName")]
		public string SecurityGroupName 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.SecurityGroupName == null ? string.Empty : c776a41b8682456bb5342249892ced939.SecurityGroupName;
			}
		}

		/// <summary>
		/// Getter only; null maps to "" only when a wrapped object exists.
		/// </summary>
		[Export("securityGroupString")]
		public string SecurityGroupString 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.SecurityGroupString == null ? string.Empty : c776a41b8682456bb5342249892ced939.SecurityGroupString;
			}
		}

		/// <summary>
		/// Getter only; the label is passed through from the wrapped object, with null turned into
		/// "".
		/// </summary>
		[Export("serialNumberLabel")]
		public string SerialNumberLabel 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.SerialNumberLabel == null ? string.Empty : c776a41b8682456bb5342249892ced939.SerialNumberLabel;
			}
		}

		/// <summary>
		/// Getter only, with the same null and empty mapping as the other label properties.
		/// </summary>
		[Export("serverFeatureRoleLabel")]
		public string ServerFeatureRoleLabel 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.ServerFeatureRoleLabel == null ? string.Empty : c776a41b8682456bb5342249892ced939.ServerFeatureRoleLabel;
			}
		}

		/// <summary>
		/// Bool setter follows the common pattern: compare, KVO will/did around the write, then
		/// OnPropertyChanged.
		/// </summary>
		[Export("sharedTemplate")]
		public bool SharedTemplate 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.SharedTemplate;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.SharedTemplate != value)
				{
					WillChangeValue("sharedTemplate");
					c776a41b8682456bb5342249892ced939.SharedTemplate = value;
					DidChangeValue("sharedTemplate");
					this.OnPropertyChanged("SharedTemplate");
				}
			}
		}

		/// <summary>
		/// The directory string is stored as given; nothing here checks that the path exists.
		/// </summary>
		[Export("shellWorkingDirectory")]
		public string ShellWorkingDirectory 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.ShellWorkingDirectory == null ? string.Empty : c776a41b8682456bb5342249892ced939.ShellWorkingDirectory;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.ShellWorkingDirectory != value)
				{
					WillChangeValue("shellWorkingDirectory");
					c776a41b8682456bb5342249892ced939.ShellWorkingDirectory = value;
					DidChangeValue("shellWorkingDirectory");
					this.OnPropertyChanged("ShellWorkingDirectory");
				}
			}
		}

		/// <summary>
		/// Returns false without a wrapped object; the setter sends notifications only when the
		/// flag actually flips.
		/// </summary>
		[Export("showFooterEmbedded")]
		public bool ShowFooterEmbedded 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.ShowFooterEmbedded;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.ShowFooterEmbedded != value)
				{
					WillChangeValue("showFooterEmbedded");
					c776a41b8682456bb5342249892ced939.ShowFooterEmbedded = value;
					DidChangeValue("showFooterEmbedded");
					this.OnPropertyChanged("ShowFooterEmbedded");
				}
			}
		}

		/// <summary>
		/// Same bool pattern; setting true twice notifies once.
		/// </summary>
		[Export("showInTrayIcon")]
		public bool ShowInTrayIcon 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.ShowInTrayIcon;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.ShowInTrayIcon != value)
				{
					WillChangeValue("showInTrayIcon");
					c776a41b8682456bb5342249892ced939.ShowInTrayIcon = value;
					DidChangeValue("showInTrayIcon");
					this.OnPropertyChanged("ShowInTrayIcon");
				}
			}
		}

		/// <summary>
		/// An int with 0 as the fallback when there is no wrapped object. Example: setting 5 over a
		/// stored 3 sends both notifications, while setting 3 again sends none.
		/// </summary>
		[Export("sortPriority")]
		public int SortPriority 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return 0;
				}

				return c776a41b8682456bb5342249892ced939.SortPriority;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.SortPriority != value)
				{
					WillChangeValue("sortPriority");
					c776a41b8682456bb5342249892ced939.SortPriority = value;
					DidChangeValue("sortPriority");
					this.OnPropertyChanged("SortPriority");
				}
			}
		}

		/// <summary>
		/// The exported key is span, the lowercase form of the C# name, which is also the key the
		/// setter notifies.
		/// </summary>
		[Export("span")]
		public bool Span 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return false;
				}

				return c776a41b8682456bb5342249892ced939.Span;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.Span != value)
				{
					WillChangeValue("span");
					c776a41b8682456bb5342249892ced939.Span = value;
					DidChangeValue("span");
					this.OnPropertyChanged("Span");
				}
			}
		}

		/// <summary>
		/// Getter and setter follow the common string rules; the stamp is stored unchanged.
		/// </summary>
		[Export("stamp")]
		public string Stamp 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.Stamp == null ? string.Empty : c776a41b8682456bb5342249892ced939.Stamp;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.Stamp != value)
				{
					WillChangeValue("stamp");
					c776a41b8682456bb5342249892ced939.Stamp = value;
					DidChangeValue("stamp");
					this.OnPropertyChanged("Stamp");
				}
			}
		}

		/// <summary>
		/// Changing Status notifies only status and Status. StatusText below is getter-only and
		/// gets no notification from this setter.
		/// </summary>
		[Export("status")]
		public string Status 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.Status == null ? string.Empty : c776a41b8682456bb5342249892ced939.Status;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.Status != value)
				{
					WillChangeValue("status");
					c776a41b8682456bb5342249892ced939.Status = value;
					DidChangeValue("status");
					this.OnPropertyChanged("Status");
				}
			}
		}

		/// <summary>
		/// Same string pattern; a null write over an empty stored value counts as a change and
		/// notifies.
		/// </summary>
		[Export("statusLockedBy")]
		public string StatusLockedBy 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.StatusLockedBy == null ? string.Empty : c776a41b8682456bb5342249892ced939.StatusLockedBy;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.StatusLockedBy != value)
				{
					WillChangeValue("statusLockedBy");
					c776a41b8682456bb5342249892ced939.StatusLockedBy = value;
					DidChangeValue("statusLockedBy");
					this.OnPropertyChanged("StatusLockedBy");
				}
			}
		}

		/// <summary>
		/// Settable separately from Status; each setter notifies only its own key.
		/// </summary>
		[Export("statusMessage")]
		public string StatusMessage 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.StatusMessage == null ? string.Empty : c776a41b8682456bb5342249892ced939.StatusMessage;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.StatusMessage != value)
				{
					WillChangeValue("statusMessage");
					c776a41b8682456bb5342249892ced939.StatusMessage = value;
					DidChangeValue("statusMessage");
					this.OnPropertyChanged("StatusMessage");
				}
			}
		}

		/// <summary>
		/// Getter only: null without a wrapped object, "" when the stored text is null.
		/// </summary>
		[Export("statusText")]
		public string StatusText 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.StatusText == null ? string.Empty : c776a41b8682456bb5342249892ced939.StatusText;
			}
		}

		/// <summary>
		/// Returns 0 without a wrapped object, so callers cannot tell that case from a stored mode
		/// of 0.
		/// </summary>
		[Export("subMode")]
		public int SubMode 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return 0;
				}

				return c776a41b8682456bb5342249892ced939.SubMode;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.SubMode != value)
				{
					WillChangeValue("subMode");
					c776a41b8682456bb5342249892ced939.SubMode = value;
					DidChangeValue("subMode");
					this.OnPropertyChanged("SubMode");
				}
			}
		}

		/// <summary>
		/// Getter only; "" when the stored name is null.
		/// </summary>
		[Export("svgName")]
		public string SvgName 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.SvgName == null ? string.Empty : c776a41b8682456bb5342249892ced939.SvgName;
			}
		}

		/// <summary>
		/// ID and name are set by separate setters (see SwitchDataSourceName), and each announces
		/// only its own key, so callers that change both must set both.
		/// </summary>
		[Export("switchDataSourceID")]
		public string SwitchDataSourceID 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.SwitchDataSourceID == null ? string.Empty : c776a41b8682456bb5342249892ced939.SwitchDataSourceID;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.SwitchDataSourceID != value)
				{
					WillChangeValue("switchDataSourceID");
					c776a41b8682456bb5342249892ced939.SwitchDataSourceID = value;
					DidChangeValue("switchDataSourceID");
					this.OnPropertyChanged("SwitchDataSourceID");
				}
			}
		}

		/// <summary>
		/// Writing a new name does not touch or notify SwitchDataSourceID.
		/// </summary>
		[Export("switchDataSourceName")]
		public string SwitchDataSourceName 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.SwitchDataSourceName == null ? string.Empty : c776a41b8682456bb5342249892ced939.SwitchDataSourceName;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.SwitchDataSourceName != value)
				{
					WillChangeValue("switchDataSourceName");
					c776a41b8682456bb5342249892ced939.SwitchDataSourceName = value;
					DidChangeValue("switchDataSourceName");
					this.OnPropertyChanged("SwitchDataSourceName");
				}
			}
		}

		/// <summary>
		/// One of four independent Switch repository values; this one stores the folder string as
		/// given.
		/// </summary>
		[Export("switchRepositoryFolder")]
		public string SwitchRepositoryFolder 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.SwitchRepositoryFolder == null ? string.Empty : c776a41b8682456bb5342249892ced939.SwitchRepositoryFolder;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.SwitchRepositoryFolder != value)
				{
					WillChangeValue("switchRepositoryFolder");
					c776a41b8682456bb5342249892ced939.SwitchRepositoryFolder = value;
					DidChangeValue("switchRepositoryFolder");
					this.OnPropertyChanged("SwitchRepositoryFolder");
				}
			}
		}

		/// <summary>
		/// Setting the ID does not update or notify SwitchRepositoryName or SwitchRepositoryFolder.
		/// </summary>
		[Export("switchRepositoryID")]
		public string SwitchRepositoryID 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.SwitchRepositoryID == null ? string.Empty : c776a41b8682456bb5342249892ced939.SwitchRepositoryID;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.SwitchRepositoryID != value)
				{
					WillChangeValue("switchRepositoryID");
					c776a41b8682456bb5342249892ced939.SwitchRepositoryID = value;
					DidChangeValue("switchRepositoryID");
					this.OnPropertyChanged("SwitchRepositoryID");
				}
			}
		}

		/// <summary>
		/// The name is stored and announced on its own, with the same compare-then-notify steps as
		/// the other setters.
		/// </summary>
		[Export("switchRepositoryName")]
		public string SwitchRepositoryName 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.SwitchRepositoryName == null ? string.Empty : c776a41b8682456bb5342249892ced939.SwitchRepositoryName;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.SwitchRepositoryName != value)
				{
					WillChangeValue("switchRepositoryName");
					c776a41b8682456bb5342249892ced939.SwitchRepositoryName = value;
					DidChangeValue("switchRepositoryName");
					this.OnPropertyChanged("SwitchRepositoryName");
				}
			}
		}

		/// <summary>
		/// Example: with no wrapped object the getter returns null; once one is attached and its
		/// TabTitle is null, it returns "", so a bound tab label shows empty text rather than
		/// nothing.
		/// </summary>
		[Export("tabTitle")]
		public string TabTitle 
		{ 
			get 
			{
				if (c776a41b8682456bb5342249892ced939 == null)
				{
					return null;
				}

				return c776a41b8682456bb5342249892ced939.TabTitle == null ? string.Empty : c776a41b8682456bb5342249892ced939.TabTitle;
			}
			// Assigning the same title again raises no KVO or OnPropertyChanged event, so views
			// refresh only on a real change.
			set
			{
				if (c776a41b8682456bb5342249892ced939.TabTitle != value)
				{
					WillChangeValue("tabTitle");
					c776a41b8682456bb5342249892ced939.TabTitle = value;
					DidChangeValue("tabTitle");
					this.OnPropertyChanged("TabTitle");
				}
			}
		}
    }
}
