/*
 * Moves attachments between a connection's data source and local files. Adding takes file paths
 * from the caller or an open-file dialog, checks the data source's size limit, then builds and
 * saves one AttachmentItem per file. Exporting looks up the stored attachment, fetches its bytes
 * and writes them to a chosen folder or the save-as/temp folder, or returns them as bytes or UTF-8
 * text. CanView and CanAddEditDelete gate listing and editing through the engine's role. When no
 * engine or engine data source is given, most methods fall back to ConnectionManager.DataSource or
 * the engine found for the connection.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Newtonsoft.Json.Linq;
using System.IO;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using System.Data;


namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class AttachmentManager
	{
		/// <summary>
		/// Shows the attachment dialog for the item and file; on OK it returns true with the item's
		/// Filename in the out value, otherwise false with an empty string.
		/// </summary>
		private static bool ShowAttachment(AttachmentItem attachmentItem, string file, Connection currentConnection, out string attachmentFileName)
		{
			if (UIService.ShowAttachment(attachmentItem, true, file) != DialogResult.OK)
			{
				attachmentFileName = string.Empty;
				return false;
			}

			attachmentFileName = attachmentItem.Filename;
			return true;
		}

		/// <summary>
		/// Returns false when no data source is loaded. Otherwise it uses the attachment support of
		/// the current UI data source.
		/// </summary>
		public static bool IsSupported 
		{ 
			get
			{
				if (ConnectionManager.DataSource == null)
				{
					return false;
				}

				return DataSourceManager.CurrentUIDataSource.Attachment.IsSupported;
			}
		}

		/// <summary>
		/// Returns the connection's ID once every file is saved. It returns null when there is no
		/// connection, the subscription has expired, nothing is picked, or a file is over the size
		/// limit. A null list opens the picker; an empty array returns null with no dialog.
		/// </summary>
		public static Guid? AddAttachment(Connection currentConnection, string[] attachmentFileNames = null)
		{
			if (currentConnection == null)
			{
				return null;
			}

			if (ConnectionManager.DataSource.IsExpired)
			{
				UIManager.ShowExpiredSubscriptionMessage();
				return null;
			}

			if (attachmentFileNames == null)
			{
				attachmentFileNames = OpenFiles();
			}

			if (attachmentFileNames == null || attachmentFileNames.Length == 0)
			{
				return null;
			}

			// The size check covers the whole batch: one oversized file stops the call before any
			// file is saved, so no partial set is stored.
			if(ConnectionManager.DataSource.IsDataSourceSettingsSupported)
			{
				var setting = ConnectionManager.DataSourceSettings;
				var isAlmostOneFileTooLarge = false; 
				foreach(var attachmentFileName in attachmentFileNames)
                {
					if(FileUtils.GetFileSize(attachmentFileName) > setting.MaxFileSizeByte)
                    {
						isAlmostOneFileTooLarge = true;
						break;
                    }
                }
				
				if(isAlmostOneFileTooLarge)
                {
					UIManager.ShowErrorMessage(String.Format(MsgResources.UnableToAddDocumentsPleaseMakeSureTheFileSizesAreUnderTheLimitX, FormatManager.FormatByteToString(setting.MaxFileSizeByte)));
					return null;
				}
			}


			foreach (string attachmentFileName in attachmentFileNames)
			{
				// Each file becomes its own item titled with its bare file name. It opens
				// externally unless a matching descriptor supports embedded display.
				var newAttachment = new AttachmentItem();
				newAttachment.ConnectionID = currentConnection.ID;
				newAttachment.Title = Path.GetFileName(attachmentFileName);
				newAttachment.DisplayMode = ConnectionDisplayMode.External;

				DocumentTypeDescriptor descriptor = DocumentTypeManager.Find(attachmentFileName);
				if (descriptor != null)
				{
					newAttachment.Document.DocumentType = descriptor.ConnectionType;
					newAttachment.Document.ConnectionSubType = descriptor.SubType;

					if (descriptor.SupportEmbedded)
						newAttachment.DisplayMode = ConnectionDisplayMode.Embedded;
				}

				using (new WaitProgressHandler(MsgResources.SavingAttachment, 500))
				{
					// Runs before each save so the attachment is stored under a non-virtual group.
					GroupConnectionTypeManager.EnsureNonVirtualGroup(currentConnection);

					ConnectionManager.DataSource.Attachment.SaveAttachment(newAttachment, attachmentFileName, out _);
					LogManager.LogAttachmentAdded(currentConnection, newAttachment.Title);
				}
			}

			return currentConnection.ID;
		}

		/// <summary>
		/// Without role support, only limited mode blocks changes. With roles, the user needs view
		/// access (ViewSensitive) plus Edit, and limited mode still blocks.
		/// </summary>
		public static bool CanAddEditDelete(Connection connection, ConnectionEngine engine = null)
		{
			engine ??= EngineCurrencyManager.EngineOrDefault(connection);

			if (!engine.Role.IsSupported)
			{
				return !engine.DataSource.IsLimitedMode;
			}

			if (!CanView(connection, engine))
			{
				return false;
			}

			return engine.Role.HasAccess(connection, SecurityRoleRight.Edit) && !engine.DataSource.IsLimitedMode;
		}

		/// <summary>
		/// Without role support everyone may view; with roles, viewing needs the ViewSensitive
		/// right.
		/// </summary>
		public static bool CanView(Connection connection, ConnectionEngine engine = null)
		{
			engine ??= EngineCurrencyManager.EngineOrDefault(connection);

			if (!engine.Role.IsSupported)
			{
				return true;
			}

			return engine.Role.HasAccess(connection, SecurityRoleRight.ViewSensitive);
		}

		/// <summary>
		/// Fills the connection's offline embedded-data cache from the database only when it is
		/// still needed. It returns early for unsupported private attachments, non-embedded
		/// connections, data already cached, a cache marked as empty, an offline engine, or a
		/// document not stored in the database.
		/// </summary>
		public static void EnsurePrivateAttachementBytesAreLoaded(Connection connection, ConnectionEngine engine)
		{
			engine ??= EngineCurrencyManager.FromConnection(connection);

			if(!engine.DataSource.Attachment.IsPrivateAttachmentSupported || connection.ConnectionType != ConnectionType.EmbeddedDocument || !connection.OfflineEmbeddedDataInfo.Data.IsNullOrEmpty() || connection.OfflineEmbeddedDataInfo.IsEmptyBytes || engine.IsOffline || connection.Document.DocumentDataMode != DocumentDataMode.Database)
			{
				return; 
			}

			var (bytes, attachmentItem) = ExportEmbeddedAttachment(engine, connection.IDString, PrivateAttachmentType.None, true);
			if (attachmentItem == null)
			{
				return;
			}

			connection.OfflineEmbeddedDataInfo.Data = bytes;
			connection.OfflineEmbeddedDataInfo.Path = attachmentItem.Filename;
			connection.OfflineEmbeddedDataInfo.SubType = attachmentItem.PrivateSubType;
			// Marks a stored zero-length document so the IsEmptyBytes check skips fetching it
			// again. A null result leaves the flag false.
			connection.OfflineEmbeddedDataInfo.IsEmptyBytes = bytes?.Length == 0;
		}

		/// <summary>
		/// Finds the embedded item, then fetches its bytes from the engine's data source, or the
		/// global one when the engine or its data source is null. It returns (null, null) when
		/// there is no item; the bytes may be null even when the item is found.
		/// </summary>
		public static (byte[], AttachmentItem) ExportEmbeddedAttachment(ConnectionEngine engine, string connectionID, PrivateAttachmentType privateSubType, bool offlineCacheSync = false)
		{
			var attachmentItem = GetEmbeddedAttachment(engine, connectionID, privateSubType, offlineCacheSync);

			if (attachmentItem == null)
			{
				return (null, null);
			}

			var bytes = (engine?.DataSource ?? ConnectionManager.DataSource).Attachment.GetDocument(attachmentItem, offlineCacheSync);

			return (bytes, attachmentItem);
		}

		/// <summary>
		/// Writes the item under basePath plus attachmentPath. It returns false for a missing file
		/// name, a missing base folder (unless ignoreExistingBasePath is set), or a folder that
		/// could not be created.
		/// </summary>
		public static bool ExportFileToDestination(AttachmentItem item, string basePath, string attachmentPath, bool ignoreExistingBasePath = false)
		{
			if (string.IsNullOrEmpty(item?.Filename))
			{
				return false;
			}

			if (string.IsNullOrEmpty(basePath) || (!Directory.Exists(basePath) && !ignoreExistingBasePath))
			{
				return false;
			}

			// The trailing separator makes FileInfo(location).Directory name the folder itself
			// rather than its parent. For example, "Out\Docs\" creates Docs, while "Out\Docs"
			// would only create Out.
			if (!string.IsNullOrEmpty(attachmentPath) && !attachmentPath.EndsWith(Path.DirectorySeparatorChar))
			{
				attachmentPath += Path.DirectorySeparatorChar;
			}

			var location = FileUtils.Combine(basePath, attachmentPath ?? string.Empty);
			if (!Directory.Exists(location) && !string.IsNullOrEmpty(location))
			{
				new FileInfo(location).Directory?.Create();

				if (!Directory.Exists(location))
				{
					return false;
				}
			}

			string toSaveFilePath = FileUtils.Combine(FileManager.ReplaceInvalidPathChars(location), FileManager.ReplaceInvalidChars(item.Filename));

			string fileName = FileUtils.GetFileNameWithoutExtension(toSaveFilePath);
			string fileExtension = FileUtils.GetExtension(toSaveFilePath);

			int counter = 0;
			// A name collision adds " (n)" before the extension: report.pdf, then report (1).pdf.
			// After the 99th try the loop ends, and the path used is report (99).pdf.
			while (File.Exists(toSaveFilePath))
			{
				counter++;
				if (counter > 99)
					break;

				toSaveFilePath = FileUtils.Combine(location,
					string.Format("{0} ({1}){2}", fileName, counter, fileExtension));
			}

			return SaveToFile(item, toSaveFilePath, false);
		}

		public static byte[] ExportToBytesEmbeddedAttachment(ConnectionEngine engine, string connectionID, PrivateAttachmentType privateSubType, bool offlineCacheSync = false)
		{
			var (bytes, _) = ExportEmbeddedAttachment(engine, connectionID, privateSubType, offlineCacheSync);
			return bytes;
		}

		/// <summary>
		/// Writes the embedded document into the default save-as folder, or the temp folder when
		/// that option is unset or missing, and returns the path. It returns null when offline with
		/// no bytes or when no attachment is found. It returns an empty string when the data source
		/// gives no bytes. Supplied bytes are written without asking the data source.
		/// </summary>
		public static string ExportToFileEmbeddedAttachment(ConnectionEngine engine, string connectionID, PrivateAttachmentType privateSubType, bool readOnly, string fileName, byte[] bytes)
		{
			if (OfflineManager.IsOffline && bytes.IsNullOrEmpty())
			{
				return null;
			}

			var fileNameOnly = Path.GetFileName(fileName);

			string defaultPath = OptionManager.Options.DefaultSaveAsDocumentPath;
			if (String.IsNullOrEmpty(defaultPath) || !Directory.Exists(defaultPath))
			{
				defaultPath = FileManager.TempDirectory;
			}

			var tempOutputFile = FileUtils.Combine(defaultPath, fileNameOnly);

			if (bytes.IsNullOrEmpty())
			{
				var attachmentItem = GetEmbeddedAttachment(engine, connectionID, privateSubType);
				if (attachmentItem == null)
				{
					return null;
				}

				bytes = (engine?.DataSource ?? ConnectionManager.DataSource).Attachment.GetDocument(attachmentItem);

				if (bytes == null)
				{
					return string.Empty;
				}
			}

			var directory = FileUtils.GetDirectoryName(tempOutputFile);
			var filenameWithoutExtension = FileUtils.GetFileNameWithoutExtension(tempOutputFile);
			var extension = FileUtils.GetExtension(tempOutputFile);

			int counter = 0;

			// An existing file with the target name is made writable and deleted so the new copy
			// replaces it. On an IOException it tries "name (1).ext" up to "name (99).ext", then a
			// GUID name. The loop ends at the first name that is free or was deleted.
			while (File.Exists(tempOutputFile))
			{

				try
				{
					FileUtils.SetFileReadOnly(tempOutputFile, false);
					System.IO.File.Delete(tempOutputFile);
				}
				catch (IOException)
				{
					counter++;
					if (counter > 99)
						tempOutputFile = FileUtils.Combine(directory, string.Format("{0}{1}", Guid.NewGuid(), extension));
					else
						tempOutputFile = FileUtils.Combine(directory, string.Format("{0} ({1}){2}", filenameWithoutExtension, counter, extension));

					continue;
				}

				break;
			}

			if (tempOutputFile != null)
			{
				System.IO.File.WriteAllBytes(tempOutputFile, bytes);
				// Read-only is set only after writing. The next export clears it before deleting
				// the file.
				if (readOnly)
				{
					FileUtils.SetFileReadOnly(tempOutputFile, readOnly);
				}
			}

			return tempOutputFile;
		}

		public static string ExportToTextEmbeddedAttachment(ConnectionEngine engine, string connectionID, PrivateAttachmentType privateSubType, byte[] bytes)
		{
			// The && binds first, so the method returns null for a null engine, or for an offline
			// engine with no supplied bytes.
			if (engine == null || engine.IsOffline && bytes.IsNullOrEmpty())
			{
				return null;
			}

			// Supplied bytes are decoded as UTF-8 without any lookup. Otherwise the attachment is
			// fetched, and a missing item or missing bytes gives null.
			if (!bytes.IsNullOrEmpty())
			{
				return Encoding.UTF8.GetString(bytes);
			}
			
			var attachmentItem = GetEmbeddedAttachment(engine, connectionID, privateSubType);
			if (attachmentItem == null)
			{
				return null;
			}

			var dataSource = engine.DataSource ?? ConnectionManager.DataSource;
			var bytesFromDocument = dataSource.Attachment.GetDocument(attachmentItem);
			return bytesFromDocument == null ? null : Encoding.UTF8.GetString(bytesFromDocument);
		}

		/// <summary>
		/// Returns an empty list, not null, when offline, unsupported or not viewable, so callers
		/// can bind the result directly. The list is read through engine.DefaultEngine's data
		/// source, while the support check uses engine.DataSource.
		/// </summary>
		public static SortableBindingList<AttachmentItem> GetAttachments(Connection connection, ConnectionEngine engine)
		{
			engine ??= EngineCurrencyManager.EngineOrDefault(connection);

			if (engine.IsOffline || !engine.DataSource.Attachment.IsSupported || !CanView(connection, engine))
			{
				return new SortableBindingList<AttachmentItem>();
			}
			
			return engine.DefaultEngine.DataSource.Attachment.GetAttachments(connection);
		}

		public static AttachmentItem GetEmbeddedAttachment(ConnectionEngine engine, string connectionID, PrivateAttachmentType privateSubType, bool offlineCacheSync = false)
		{
			return (engine?.DataSource ?? ConnectionManager.DataSource).Attachment.GetEmbeddedAttachment(connectionID, privateSubType, offlineCacheSync);
		}

		/// <summary>
		/// Takes the private subtype as its enum name; null or empty means None.
		/// </summary>
		public static AttachmentItem GetEmbeddedAttachment(ConnectionEngine engine, string connectionID, string privateSubType, bool offlineCacheSync = false)
		{
			return (engine?.DataSource ?? ConnectionManager.DataSource).Attachment.GetEmbeddedAttachment(connectionID, ToPrivateAttachmentTypeEnum(privateSubType), offlineCacheSync);
		}

		/// <summary>
		/// Always uses the current UI engine. The data source call takes the private flag before
		/// the shared flag, the reverse of this method's parameters.
		/// </summary>
		public static SortableBindingList<AttachmentItem> GetHubAttachmentsForExport(Guid[] connectionsIds, bool includeSharedAttachments = true, bool includePrivateAttachments = false)
		{
			return EngineCurrencyManager.CurrentUIEngine.DataSource.Attachment
				.GetAllAttachmentsForExport(connectionsIds, includePrivateAttachments, includeSharedAttachments);
		}

		/// <summary>
		/// True when any registered document type descriptor recognises the file.
		/// </summary>
		public static bool IsAttachmentFile(string file)
		{
			if (string.IsNullOrEmpty(file))
				return false;

			foreach (DocumentTypeDescriptor descriptor in DocumentTypeManager.Descriptors)
			{
				if (descriptor.IsDocumentFile(file))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Null or empty arrays give false, and so does a single unrecognised file.
		/// </summary>
		public static bool IsAttachmentFiles(string[] files)
		{
			if (files.IsNullOrEmpty())
				return false;

			foreach (var file in files)
			{
				if (!IsAttachmentFile(file))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Fills only a missing file name, and only for HtmlString documents. A name with an
		/// extension is kept, for example "page.htm"; otherwise ".html" is added, so "Notes"
		/// becomes "Notes.html". Other types stay without a name.
		/// </summary>
		public static void PrepareFilenameForExport(AttachmentItem item, Connection connection)
		{
			if (item == null || connection == null)
				return;

			if (!string.IsNullOrEmpty(item.Filename))
				return;

			if (connection.Document.DocumentType == DocumentConnectionType.HtmlString)
			{
				if (!string.IsNullOrEmpty(FileUtils.GetExtension(connection.Name)))
				{
					item.Filename = connection.Name;
				}
				else
				{
					item.Filename = connection.Name + ".html";
				}
			}
		}

		/// <summary>
		/// contentString must be JSON with a base64 "Data" property. Nothing is written when Data
		/// is absent, decodes to nothing, or the malware check flags it. Malformed JSON or base64
		/// throws.
		/// </summary>
		public static void SaveSecureMessageAttachmentToFile(string contentString, string fileName)
		{
			JObject aux = JObject.Parse(contentString);
			if (aux["Data"] == null)
				return;

			var bytes = Convert.FromBase64String(aux["Data"].ToString());

			if (bytes.IsNullOrEmpty())
				return;
			if (MalwareHelper.IsMalware(bytes, fileName))
				return;

			File.WriteAllBytes(fileName, bytes);
		}

		public static bool SaveToFile(AttachmentItem item, string fileName, bool open)
		{
			if (item == null)
				return false;

			if (string.IsNullOrEmpty(fileName))
				return false;

			byte[] bytes;

			// The wait indicator covers only the download, not the write or the launch.
			using (new WaitProgressHandler(MsgResources.DownloadingAttachment, 200))
			{
				bytes = ConnectionManager.DataSource.Attachment.GetDocument(item);
			}

			if (bytes.IsNullOrEmpty())
				return false;

			// The write sits outside the try, so disk errors reach the caller. Only a failure to
			// launch the file is logged and turned into false.
			File.WriteAllBytes(fileName, bytes);

			try
			{
				
				if (open)
				{
					// The path is quoted so a name with spaces stays one argument.
					ProcessManager.Start(fileName.QuoteString(),"", true);
				}

				return true;
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				return false;
			}
		}

		/// <summary>
		/// Enum.Parse here is case-sensitive and throws ArgumentException for a name that is not in
		/// the enum.
		/// </summary>
		public static PrivateAttachmentType ToPrivateAttachmentTypeEnum(string privateAttachmentType)
		{
			if (string.IsNullOrEmpty(privateAttachmentType))
			{
				return PrivateAttachmentType.None;
			}

			return (PrivateAttachmentType)Enum.Parse(typeof(PrivateAttachmentType), privateAttachmentType);
		}

		/// <summary>
		/// Mirrors ToPrivateAttachmentTypeEnum: None maps to an empty string, so a round trip keeps
		/// the value.
		/// </summary>
		public static string ToPrivateAttachmentTypeString(PrivateAttachmentType privateAttachmentType)
		{
			if (privateAttachmentType == PrivateAttachmentType.None)
			{
				return string.Empty;
			}

			return privateAttachmentType.ToString();
		}

		// The front end's engine-first call forms.
		public static Guid? AddAttachment(ConnectionEngine engine, Connection currentConnection, string[] attachmentFileNames = null) => AddAttachment(currentConnection, attachmentFileNames);

		public static bool CanAddEditDelete(ConnectionEngine engine, Connection connection) => CanAddEditDelete(connection, engine);

		public static SortableBindingList<AttachmentItem> GetAttachments(ConnectionEngine engine, Connection connection) => GetAttachments(connection, engine);

		/// <summary>
		/// This overload and the View overload below do not pass the engine on, so SaveToFile reads
		/// from ConnectionManager.DataSource.
		/// </summary>
		public static bool SaveToFile(ConnectionEngine engine, AttachmentItem item, string fileName, bool open = false) => SaveToFile(item, fileName, open);

		public static void View(ConnectionEngine engine, AttachmentItem item) => View(item);

		/// <summary>
		/// Saves the item to a file, then opens that file as a temporary dynamic embedded-document
		/// connection.
		/// </summary>
		public static void View(AttachmentItem item)
		{
			if (item == null)
				return;

			string tempFile;

			string defaultPath = OptionManager.Options.DefaultSaveAsDocumentPath;
			if (String.IsNullOrEmpty(defaultPath) || !Directory.Exists(defaultPath))
			{
				defaultPath = FileManager.TempDirectory;
			}

			tempFile = Path.Combine(defaultPath, Path.GetFileName(item.Filename) ?? string.Empty);

			// An existing read-only copy is made writable so SaveToFile can overwrite it. If that
			// fails, a GUID name with the same extension is used instead.
			if (File.Exists(tempFile))
			{
				if (FileUtils.FileIsReadOnly(tempFile))
				{
					try
					{
						File.SetAttributes(tempFile, FileAttributes.Normal);
					}
					catch (Exception)
					{
						tempFile = Path.Combine(defaultPath, Guid.NewGuid() + Path.GetExtension(item.Filename));
					}
				}
			}

			if (!SaveToFile(item, tempFile, false))
				return;

			// The connection is built in memory from a clone of the item's document, so setting
			// Filename and the File data mode leaves the item unchanged. Embedded and Undocked
			// items both open inside the application; Undocked ones also open undocked.
			Connection conn = new Connection();
			conn.Name = item.Title;
			conn.ConnectionType = ConnectionType.EmbeddedDocument;
			conn.Document = item.Document.Clone();
			conn.Document.Filename = tempFile;
			conn.Document.DocumentDataMode = DocumentDataMode.File;
			conn.OpenEmbedded = item.DisplayMode == ConnectionDisplayMode.Embedded || item.DisplayMode == ConnectionDisplayMode.Undocked;
			conn.Undocked = item.DisplayMode == ConnectionDisplayMode.Undocked;
			conn.IsDynamic = true;

			ConnectionManager.OpenConnection(conn, new OpenConnectionParameter());
		}

		/// <summary>
		/// Returns null unless the dialog callback assigns the chosen paths.
		/// </summary>
		private static string[] OpenFiles()
		{
			string[] attachmentFileNames = null;

			UIService.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, true, v => { attachmentFileNames = v; });

			return attachmentFileNames;
		}
	}
}
