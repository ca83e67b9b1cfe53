/*
 * Exposes a connection to AppleScript as an object that Cocoa scripting addresses by unique ID,
 * and passes script commands on to the application's connection services. Key-value lookups for
 * keys not defined on the object reach the wrapped ConnectionModel only when the key is in an
 * allow list. Each exported command handler builds a ScriptCommand from the raw arguments and runs
 * inside LogManager.HandleAction. It returns early unless AppleScript support is on and the
 * receiver is a ScriptableConnection that passes that command's checks. The get and set commands
 * split a dotted path into a section and a property name, then convert values between .NET objects
 * and Apple event descriptors using the property's declared type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client.Edition;
using Client.Scaffolds;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Scripting
{
		[Register("ScriptableConnection")]
		public class ScriptableConnection : NSObject
		{
				/// <summary>
				/// Set only by the ConnectionModel constructor, so it stays null for instances
				/// created through the flag or handle constructors.
				/// </summary>
				private readonly ConnectionModel _connectionModel;

				/// <summary>
				/// Keys readable through ValueForUndefinedKey; any other key goes to the base
				/// implementation.
				/// </summary>
				private readonly string[] _propertyNamesGetAllow = {
						"id", 
						"type", 
						"name", 
						"parent", 
						"parentname"
				};

				/// <summary>
				/// Keys writable through SetValueForUndefinedKey; "id" and "parentname" can be read
				/// but not written.
				/// </summary>
				private readonly string[] _validPropertyNamesSetAllow = {
						"type",
						"name",
						"parent"
				};

				public ScriptableConnection(ConnectionModel connectionModel)
				{
						_connectionModel = connectionModel;
				}

				/// <summary>
				/// The flag and handle constructors only pass through to NSObject for creation from
				/// the native side and leave the model null.
				/// </summary>
				public ScriptableConnection(NSObjectFlag x)
						: base(x)
				{
				}

				public ScriptableConnection(IntPtr handle)
						: base(handle)
				{
				}

				public ScriptableConnection(IntPtr handle, bool alloced)
						: base(handle, alloced)
				{
				}

				public ConnectionModel ConnectionModel
				{
						get { return _connectionModel; }
				}

				/// <summary>
				/// Lets Cocoa scripting name this object as an element of the application, keyed by
				/// "UniqueConnectionId" and the connection's ID; a null model gives an empty ID.
				/// </summary>
				[Export("objectSpecifier")]
				private NSObject GetObjectSpecifier
				{
						get
						{
								UniqueIDSpecifier uidSpecifier = new UniqueIDSpecifier(RDMApplication.SharedApplication.ClassDescription(), RDMApplication.SharedApplication.ObjectSpecifier, "UniqueConnectionId", new NSString(_connectionModel == null ? string.Empty : _connectionModel.ID));
								return uidSpecifier.ManagedObject;
						}
				}

				public override void SetValueForUndefinedKey(NSObject value, NSString undefinedKey)
				{
						string key = undefinedKey.ToString();
						// Only allow-listed keys are forwarded to the model; every other key is
						// left to NSObject's default undefined-key handling.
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
						if (_propertyNamesGetAllow.Contains(property))
						{
								return _connectionModel.ValueForKey(key);
						}
						return base.ValueForUndefinedKey(key);
				}

				/// <summary>
				/// Maps a .NET value to a descriptor by its declared type: null gives an empty
				/// descriptor, bool and int give typed descriptors, any other non-array type gives
				/// its ToString text, and an array type gives a list.
				/// </summary>
				private static NSAppleEventDescriptor ToAppleEventDescriptor(object value, Type type)
				{
						if (value == null) { return new NSAppleEventDescriptor(); }

						if (!type.IsArray)
						{
								// Both the declared type and the boxed value must match; for
								// example, a declared int holding a boxed long falls through to
								// the string case.
								if (type == typeof(bool) && value is bool)
									{
								return NSAppleEventDescriptor.DescriptorWithBoolean((bool)value);
                        				}
                        				else if (type == typeof(int) && value is int)
                        				{
								return NSAppleEventDescriptor.DescriptorWithInt32((int)value);
						}
                        				else
                        				{
								return NSAppleEventDescriptor.DescriptorWithString(value.ToString());
								}
						}
						
						IEnumerable enumerable = value as IEnumerable;
						// For an array type whose value is not enumerable, an empty descriptor is
						// returned.
						if (enumerable == null) { return new NSAppleEventDescriptor(); }
						
						NSAppleEventDescriptor nsAppleEventDescriptor = new NSAppleEventDescriptor(NSAppleEventDescriptorType.List);
						// Apple event lists are 1-based, so the first element goes in at index 1.
						nint i = 1;
						foreach (object element in enumerable)
						{
								// Each element is converted by its own runtime type rather than
								// the array's element type, so nested arrays recurse; null
								// elements become empty descriptors.
								NSAppleEventDescriptor elementDescriptor = (element == null) ? new NSAppleEventDescriptor() : ToAppleEventDescriptor(element, element.GetType());
								nsAppleEventDescriptor.InsertDescriptoratIndex(elementDescriptor, i++);
						}
						return nsAppleEventDescriptor;
				}

				/// <summary>
				/// Reverse of ToAppleEventDescriptor, used by setValueOf: a descriptor with no
				/// items is read as a single bool, int or string, and one with items is read into
				/// an array of the declared type's element type.
				/// </summary>
				private static object ToNSObject(NSAppleEventDescriptor descriptor, Type type)
				{
						if (descriptor == null) { return null;}

						// An empty list also ends up in this branch and is read as a single value.
						if (descriptor.NumberOfItems < 1)
						{
								if (type == typeof(bool))
						{
									return descriptor.BooleanValue;
								}
								if (type == typeof(int))
								{
									return descriptor.Int32Value;
						}
								return descriptor.StringValue;
			}

						if (type == null) { return null; }
						
						// The descriptor index j runs from 1 to N while the array index runs from
						// 0 to N-1; a 3-item list fills elements[0] to elements[2].
						Array elements = Array.CreateInstance(type.GetElementType(), descriptor.NumberOfItems);
						for (nint j = 1; j <= descriptor.NumberOfItems; j++)
						{
								NSAppleEventDescriptor itemDescriptor = descriptor.DescriptorAtIndex(j);
								elements.SetValue(ToNSObject(itemDescriptor, type.GetElementType()), (int)(j - 1));
						}
						return elements;
				}

				/// <summary>
				/// Handles the close command: after the checks and an optional confirmation, it
				/// closes the connection's session.
				/// </summary>
				[Export("close:")]
				private void WrapperClose(NSObject arguments)
				{
						LogManager.HandleAction(delegate
						{
								var command = new ScriptCommand(arguments);
								
								if (!ApplicationService.SupportAppleScript || (command == null)) { return; }

								var target = command.EvaluatedReceivers as ScriptableConnection;

								// Groups, unsupported types and connections that ConnectionManager
								// says cannot be closed are ignored without any message.
								if ((target == null) || (target.ConnectionModel == null) || (target.ConnectionModel.Connection == null) ||
								    target.ConnectionModel.Connection.ConnectionType == ConnectionType.Group ||
								    !ConnectionTypeService.IsSupported(target.ConnectionModel.Connection)
								    || !ConnectionManager.CanCloseConnection(target.ConnectionModel.Connection)) { return; }

								NSString key = new NSString("showMessage");
								bool showMessage = true;
								// Confirmation is asked when showMessage is absent or true.
								// Passing false closes the session without a dialog.
								if (command.Arguments.ContainsKey(key))
								{
										showMessage = (command.Arguments[key] as NSNumber).BoolValue;
								}

								if (showMessage)
								{
										// Backslashes, then double quotes, are escaped so the name
										// can sit inside the AppleScript string literal; a name
										// containing a quote mark gets a backslash before it.
										string message = string.Format(MsgResources.DoYouReallyWantToCloseTheSessionX, target.ConnectionModel.Name).Replace("\\", "\\\\").Replace("\"", "\\\"");
										// Shows the dialog through System Events with the
										// localized No and Yes labels as its buttons.
										string script = "tell application \"System Events\" to display dialog \"" + message + "\" buttons {\"" + UIResources.lblNo + "\", \"" + UIResources.lblYes + "\"}";
										NSDictionary err;
										NSAppleEventDescriptor d = new NSAppleScript(script).ExecuteAndReturnError(out err);
										// If the script fails or its reply has no items, the
										// session is left open.
										if ((d == null) || (d.NumberOfItems < 1)) { return; }
						
										// The first item of the reply is compared with the No
										// label; any other answer goes on to close the session.
										if (d.DescriptorAtIndex(1).StringValue == UIResources.lblNo) { return; }	
					}

								ConnectionService.CloseConnection(target.ConnectionModel.Connection);
						});
				}

				[Export("getValueFrom:")]
				private NSAppleEventDescriptor WrapperGet(NSObject arguments)
				{
						// Captured by the delegate and returned after HandleAction finishes; it
						// stays null when the delegate returns early or fails.
						NSAppleEventDescriptor result = null;
						LogManager.HandleAction(delegate
						{
								var command = new ScriptCommand(arguments);

								if (!ApplicationService.SupportAppleScript || (command == null)) { return; }

								NSString key = new NSString("property");
								var target = command.EvaluatedReceivers as ScriptableConnection;
								if ((target == null) || (command.Arguments == null) || !command.Arguments.ContainsKey(key)) { return; }

								string json = (command.Arguments[key] as NSString).ToString();
								if (string.IsNullOrEmpty(json))
								{
										return;
								}

								//Get section and property
								string @section = string.Empty;
								// Splits at the last dot: "a.b.c" gives section "a.b" and property
								// "c"; with no dot the section is empty and the whole string is
								// the property name.
								int pos = json.LastIndexOf('.');
								if (pos >= 0)
								{
										@section = json.Substring(0, pos);
										json = json.Substring(pos + 1);
								}

								// get the property value
								object nsobject = null;
								try
								{
										nsobject = target.ConnectionModel.Connection.GetProperty(@section, json);
								}
								catch (Exception e)
								{
										// A failing GetProperty is logged and then treated the
										// same as a null value, so no result is returned.
										LogManager.LogError(e);
                        						}

								if (nsobject == null) { return; }

								//format object to applescript
								Type type;
								try
								{
										// The declared type, not the runtime value, decides how
										// the value is converted; if the type lookup fails,
										// nothing is returned.
										type = BusinessHelper.GetPropertyType(target.ConnectionModel.Connection, @section, json);
								}
								catch (Exception e)
								{
										LogManager.LogError(e);
										return;
						}

								NSAppleEventDescriptor descriptor = ToAppleEventDescriptor(nsobject, type);

								// A descriptor with no list items and no data bytes, such as the
								// empty descriptor for an unconvertible value, is dropped so the
								// script gets no result.
								if ((descriptor.NumberOfItems < 1) && ((descriptor.Data == null) || (descriptor.Data.Length == 0))) { return; }

								result = descriptor;
						});
						return result;
				}

				/// <summary>
				/// Handles the open command; data entries, contacts, credentials, unsupported types
				/// and type/subtype pairs that cannot be opened are skipped.
				/// </summary>
				[Export("open:")]
				private void WrapperOpen(NSObject arguments)
				{
						Daldevel.RemoteDesktopManager.Managers.LogManager.HandleAction(delegate
						{
								var command = new ScriptCommand(arguments);

								if (!ApplicationService.SupportAppleScript || (command == null)) { return; }

								var target = command.EvaluatedReceivers as ScriptableConnection;
								if ((target == null) || (target.ConnectionModel == null) || (target.ConnectionModel.Connection == null) ||
												ConnectionDefinitionService.IsDataEntryType(target.ConnectionModel.Connection) ||
												ConnectionDefinitionService.IsContactType(target.ConnectionModel.Connection) ||
												ConnectionDefinitionService.IsCredentialType(target.ConnectionModel.Connection) ||
												!ConnectionTypeService.IsSupported(target.ConnectionModel.Connection) ||
												!ConnectionTypeService.SupportOpen(target.ConnectionModel.Connection.ConnectionType, target.ConnectionModel.Connection.ConnectionSubType)) { return; }

								ConnectionResult c = ActionService.OpenConnection(target.ConnectionModel.Connection);
						});
				}

				/// <summary>
				/// Handles the save command: writes the connection to ConnectionManager's current
				/// data source, but only when ActionService allows editing it.
				/// </summary>
				[Export("save:")]
				private void WrapperSave(NSObject arguments)
				{
						LogManager.HandleAction(delegate
						{
								var command = new ScriptCommand(arguments);

								if (!ApplicationService.SupportAppleScript || (command == null)) { return; }

								var target = command.EvaluatedReceivers as ScriptableConnection;
								if ((target == null) || (target.ConnectionModel == null) || !ActionService.CanEdit(target.ConnectionModel.Connection)) { return; }

								ConnectionManager.SaveConnection(ConnectionManager.DataSource, target.ConnectionModel.Connection);
						});
				}

				[Export("setValueOf:")]
				private void WrapperSetValue(NSObject arguments)
				{
						LogManager.HandleAction(delegate
						{
								var command = new ScriptCommand(arguments);

								if (!ApplicationService.SupportAppleScript || (command == null)) { return; }

								NSString keyJson = new NSString("property");
								NSString keyValue = new NSString("value");

								var target = command.EvaluatedReceivers as ScriptableConnection;
								// Both the "property" and "value" arguments must be present, and
								// the connection must be editable.
								if ((target == null) || (command.Arguments == null) || !command.Arguments.ContainsKey(keyJson) || !command.Arguments.ContainsKey(keyValue) || !ActionService.CanEdit(target.ConnectionModel.Connection)) { return; }

								string json = (command.Arguments[keyJson] as NSString).ToString();
								if (string.IsNullOrEmpty(json))
								{
										return;
								}

								//Get section and property
								string @section = string.Empty;
								int pos = json.LastIndexOf('.');
								if (pos >= 0)
								{
										@section = json.Substring(0, pos);
										json = json.Substring(pos + 1);
								}

								//Get value descriptor
								var arg = command.Arguments[keyValue] as NSAppleEventDescriptor;

								//Looking for type
								Type type;
								try
								{
										type = BusinessHelper.GetPropertyType(target.ConnectionModel.Connection, @section, json);
								}
								catch (Exception e)
								{
										LogManager.LogError(e);
										return;
								}

								// Converted with the property's declared type so that scalars and
								// arrays match what SetProperty expects.
								object nsobject = ToNSObject(arg, type);

								//Setting value
								try
								{
										// Changes only the in-memory connection; errors are logged
										// and not reported back to the script, and the separate
										// save command stores the change.
										bool isSet = target.ConnectionModel.Connection.SetProperty(@section, json, nsobject);
								}
								catch (Exception e)
								{
										LogManager.LogError(e);
								}
						});
				}
		}
}
