#if __MACOS__
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Security;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Daldevel.Utils;
using AppKit;
using Foundation;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Scripting
{
	[Foundation.Register("RDMApplication")]
	public class RDMApplication : AppKit.NSApplication
	{
		public RDMApplication(NSCoder coder) : base(coder)
		{
		}

		public RDMApplication(IntPtr handle) : base(handle)
		{
		}

		protected RDMApplication(NSObjectFlag t) : base(t)
		{
		}

		public static new RDMApplication SharedApplication
		{
			get
			{
				return NSApplication.SharedApplication as RDMApplication;
			}
		}

#region AppleScript Export

		[Export("objectSpecifier")]
		public NSObject ObjectSpecifier
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The application object's scripting class description, the container class of the
		/// specifiers the scriptable objects build.
		/// </summary>
		public NSObject ClassDescription()
		{
			return ObjCRuntime.Runtime.GetNSObject(Daldevel.Messaging.Messaging.IntPtr_objc_msgSend(Handle, ObjCRuntime.Selector.GetHandle("classDescription")));
		}

		[Export("currentDatasource")]
		internal Client.Scripting.ScriptableDataSource scriptableCurrentDatasource
		{
			get
			{
				if (!ApplicationService.SupportAppleScript || DataSourceManager.DataSource == null)
				{
					return null;
				}

				return new ScriptableDataSource(DataSourceManager.DataSource);
			}
		}

		[Export("datasources")]
		internal Client.Scripting.ScriptableDataSource[] scriptableDatasources
		{
			get
			{
				if (!ApplicationService.SupportAppleScript || DataSourceManager.DataSources == null || DataSourceManager.DataSources.Length == 0)
				{
					return new Client.Scripting.ScriptableDataSource[0];
				}

				return DataSourceManager.DataSources.Select(x => new ScriptableDataSource(x)).ToArray();
			}
		}

		[Export("openedSessions")]
		internal Client.Scripting.ScriptableOpenedConnection[] scriptableOpenedSessions
		{
			get
			{
				if (!ApplicationService.SupportAppleScript || OpenedConnectionManager.OpenedConnections == null || OpenedConnectionManager.OpenedConnections.Length == 0)
				{
					return new Client.Scripting.ScriptableOpenedConnection[0];
				}

				return OpenedConnectionManager.OpenedConnections.Select(x => new ScriptableOpenedConnection(x)).ToArray();
			}
		}

		[Export("sessions")]
		internal Client.Scripting.ScriptableConnection[] scriptableSessions
		{
			get
			{
				if (!ApplicationService.SupportAppleScript || ConnectionService.Connections == null || ConnectionService.Connections.Length == 0)
				{
					return new Client.Scripting.ScriptableConnection[0];
				}

				return ConnectionService.Connections.Select(x => new ScriptableConnection(new Client.Scaffolds.ConnectionModel(x))).ToArray();
			}
		}

		[Export("templates")]
		internal Client.Scripting.ScriptableTemplate[] scriptableTemplates
		{
			get
			{
				if (!ApplicationService.SupportAppleScript || TemplateService.Templates == null || TemplateService.Templates.Count == 0)
				{
					return new Client.Scripting.ScriptableTemplate[0];
				}

				var connections = TemplateService.Templates.Where(x => ConnectionDefinitionService.IsSessionType(x, false)).ToArray();

				if (connections == null || connections.Length == 0)
				{
					return new Client.Scripting.ScriptableTemplate[0];
				}

				return connections.Select(x => new ScriptableTemplate(new Client.Scaffolds.ConnectionModel(x))).ToArray();
			}
		}

		[Export("export:")]
		internal void export(NSObject specifier)
		{
			LogManager.HandleAction(() =>
			{
				var command = new ScriptCommand(specifier);

				if (!ApplicationService.SupportAppleScript || !ConnectionManager.IsReady || SecurityManager.CustomSecurity == null || !SecurityManager.CustomSecurity.CanExport || OfflineManager.IsOffline || ConnectionManager.DataSource.IsExpired || command == null)
				{
					return;
				}

				var fileParam = new NSString(string.Empty);
				var dataSourceNameParam = new NSString("DataSourceName");
				var openParam = new NSString("Open");

				if (command.Arguments == null || !command.Arguments.ContainsKey(fileParam) || !command.Arguments.ContainsKey(openParam))
				{
					return;
				}

				var file = ((NSString)command.Arguments.ValueForKey(fileParam)).ToString();

				if (!FileUtils.IsFilePathValid(file) || (FileUtils.Exists(file) && FileUtils.FileIsReadOnly(file)))
				{
					return;
				}

				var dataSourceName = string.Empty;

				if (command.Arguments.ContainsKey(dataSourceNameParam))
				{
					dataSourceName = ((NSString)command.Arguments.ValueForKey(dataSourceNameParam)).ToString();
				}

				var openDataSource = ((NSNumber)command.Arguments.ValueForKey(openParam)).BoolValue;
				if (dataSourceName.Equals("local", StringComparison.CurrentCultureIgnoreCase))
				{
					ImportExportService.ExportToRDMFile(file, ConnectionManager.Connections, new ConnectionExportSettings());
				}
				else
				{
					var dataSource = DataSourceManager.DataSources.FirstOrDefault(a => a.Name.Equals(dataSourceName, StringComparison.CurrentCultureIgnoreCase));

					if (dataSource == null || !dataSource.IsReady)
					{
						return;
					}

					var engine = EngineCurrencyManager.FirstOrDefault(dataSource);
					ImportExportService.ExportToRDMFile(file, engine.Connections, new ConnectionExportSettings(), engine);
				}
			});
		}

		[Export("import:")]
		internal void import(NSObject specifier)
		{
			LogManager.HandleAction(() =>
			{
				var command = new ScriptCommand(specifier);

				if (!ApplicationService.SupportAppleScript || !ConnectionManager.IsReady || SecurityManager.CustomSecurity == null || !SecurityManager.CustomSecurity.CanImport || OfflineManager.IsOffline || ConnectionManager.DataSource.IsExpired || command == null)
				{
					return;
				}

				var fileParam = new NSString(string.Empty);
				var dataSourceNameParam = new NSString("DataSourceName");
				var duplicateActionParam = new NSString("DuplicateAction");

				if (command.Arguments == null || !command.Arguments.ContainsKey(fileParam) || !command.Arguments.ContainsKey(duplicateActionParam))
				{
					return;
				}

				var file = ((NSString)command.Arguments.ValueForKey(fileParam)).ToString();

				if (!FileUtils.FileIsValid(file))
				{
					return;
				}

				var dataSourceName = string.Empty;

				if (command.Arguments.ContainsKey(dataSourceNameParam))
				{
					dataSourceName = ((NSString)command.Arguments.ValueForKey(dataSourceNameParam)).ToString();
				}

				var duplicateAction = BitConverter.GetBytes(((NSNumber)command.Arguments.ValueForKey(duplicateActionParam)).Int32Value);

				if (BitConverter.IsLittleEndian)
				{
					Array.Reverse(duplicateAction);
				}

				var duplicateActionStr = System.Text.Encoding.Default.GetString(duplicateAction).Trim();

				var duplicateActionRdm = DuplicateAction.OverwriteAll;

				if (!string.IsNullOrEmpty(duplicateActionStr))
				{
					switch (duplicateActionStr.ToUpper())
					{
						case "ASK":
							duplicateActionRdm = DuplicateAction.Cancel;
							break;
						case "SKIP":
							duplicateActionRdm = DuplicateAction.IgnoreAll;
							break;
					}
				}

				var param = new ImportParameter(duplicateActionRdm, true, MissingRightsAction.ContinueWithAvailableRights);

				var result = ImportExportService.ImportFromRDMFile(dataSourceName, file, param);
			});
		}

		[Export("quickConnect:")]
		internal void quickConnect(NSObject specifier)
		{
			LogManager.HandleAction(() =>
			{
				var command = new ScriptCommand(specifier);

				if (!ApplicationService.SupportAppleScript || !ApplicationService.IsRemoteDesktopManager || command == null)
				{
					return;
				}

				var hostParam = new NSString(string.Empty);
				var templateParam = new NSString("Template");
				var usernameParam = new NSString("Username");
				var passwordParam = new NSString("Password");

				if (command.Arguments == null || !command.Arguments.ContainsKey(hostParam))
				{
					return;
				}

				ScriptableTemplate template = null;

				if (command.Arguments.ContainsKey(templateParam))
				{
					var objectSpecifier = new ScriptObjectSpecifier(command.Arguments.ValueForKey(templateParam));

					if (objectSpecifier.ManagedObject != null)
					{
						template = objectSpecifier.ObjectsByEvaluatingSpecifier as Client.Scripting.ScriptableTemplate;
					}
				}

				var host = ((NSString)command.Arguments.ValueForKey(hostParam)).ToString();

				if (string.IsNullOrEmpty(host))
				{
					return;
				}

				var username = string.Empty;

				if (command.Arguments.ContainsKey(usernameParam))
				{
					username = ((NSString)command.Arguments.ValueForKey(usernameParam)).ToString();
				}

				var password = string.Empty;

				if (command.Arguments.ContainsKey(passwordParam))
				{
					password = ((NSString)command.Arguments.ValueForKey(passwordParam)).ToString();
				}

				var mode = OptionService.DefaultOpenEmbedded ? OpenConnectionMode.Tab : OpenConnectionMode.External;

				var parameter = new QuickConnectParameter();
				parameter.HostName = host;
				parameter.UserName = username;
				parameter.Password = password.ToSecureString();
				parameter.QuickConnectType = template == null ? "RDPConfigured" : template.ID;
				parameter.ConnectionMode = mode;

				QuickConnectService.QuickConnect(parameter);
			});
		}


		[Export("setCurrentDatasource:")]
		internal void setCurrentDatasource(NSObject specifier)
		{
			LogManager.HandleAction(() =>
			{
				var scriptableDataSource = specifier as ScriptableDataSource;

				if (!ApplicationService.SupportAppleScript || !ConnectionManager.IsReady || scriptableDataSource == null || scriptableDataSource.DataSource == null)
				{
					return;
				}

				var dataSource = scriptableDataSource.DataSource;
				var rdmDataSource = DataSourceManager.DataSources.FirstOrDefault(a => a.ID == dataSource.ID);

				if (rdmDataSource != null)
				{
					var guid = rdmDataSource.ID;

					if (guid == DataSourceManager.DataSource?.ID)
					{
						return;
					}

					ConnectionManager.DataSource = rdmDataSource;
				}
			});
		}

#endregion

	}
}
#endif
