/*
 * Exposes a connection model to AppleScript as a template, addressed by "UniqueTemplateID", where
 * scripts can read only the id and type keys. The set allow list is empty, so every write goes to
 * NSObject's default undefined-key handling.
 */
using System;
using System.Linq;
using AppKit;
using Client.Edition;
using Client.Scaffolds;
using Foundation;
using Daldevel.RemoteDesktopManager;

namespace Client.Scripting
{
		[Register("ScriptableTemplate")]
		public class ScriptableTemplate : NSObject
		{
				private readonly ConnectionModel _connectionModel;

				private readonly string[] _propertyNamesGetAllow = {
						"id", 
						"type"
				};

				/// <summary>
				/// Empty, so SetValueForUndefinedKey always passes to the base implementation.
				/// </summary>
				private readonly string[] _validPropertyNamesSetAllow = {};


				public ScriptableTemplate(ConnectionModel connectionModel)
				{
						_connectionModel = connectionModel;
				}

				public ScriptableTemplate(NSObjectFlag x)
						: base(x)
				{
				}

				public ScriptableTemplate(IntPtr handle)
						: base(handle)
				{
				}

				public ScriptableTemplate(IntPtr handle, bool alloced)
						: base(handle, alloced)
				{
				}

				public ConnectionModel ConnectionModel
				{
						get { return _connectionModel; }
				}

				/// <summary>
				/// Returns an empty string when no model is present; the object specifier uses this
				/// value.
				/// </summary>
				public string ID
				{
						get
						{
								if (ConnectionModel != null)
								{
										return ConnectionModel.ID;
								}

								return string.Empty;
						}
				}

				[Export("objectSpecifier")]
				private NSObject GetObjectSpecifier
				{
						get
						{
								UniqueIDSpecifier uidSpecifier = new UniqueIDSpecifier(RDMApplication.SharedApplication.ClassDescription(), RDMApplication.SharedApplication.ObjectSpecifier, "UniqueTemplateID", new NSString(ID));
								return uidSpecifier.ManagedObject;
						}
				}

				public override void SetValueForUndefinedKey(NSObject value, NSString undefinedKey)
				{
						string key = undefinedKey.ToString();
						if (_validPropertyNamesSetAllow.Contains(key))
						{
								_connectionModel.SetValueForKey(value, undefinedKey);
						}
						else
						{
								base.SetValueForUndefinedKey(value, undefinedKey);
						}
				}

				public override NSObject ValueForUndefinedKey(NSString key)
				{
						string property = key.ToString();
						// Reads of id and type are passed to the wrapped model's key-value lookup.
						if (_propertyNamesGetAllow.Contains(property))
						{
								return _connectionModel.ValueForKey(key);
						}
						return base.ValueForUndefinedKey(key);
				}
		}
}
