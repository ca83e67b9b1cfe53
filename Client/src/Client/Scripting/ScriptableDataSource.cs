/*
 * Exposes a data source to AppleScript, addressed by "UniqueDataSourceId", and answers reads of
 * the keys id, name and type with strings built from the data source; any other key goes to
 * NSObject's default handling.
 */
using System;
using AppKit;
using Client.Edition;
using Client.Scaffolds;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Scripting
{
		[Register("ScriptableDataSource")]
		public class ScriptableDataSource : NSObject
		{
				/// <summary>
				/// Keys matched case-sensitively in ValueForUndefinedKey.
				/// </summary>
				private const string idKey = "id";
				private const string nameKey = "name";
				private const string typeKey = "type";

				private readonly BaseConnectionDataSource _dataSource;

				public ScriptableDataSource(BaseConnectionDataSource dataSource)
				{
						_dataSource = dataSource;
				}

				public ScriptableDataSource(NSObjectFlag x)
						: base(x)
				{
				}

				public ScriptableDataSource(IntPtr handle)
						: base(handle)
				{
				}

				public ScriptableDataSource(IntPtr handle, bool alloced)
						: base(handle, alloced)
				{
				}

				/// <summary>
				/// This constructor and the handle constructors leave _dataSource null, and in that
				/// case the object specifier uses an empty ID.
				/// </summary>
				public ScriptableDataSource()
				{
				}


				public BaseConnectionDataSource DataSource
				{
						get { return _dataSource; }
				}

				[Export("objectSpecifier")]
				private NSObject GetObjectSpecifier
				{
						get
						{
								UniqueIDSpecifier uidSpecifier = new UniqueIDSpecifier(
										RDMApplication.SharedApplication.ClassDescription(),
										RDMApplication.SharedApplication.ObjectSpecifier,
										"UniqueDataSourceId",
										new NSString(DataSource == null ? string.Empty : DataSource.ID.ToString()));
								return uidSpecifier.ManagedObject;
						}
				}

				public override NSObject ValueForUndefinedKey(NSString key)
				{
						switch (key.ToString())
						{
								case idKey:
										// ID and type are returned as their ToString text, since
										// every answer here is an NSString.
										return new NSString(DataSource.ID.ToString());
								case nameKey:
										return new NSString(DataSource.Name);
								case typeKey:
										return new NSString(DataSource.DataSourceType.ToString());
						}

						return base.ValueForUndefinedKey(key);
                }
		}
}
