/*
 * Exposes the fields of a wrapped AwsConnection to Cocoa key-value coding and bindings, each one
 * under an exported lowercase key. The string and boolean properties read through to the
 * connection. Their setters write only when the new value differs, wrap the write in
 * WillChangeValue and DidChangeValue, and then raise PropertyChanged with the same key.
 * AutomaticallyNotifiesObserversForKey returns false for those keys, so these manual calls are
 * what tell observers about a change. Two enum-backed setters take an EnumValueModel and store the
 * matching enum member, falling back to the default. The lists of choices for them come from two
 * lazily built arrays.
 */
using System;
using System.ComponentModel;
using System.Dynamic;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using CoreGraphics;
using AppKit;

using ObjCRuntime;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
	public partial class AwsConnectionModel : NSObject
	{
		#region Private Variables

		/// <summary>
		/// Backing object for every accessor. Getters tolerate null here, but setters dereference
		/// it without a check, so writing requires a non-null connection.
		/// </summary>
		private AwsConnection _awsConnection;
		/// <summary>
		/// Any key listed here makes AutomaticallyNotifiesObserversForKey return false before its
		/// switch is consulted. Only that method reads it.
		/// </summary>
		static readonly string[] automaticallyNotifiedObservers;
		/// <summary>
		/// Caches for the two Available properties, filled on first read and then reused for the
		/// life of the model.
		/// </summary>
		NSArray enumAmazonRegionEndpoint;
		NSArray enumAwsQuickConnectCredentialUsage;


		#endregion

		#region Constructors

		/// <summary>
		/// Used when the Objective-C runtime needs a managed peer for a native object. It starts
		/// with an empty AwsConnection so the accessors have an object to read and write.
		/// </summary>
		public AwsConnectionModel(IntPtr handle) : base(handle)
		{
			_awsConnection = new AwsConnection();
		}

		/// <summary>
		/// Wraps the given connection, so every setter writes into that same instance rather than
		/// into a private one.
		/// </summary>
		public AwsConnectionModel(AwsConnection awsConnection)
		{
			_awsConnection = awsConnection;
		}

		#endregion

		#region Events

		/// <summary>
		/// Only the string and boolean setters raise this event. The enum setters and the cached
		/// arrays never do.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised with the KVC key (lowercase first letter) rather than the C# property name, so
		/// listeners must match names like accessKeyId.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		#endregion


		#region Properties

		[Export("accessKeyId")]
		public string AccessKeyId
		{
			// A missing connection reads as null, but a null field reads as an empty string, so
			// bound controls see "" for an unset value.
			get { return _awsConnection == null ? null : (_awsConnection.AccessKeyId ?? string.Empty); }

			set
			{
				// The comparison uses the raw field, not the getter. If AccessKeyId is null and
				// the view writes "", the two differ, so notifications fire and the field becomes
				// "", even though the getter returned "" before and after.
				if (_awsConnection.AccessKeyId != value)
				{
					// WillChangeValue has to come before the write so observers asking for the old
					// value still get it, and DidChangeValue after it so they see the new one.
					WillChangeValue("accessKeyId");
					_awsConnection.AccessKeyId = value as string;
					DidChangeValue("accessKeyId");
					// PropertyChanged fires only after the KVO pair has completed, and only when
					// the value actually changed.
					OnPropertyChanged("accessKeyId");
				}
			}
		}

		/// <summary>
		/// Write-only: there is no getter, so the stored region is never read back through this
		/// key.
		/// </summary>
		[Export("defaultRegionEndpoint")]
		public EnumValueModel DefaultRegionEndpoint
		{
			set
			{
				WillChangeValue("defaultRegionEndpoint");
				// A null selection, or a Value that is not a defined AmazonRegionEndpoint member,
				// stores default(AmazonRegionEndpoint), the enum's zero value, instead of casting
				// an undefined number.
				if (value == null || !Enum.IsDefined(typeof(AmazonRegionEndpoint), value.Value))
					_awsConnection.DefaultRegionEndpoint = default(AmazonRegionEndpoint);
				else
					_awsConnection.DefaultRegionEndpoint = (AmazonRegionEndpoint)value.Value;
				// Unlike the string setters, there is no equality check here and no
				// PropertyChanged. Re-selecting the same region still sends the KVO pair.
				DidChangeValue("defaultRegionEndpoint");
			}
		}

		[Export("quickConnectCredentialConnectionGroup")]
		public string QuickConnectCredentialConnectionGroup
		{
			get { return _awsConnection == null ? null : (_awsConnection.QuickConnectCredentialConnectionGroup ?? string.Empty); }

			set
			{
				if (_awsConnection.QuickConnectCredentialConnectionGroup != value)
				{
					WillChangeValue("quickConnectCredentialConnectionGroup");
					_awsConnection.QuickConnectCredentialConnectionGroup = value as string;
					DidChangeValue("quickConnectCredentialConnectionGroup");
					OnPropertyChanged("quickConnectCredentialConnectionGroup");
				}
			}
		}

		[Export("quickConnectCredentialConnectionID")]
		public string QuickConnectCredentialConnectionID
		{
			get { return _awsConnection == null ? null : (_awsConnection.QuickConnectCredentialConnectionID ?? string.Empty); }

			set
			{
				if (_awsConnection.QuickConnectCredentialConnectionID != value)
				{
					WillChangeValue("quickConnectCredentialConnectionID");
					_awsConnection.QuickConnectCredentialConnectionID = value as string;
					DidChangeValue("quickConnectCredentialConnectionID");
					OnPropertyChanged("quickConnectCredentialConnectionID");
				}
			}
		}

		[Export("quickConnectCredentialDynamicDescription")]
		public string QuickConnectCredentialDynamicDescription
		{
			get { return _awsConnection == null ? null : (_awsConnection.QuickConnectCredentialDynamicDescription ?? string.Empty); }

			set
			{
				if (_awsConnection.QuickConnectCredentialDynamicDescription != value)
				{
					WillChangeValue("quickConnectCredentialDynamicDescription");
					_awsConnection.QuickConnectCredentialDynamicDescription = value as string;
					DidChangeValue("quickConnectCredentialDynamicDescription");
					OnPropertyChanged("quickConnectCredentialDynamicDescription");
				}
			}
		}

		[Export("quickConnectCredentialDynamicValue")]
		public string QuickConnectCredentialDynamicValue
		{
			get { return _awsConnection == null ? null : (_awsConnection.QuickConnectCredentialDynamicValue ?? string.Empty); }

			set
			{
				if (_awsConnection.QuickConnectCredentialDynamicValue != value)
				{
					WillChangeValue("quickConnectCredentialDynamicValue");
					_awsConnection.QuickConnectCredentialDynamicValue = value as string;
					DidChangeValue("quickConnectCredentialDynamicValue");
					OnPropertyChanged("quickConnectCredentialDynamicValue");
				}
			}
		}

		[Export("selectedAwsQuickConnectCredentialUsage")]
		public EnumValueModel SelectedAwsQuickConnectCredentialUsage
		{
			set
			{
				WillChangeValue("selectedAwsQuickConnectCredentialUsage");
				// Same fallback as the region setter. For example, a null EnumValueModel stores
				// default(AwsQuickConnectCredentialUsage), the zero value.
				if (value == null || !Enum.IsDefined(typeof(AwsQuickConnectCredentialUsage), value.Value))
					_awsConnection.QuickConnectCredentialUsage = default(AwsQuickConnectCredentialUsage);
				else
					_awsConnection.QuickConnectCredentialUsage = (AwsQuickConnectCredentialUsage)value.Value;
				DidChangeValue("selectedAwsQuickConnectCredentialUsage");
			}
		}

		[Export("quickConnectPassword")]
		public string QuickConnectPassword
		{
			get { return _awsConnection == null ? null : (_awsConnection.QuickConnectPassword ?? string.Empty); }

			set
			{
				if (_awsConnection.QuickConnectPassword != value)
				{
					WillChangeValue("quickConnectPassword");
					_awsConnection.QuickConnectPassword = value as string;
					DidChangeValue("quickConnectPassword");
					OnPropertyChanged("quickConnectPassword");
				}
			}
		}

		[Export("quickConnectPrivateKeyConnectionID")]
		public string QuickConnectPrivateKeyConnectionID
		{
			get { return _awsConnection == null ? null : (_awsConnection.QuickConnectPrivateKeyConnectionID ?? string.Empty); }

			set
			{
				if (_awsConnection.QuickConnectPrivateKeyConnectionID != value)
				{
					WillChangeValue("quickConnectPrivateKeyConnectionID");
					_awsConnection.QuickConnectPrivateKeyConnectionID = value as string;
					DidChangeValue("quickConnectPrivateKeyConnectionID");
					OnPropertyChanged("quickConnectPrivateKeyConnectionID");
				}
			}
		}

		[Export("quickConnectPrivateKeyData")]
		public string QuickConnectPrivateKeyData
		{
			get { return _awsConnection == null ? null : (_awsConnection.QuickConnectPrivateKeyData ?? string.Empty); }

			set
			{
				if (_awsConnection.QuickConnectPrivateKeyData != value)
				{
					WillChangeValue("quickConnectPrivateKeyData");
					_awsConnection.QuickConnectPrivateKeyData = value as string;
					DidChangeValue("quickConnectPrivateKeyData");
					OnPropertyChanged("quickConnectPrivateKeyData");
				}
			}
		}

		[Export("quickConnectPrivateKeyFileName")]
		public string QuickConnectPrivateKeyFileName
		{
			get { return _awsConnection == null ? null : (_awsConnection.QuickConnectPrivateKeyFileName ?? string.Empty); }

			set
			{
				if (_awsConnection.QuickConnectPrivateKeyFileName != value)
				{
					WillChangeValue("quickConnectPrivateKeyFileName");
					_awsConnection.QuickConnectPrivateKeyFileName = value as string;
					DidChangeValue("quickConnectPrivateKeyFileName");
					OnPropertyChanged("quickConnectPrivateKeyFileName");
				}
			}
		}

		[Export("quickConnectPrivateKeyPassPhrase")]
		public string QuickConnectPrivateKeyPassPhrase
		{
			get { return _awsConnection == null ? null : (_awsConnection.QuickConnectPrivateKeyPassPhrase ?? string.Empty); }

			set
			{
				if (_awsConnection.QuickConnectPrivateKeyPassPhrase != value)
				{
					WillChangeValue("quickConnectPrivateKeyPassPhrase");
					_awsConnection.QuickConnectPrivateKeyPassPhrase = value as string;
					DidChangeValue("quickConnectPrivateKeyPassPhrase");
					OnPropertyChanged("quickConnectPrivateKeyPassPhrase");
				}
			}
		}

		[Export("quickConnectPrivateKeyPromptForPassPhrase")]
		public bool QuickConnectPrivateKeyPromptForPassPhrase
		{
			// Boolean keys read as false when no connection is wrapped, parallel to the null
			// returned by the string getters.
			get { return _awsConnection == null ? false : (_awsConnection.QuickConnectPrivateKeyPromptForPassPhrase); }

			set
			{
				// Booleans compare directly, so setting a flag to its current state sends no
				// notifications at all.
				if (_awsConnection.QuickConnectPrivateKeyPromptForPassPhrase != value)
				{
					WillChangeValue("quickConnectPrivateKeyPromptForPassPhrase");
					_awsConnection.QuickConnectPrivateKeyPromptForPassPhrase = value;
					DidChangeValue("quickConnectPrivateKeyPromptForPassPhrase");
					OnPropertyChanged("quickConnectPrivateKeyPromptForPassPhrase");
				}
			}
		}

		[Export("quickConnectPromptForCredentials")]
		public bool QuickConnectPromptForCredentials
		{
			get { return _awsConnection == null ? false : (_awsConnection.QuickConnectPromptForCredentials); }

			set
			{
				if (_awsConnection.QuickConnectPromptForCredentials != value)
				{
					WillChangeValue("quickConnectPromptForCredentials");
					_awsConnection.QuickConnectPromptForCredentials = value;
					DidChangeValue("quickConnectPromptForCredentials");
					OnPropertyChanged("quickConnectPromptForCredentials");
				}
			}
		}

		[Export("quickConnectUsername")]
		public string QuickConnectUsername
		{
			get { return _awsConnection == null ? null : (_awsConnection.QuickConnectUsername ?? string.Empty); }

			set
			{
				if (_awsConnection.QuickConnectUsername != value)
				{
					WillChangeValue("quickConnectUsername");
					_awsConnection.QuickConnectUsername = value as string;
					DidChangeValue("quickConnectUsername");
					OnPropertyChanged("quickConnectUsername");
				}
			}
		}

		[Export("safeQuickConnectPassword")]
		public string SafeQuickConnectPassword
		{
			get { return _awsConnection == null ? null : (_awsConnection.SafeQuickConnectPassword ?? string.Empty); }

			set
			{
				if (_awsConnection.SafeQuickConnectPassword != value)
				{
					WillChangeValue("safeQuickConnectPassword");
					_awsConnection.SafeQuickConnectPassword = value as string;
					DidChangeValue("safeQuickConnectPassword");
					OnPropertyChanged("safeQuickConnectPassword");
				}
			}
		}

		[Export("safeQuickConnectPrivateKeyData")]
		public string SafeQuickConnectPrivateKeyData
		{
			get { return _awsConnection == null ? null : (_awsConnection.SafeQuickConnectPrivateKeyData ?? string.Empty); }

			set
			{
				if (_awsConnection.SafeQuickConnectPrivateKeyData != value)
				{
					WillChangeValue("safeQuickConnectPrivateKeyData");
					_awsConnection.SafeQuickConnectPrivateKeyData = value as string;
					DidChangeValue("safeQuickConnectPrivateKeyData");
					OnPropertyChanged("safeQuickConnectPrivateKeyData");
				}
			}
		}

		[Export("safeQuickConnectPrivateKeyPassPhrase")]
		public string SafeQuickConnectPrivateKeyPassPhrase
		{
			get { return _awsConnection == null ? null : (_awsConnection.SafeQuickConnectPrivateKeyPassPhrase ?? string.Empty); }

			set
			{
				if (_awsConnection.SafeQuickConnectPrivateKeyPassPhrase != value)
				{
					WillChangeValue("safeQuickConnectPrivateKeyPassPhrase");
					_awsConnection.SafeQuickConnectPrivateKeyPassPhrase = value as string;
					DidChangeValue("safeQuickConnectPrivateKeyPassPhrase");
					OnPropertyChanged("safeQuickConnectPrivateKeyPassPhrase");
				}
			}
		}

		[Export("safeSecretAccessKey")]
		public string SafeSecretAccessKey
		{
			get { return _awsConnection == null ? null : (_awsConnection.SafeSecretAccessKey ?? string.Empty); }

			set
			{
				if (_awsConnection.SafeSecretAccessKey != value)
				{
					WillChangeValue("safeSecretAccessKey");
					_awsConnection.SafeSecretAccessKey = value as string;
					DidChangeValue("safeSecretAccessKey");
					OnPropertyChanged("safeSecretAccessKey");
				}
			}
		}

		[Export("secretAccessKey")]
		public string SecretAccessKey
		{
			get { return _awsConnection == null ? null : (_awsConnection.SecretAccessKey ?? string.Empty); }

			set
			{
				if (_awsConnection.SecretAccessKey != value)
				{
					WillChangeValue("secretAccessKey");
					_awsConnection.SecretAccessKey = value as string;
					DidChangeValue("secretAccessKey");
					OnPropertyChanged("secretAccessKey");
				}
			}
		}

		#endregion

		#region Cocoa properties

		/// <summary>
		/// Asks UIHelper.GetEnumValues only while the cache is empty, so repeated binding reads
		/// return the same NSArray instance.
		/// </summary>
		[Export("availableAmazonRegionEndpoints")]
		public NSArray AvailableAmazonRegionEndpoints
		{
			get
			{
				if (this.enumAmazonRegionEndpoint == null)
				{
					this.enumAmazonRegionEndpoint = UIHelper.GetEnumValues<AmazonRegionEndpoint>();
				}
				return this.enumAmazonRegionEndpoint;
			}
		}
		[Export("availableAwsQuickConnectCredentialUsage")]
		public NSArray AvailableAwsQuickConnectCredentialUsage
		{
			get
			{
				// Because the cache is tested for null, a null result from GetEnumValues is not
				// kept. The next read calls it again.
				if (this.enumAwsQuickConnectCredentialUsage == null)
				{
					this.enumAwsQuickConnectCredentialUsage = UIHelper.GetEnumValues<AwsQuickConnectCredentialUsage>();
				}
				return this.enumAwsQuickConnectCredentialUsage;
			}
		}

		#endregion
	}
}
