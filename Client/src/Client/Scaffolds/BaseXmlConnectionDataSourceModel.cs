/*
 * Adds four XML data source settings to the connection data source model as key-value coding
 * properties. The typed property casts the record held by BaseConnectionDataSourceModel, so every
 * getter and setter works on that shared record. AutomaticallyNotifiesObserversForKey hides the
 * base version, consults it first, and then disables automatic notification for the four keys
 * added here, whose setters notify by hand.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Scaffolds
{
	public abstract class BaseXmlConnectionDataSourceModel : BaseConnectionDataSourceModel
	{
		/// <summary>
		/// Creates no record itself; being abstract, it relies on the base or a concrete subclass
		/// to supply one.
		/// </summary>
		public BaseXmlConnectionDataSourceModel(NativeHandle handle) : base(handle)
		{
		}

		/// <summary>
		/// A view of the base class's record, not a separate field. Reading casts it, so a record
		/// of another type throws InvalidCastException, while null stays null and the getters
		/// return defaults.
		/// </summary>
		protected BaseXmlConnectionDataSource baseXmlConnectionDataSource
		{
			get => (BaseXmlConnectionDataSource)baseConnectionDataSource;
			set => baseConnectionDataSource = value;
		}

		/// <summary>
		/// Leaves record assignment to concrete subclasses.
		/// </summary>
		protected BaseXmlConnectionDataSourceModel() {
		}

		[Export("compressContent")]
		public bool CompressContent
		{
			get
			{
				if (baseXmlConnectionDataSource == null)
					return default(bool);
				return baseXmlConnectionDataSource.CompressContent;
			}
			set
			{
				// Setters write through the cast, so they need a record of the XML type already
				// assigned.
				if (baseXmlConnectionDataSource.CompressContent == value)
					return;

				WillChangeValue("compressContent");
				baseXmlConnectionDataSource.CompressContent = value;
				DidChangeValue("compressContent");

				OnPropertyChanged("CompressContent");
			}
		}

		[Export("masterKeyPassword")]
		public string MasterKeyPassword
		{
			get
			{
				if (baseXmlConnectionDataSource == null)
					return null;
				// A null password on the record reads as an empty string; only a missing record
				// reads as null.
				if (baseXmlConnectionDataSource.MasterKeyPassword == null)
					return string.Empty;
				return baseXmlConnectionDataSource.MasterKeyPassword;
			}
			set
			{
				if (baseXmlConnectionDataSource.MasterKeyPassword == value)
					return;

				WillChangeValue("masterKeyPassword");
				baseXmlConnectionDataSource.MasterKeyPassword = value;
				DidChangeValue("masterKeyPassword");

				OnPropertyChanged("MasterKeyPassword");
			}
		}

		[Export("promptForMasterKeyPassword")]
		public bool PromptForMasterKeyPassword
		{
			get
			{
				if (baseXmlConnectionDataSource == null)
					return default(bool);
				return baseXmlConnectionDataSource.PromptForMasterKeyPassword;
			}
			set
			{
				if (baseXmlConnectionDataSource.PromptForMasterKeyPassword == value)
					return;

				WillChangeValue("promptForMasterKeyPassword");
				baseXmlConnectionDataSource.PromptForMasterKeyPassword = value;
				DidChangeValue("promptForMasterKeyPassword");

				OnPropertyChanged("PromptForMasterKeyPassword");
			}
		}

		[Export("safeMasterKeyPassword")]
		public string SafeMasterKeyPassword
		{
			get
			{
				if (baseXmlConnectionDataSource == null)
					return null;
				if (baseXmlConnectionDataSource.SafeMasterKeyPassword == null)
					return string.Empty;
				return baseXmlConnectionDataSource.SafeMasterKeyPassword;
			}
			set
			{
				if (baseXmlConnectionDataSource.SafeMasterKeyPassword == value)
					return;

				WillChangeValue("safeMasterKeyPassword");
				baseXmlConnectionDataSource.SafeMasterKeyPassword = value;
				DidChangeValue("safeMasterKeyPassword");

				OnPropertyChanged("SafeMasterKeyPassword");
			}
		}

		// NOTE: auto disable notifications for some properties to prevent extra calls to NotifyProperty changes,
		// it is a problem that happens with large databases with many objects as the process can become very slow
		// Warning, if the property in not in the list, it means it will notify changes,
		// you should add and investigate the performance afterwards.
		static readonly string[] KeysIgnoringAutoNotification = {
			nameof(CompressContent),
			nameof(MasterKeyPassword),
			nameof(PromptForMasterKeyPassword),
			nameof(SafeMasterKeyPassword),
		};

		[Export("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// The base decides first: any key it excludes stays excluded here, so the result is
			// false if either level lists the key. Example: if the base returns true for
			// "compressContent", it then misses the nameof list and returns false in the switch.
			if (!BaseConnectionDataSourceModel.AutomaticallyNotifiesObserversForKey(key))
				return false;

			if (KeysIgnoringAutoNotification != null &&
				Array.Exists(KeysIgnoringAutoNotification, (obj) => string.Equals(obj, key)))
			{
				return false;
			}

			switch (key)
			{
				case "compressContent":
				case "masterKeyPassword":
				case "promptForMasterKeyPassword":
				case "safeMasterKeyPassword":
					return false;
				default:
					return true;
			}
		}
	}
}
