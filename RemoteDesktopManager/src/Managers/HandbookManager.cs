/*
 * Static helpers for handbook (documentation) pages attached to connections: exporting and caching
 * their images, writing pages to disk, building default pages and links, resolving inherited
 * documentation settings, and reordering, renaming, reverting and saving pages. Most editing
 * helpers change the page objects in memory, stamp modification info through
 * UpdatePageModifiedInfo, then persist each page through UpdatePageInDataSource. That call ends in
 * RefreshAndReload, so every saved page triggers a connection refresh and a main view reload. The
 * inheritance resolvers share one pattern: an explicit value on the connection wins; otherwise the
 * inherited groups are scanned from the end of their array for the first explicit value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class HandbookManager
    {
        /// <summary>
        /// False when no UI data source is current; otherwise the current source's handbook decides
        /// whether external documentation is supported.
        /// </summary>
        public static bool IsExternalSupported
        {
            get
            {
                var dataSource = DataSourceManager.CurrentUIDataSource;
                if (dataSource == null)
                    return default(bool);
                return dataSource.Handbook.IsExternalSupported;
            }
        }

        /// <summary>
        /// Uses the given data source, or falls back to the current UI one; false when both are
        /// null.
        /// </summary>
        public static bool IsSupported(BaseConnectionDataSource dataSource = null)
        {
            return (dataSource ?? DataSourceManager.CurrentUIDataSource)?.Handbook.IsSupported ?? false;
        }

        /// <summary>
        /// Same null fallback as IsExternalSupported, but reports whether the current documentation
        /// type is supported.
        /// </summary>
        public static bool IsSupportedDocumentationType
        {
            get
            {
                var dataSource = DataSourceManager.CurrentUIDataSource;
                if (dataSource == null)
                    return default(bool);
                return dataSource.Handbook.IsSupportedDocumentationType;
            }
        }

        public const string COMMAND_OPEN_SESSION = "open-session";

        /// <summary>
        /// Caches image attachments as files named by their IDString in an "images" folder under
        /// the HTML asset path. A file that already exists is left untouched, so each image is
        /// written once. The bytes come either from the attachment itself, dropped to null when the
        /// malware check flags it, or from ConnectionManager.DataSource. A null result writes
        /// nothing.
        /// </summary>
        public static void CacheImages(AttachmentItem[] images, bool useAttachmentDataInImage)
        {
            // The folder is created before the loop so File.WriteAllBytes has a target directory.
            string imageFolder = FileUtils.Combine(FileManager.HtmlAssetPath, "images");
            FileUtils.EnsureDirectoryExists(imageFolder);
            foreach (AttachmentItem image in images)
            {
                string imagePath = FileUtils.Combine(imageFolder, image.IDString);
                if (!File.Exists(imagePath))
                {
                    byte[] data = useAttachmentDataInImage 
                        ? (!MalwareHelper.IsMalware(image.AttachmentData, image.Filename) ? image.AttachmentData : null)
                        : ConnectionManager.DataSource.Attachment.GetDocument(image, false);
                    if (data != null && imagePath != null)
                        File.WriteAllBytes(imagePath, data);
                }
            }
        }

        /// <summary>
        /// Rewrites image references such as ![logo](image:&lt;guid&gt;) into ./logo, using the
        /// platform separator, so exported markdown points at files named after the image's alt
        /// text. Null text or connection yields an empty string. Trace: for
        /// "![logo](image:&lt;guid&gt;)", "image:" is at 8 and the text after "![" starts at 2. The
        /// ']' is at 6, so the name is "logo". The 42-character "image:&lt;guid&gt;" is replaced
        /// everywhere by "./logo", giving "![logo](./logo)".
        /// </summary>
        public static string ChangeImagesToRelativePathForExport(string text, Connection connection)
        {
            if (text == null || connection == null)
                return string.Empty;

            // Image line has a fix size: ![name](image:dbe13b20-96f2-4fca-ada7-57b436255682)
            // The IDs are GUID, therefor 36 characters
            const int expectedImageLineLength = 42;
            int index = 0;
            // Each pass advances past the next "![" so the alt-text start keeps pace with the
            // "image:" matches.
            int indexPreviousText = 0; // For perf reason (avoid searching from the beginning)

            do
            {
                index = text.IndexOf("image:", index, StringComparison.Ordinal);
                indexPreviousText = text.IndexOf("![", indexPreviousText, StringComparison.Ordinal) + 2;

                if (index != -1)
                {
                    // End of the alt text, used below to cut out the image name.
                    int indexNext = text.IndexOf(']', indexPreviousText);

                    // Only treats "image:" as a reference when it comes after the alt text it is
                    // paired with.
                    if (index >= indexPreviousText)
                    {
                        string imageLine = null;

                        //Validate if "image:" is a GUID
                        if ((index + expectedImageLineLength) < text.Length && (Guid.TryParse(text.Substring(index + "image:".Length, 36), out Guid outputGuid)))
                        {
                            imageLine = text.Substring(index, expectedImageLineLength);
                        }

                        if (imageLine != null)
                        {
                            try
                            {
                                // Substring can throw when the ']' position is missing or out of
                                // range; the catch only logs at debug level and keeps the original
                                // text.
                                string oldImageName = text.Substring(indexPreviousText, indexNext - indexPreviousText);
                                text = text.Replace(imageLine, $".{Path.DirectorySeparatorChar}" + oldImageName);
                            }
                            catch (Exception ex)
                            {
                                //error already handled
                                LogManager.LogDebug(ex, false, true);
                            }
                        }
                    }

                    // The search moves on by one so the same place is not matched again.
                    index++; // Move to the last index and avoid string comparison on already modified string
                }
            } while (index != -1);

            return text;
        }

        /// <summary>
        /// Persists a new page through the engine's data source, then refreshes connections and
        /// reloads the main view. Null arguments do nothing.
        /// </summary>
        public static void CreateHandbookPage(ConnectionEngine engine, ConnectionHandbookPage handbookPage)
        {
            if (engine == null || handbookPage == null)
                return;

            engine.DataSource.Handbook.CreateHandbookPage(handbookPage);
            RefreshAndReload(engine);
        }

        /// <summary>
        /// Asks for confirmation, then removes the page from the caller's list, the data source and
        /// the connection's offline embedded copy. Returns false on null arguments or when the user
        /// declines. The connection argument is dereferenced without a null check.
        /// </summary>
        public static bool Delete(ConnectionEngine engine, ConnectionHandbookPage page, List<ConnectionHandbookPage> pageList, Connection connection)
        {
            if (engine == null || page == null || pageList == null)
                return false;

            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.AreYouSureYouWantToDelete, page.DisplayName)))
                return false;

            pageList.Remove(page);
            ConnectionManager.DataSource.Handbook.DeleteHandbookPage(page);
            connection.OfflineEmbeddedDataInfo?.RemoveDocumentationPage(page.ID);

            RefreshAndReload(engine);
            return true;
        }

        /// <summary>
        /// Shared tail of every save path here: refreshes the engine's connections, then reloads
        /// the whole connection view in the main form.
        /// </summary>
        public static void RefreshAndReload(ConnectionEngine engine)
        {
            if (engine == null)
                return;

            ConnectionManager.RefreshConnections(engine);
            UIManager.FrmMain.LoadAllConnectionView(true);
        }

        /// <summary>
        /// Writes markdown text to basePath/pathInRDM/&lt;page name&gt;.md, choosing a free
        /// numbered name when the file exists. Returns false for empty text, a missing base path
        /// (unless ignoreExistingBasePath) or a folder that could not be created.
        /// </summary>
        public static bool ExportFileToDestination(string text, ConnectionHandbookPage connectionHandbookPage, string basePath, string pathInRDM, bool ignoreExistingBasePath = false)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            if (string.IsNullOrEmpty(basePath) || (!Directory.Exists(basePath) && !ignoreExistingBasePath))
                return false;

            // The trailing separator makes FileInfo below treat the whole combined path as a
            // folder, so its Directory is that folder itself.
            if (!string.IsNullOrEmpty(pathInRDM) && !pathInRDM.EndsWith(Path.DirectorySeparatorChar))
                pathInRDM += Path.DirectorySeparatorChar;

            var fileFolder = FileUtils.Combine(basePath, pathInRDM ?? string.Empty);
            if (!Directory.Exists(fileFolder))
            {
                // Creating FileInfo.Directory builds the missing folder chain; the existence check
                // afterwards catches a failed or null directory.
                var dirName = new FileInfo(fileFolder).Directory;
                dirName?.Create();
                if (!Directory.Exists(fileFolder))
                    return false;
            }

            var fileName = FileUtils.Combine(fileFolder, connectionHandbookPage.Name + ".md");
            var fileNameWithoutExt = FileUtils.GetFileNameWithoutExtension(fileName);
            int i = 0;
            // Tries "name (1).md" through "name (99).md". Once i passes 99 the loop stops and the
            // last candidate tried is written, even if it exists.
            while (File.Exists(fileName))
            {
                i++;
                if (i > 99)
                    break;

                fileName = FileUtils.Combine(fileFolder, $"{fileNameWithoutExt} ({i}){".md"}");
            }

            if (fileName != null)
                File.WriteAllText(fileName, text);

            return true;
        }

        /// <summary>
        /// Builds an unsaved page for the connection with empty name and both creation and
        /// modification stamped with the current Windows user, logged user and UTC time. BuiltIn
        /// takes the resource template. CustomTemplate takes the root's template whose ID matches
        /// the default custom template ID; if none matches, Data stays as constructed. Any other
        /// case, including CustomTemplate with no templates, gets empty data.
        /// </summary>
        public static ConnectionHandbookPage GetConnectionDefaultPage(Connection connection, HandbookTemplateType templateType, ConnectionEngine engine)
        {
            var page = new ConnectionHandbookPage();

            page.ConnectionID = connection.IDString;

            page.Name = string.Empty;
            if (templateType == HandbookTemplateType.BuiltIn)
                page.Data = MsgResources.DocumentationDefaultTemplate;
            else if (templateType == HandbookTemplateType.CustomTemplate && engine.RootConnection.Root.HandbookTemplates != null && engine.RootConnection.Root.HandbookTemplates.Length > 0)
            {
                var template = engine.RootConnection.Root.HandbookTemplates.FirstOrDefault(x => x.ID == engine.RootConnection.Root.HandbookDefaultCustomTemplateID);
                if (template != null)
                    page.Data = template.Data;
            }
            else
                page.Data = string.Empty;

            page.CreationDate = DateTime.UtcNow;
            page.CreationUsername = SecurityManager.CurrentWindowsUserName;
            page.CreationLoggedUsername = engine.Context.User.CurrentLoggedUserName;
            page.ModifiedDate = DateTime.UtcNow;
            page.ModifiedUsername = SecurityManager.CurrentWindowsUserName;
            page.ModifiedLoggedUsername = engine.Context.User.CurrentLoggedUserName;

            return page;
        }

        /// <summary>
        /// Produces a markdown link whose text is the page's ToString and whose target is a
        /// page:&lt;ID&gt; reference; null gives an empty string.
        /// </summary>
        public static string GetHandbookPageLink(ConnectionHandbookPage handbookPage)
        {
            if (handbookPage == null)
                return string.Empty;

            return $"[{handbookPage}](<ref \"page:{handbookPage.ID}\">)";
        }

        /// <summary>
        /// Resolves whether the documentation tab is shown. An explicit Yes or No on the connection
        /// wins. Otherwise inherited groups are scanned from the end of the array; null or
        /// Inherited groups are skipped and the first Yes or No wins. A null connection, or no
        /// explicit group value, yields Yes.
        /// </summary>
        public static SecurityRoleOverride GetInheritedDocumentationTabVisibility(Connection connection, ConnectionEngine engine = null)
        {
            if (connection == null)
                return SecurityRoleOverride.Yes;

            switch (connection.ShowDocumentationTab)
            {
                case SecurityRoleOverride.Yes:
                    return SecurityRoleOverride.Yes;
                case SecurityRoleOverride.No:
                    return SecurityRoleOverride.No;
            }

            // Indirect inheritance is included unless the connection's credential mode is
            // OnlyDirect, and the same rule selects groups in the other resolvers.
            var getIndirect = connection.CredentialInheritedMode != CredentialInheritedMode.OnlyDirect;

            if (engine == null)
                engine = EngineCurrencyManager.EngineOrDefault(connection);

            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, getIndirect, engine);
            for (int i = groups.Length - 1; i > -1; i--)
            {
                var group = groups[i];
                if (group == null)
                    continue;

                if (group.ShowDocumentationTab == SecurityRoleOverride.Inherited)
                    continue;

                switch (group.ShowDocumentationTab)
                {
                    case SecurityRoleOverride.Yes:
                        return SecurityRoleOverride.Yes;
                    case SecurityRoleOverride.No:
                        return SecurityRoleOverride.No;
                }
            }

            return SecurityRoleOverride.Yes;
        }

        /// <summary>
        /// Resolves variable support for documentation. A null connection returns Inherited, and
        /// explicit Yes or No on the connection wins. For Default or Inherited, the groups are
        /// scanned from the end. A group is skipped when its documentation type is Inherited or its
        /// variable setting is Default or Inherited. An unrecognised group value returns None, as
        /// do exhausted groups and any other connection value.
        /// </summary>
        public static DocumentationVariableSupport GetInheritedDocumentationVariableSupport(Connection connection, ConnectionEngine engine = null)
        {
            if (connection == null)
            {
                return DocumentationVariableSupport.Inherited;
            }

            switch (connection.DocumentationVariables)
            {
                case DocumentationVariableSupport.Yes:
                    return DocumentationVariableSupport.Yes;
                case DocumentationVariableSupport.No:
                    return DocumentationVariableSupport.No;
                case DocumentationVariableSupport.Default:
                case DocumentationVariableSupport.Inherited:
                    if (engine == null)
                        engine = EngineCurrencyManager.EngineOrDefault(connection);

                    var getIndirect = connection.CredentialInheritedMode != CredentialInheritedMode.OnlyDirect;

                    var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, getIndirect, engine);
                    for (int i = groups.Length - 1; i > -1; i--)
                    {
                        var group = groups[i];
                        if (group == null)
                            continue;

                        if (group.DocumentationType == DocumentationType.Inherited)
                            continue;

                        switch (group.DocumentationVariables)
                        {
                            case DocumentationVariableSupport.Default:
                                continue;
                            case DocumentationVariableSupport.Inherited:
                                continue;
                            case DocumentationVariableSupport.Yes:
                                return DocumentationVariableSupport.Yes;
                            case DocumentationVariableSupport.No:
                                return DocumentationVariableSupport.No;
                            default:
                                return DocumentationVariableSupport.None;
                        }
                    }

                    return DocumentationVariableSupport.None;
            }
            return DocumentationVariableSupport.None;
        }

        /// <summary>
        /// Resolves the documentation type. None, EmbeddedRDM or External on the connection wins;
        /// any other value falls through to the group scan. The scan skips null and Inherited
        /// groups and returns the first of the three values it meets. A null connection or no
        /// explicit group value yields EmbeddedRDM.
        /// </summary>
        public static DocumentationType GetInheritedDocumentationType(Connection connection, ConnectionEngine engine = null)
        {
            if (connection == null)
                return DocumentationType.EmbeddedRDM;

            switch (connection.DocumentationType)
            {
                case DocumentationType.None:
                    return DocumentationType.None;
                case DocumentationType.EmbeddedRDM:
                    return DocumentationType.EmbeddedRDM;
                case DocumentationType.External:
                    return DocumentationType.External;
            }

            if (engine == null)
                engine = EngineCurrencyManager.EngineOrDefault(connection);

            var getIndirect = connection.CredentialInheritedMode != CredentialInheritedMode.OnlyDirect;

            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, getIndirect, engine);
            for (int i = groups.Length - 1; i > -1; i--)
            {
                var group = groups[i];
                if (group == null)
                    continue;

                if (group.DocumentationType == DocumentationType.Inherited)
                    continue;

                switch (group.DocumentationType)
                {
                    case DocumentationType.None:
                        return DocumentationType.None;
                    case DocumentationType.EmbeddedRDM:
                        return DocumentationType.EmbeddedRDM;
                    case DocumentationType.External:
                        return DocumentationType.External;
                }
            }

            return DocumentationType.EmbeddedRDM;
        }

        /// <summary>
        /// Swaps the page at index with the next one and persists both, sharing one modification
        /// time. The caller must pass the page that sits at index. Trace with [A,B,C] and index 0:
        /// inserting A at 2 gives [A,B,A,C], removing index 0 gives [B,A,C]. The entries now at 0
        /// and 1 are saved. The last position returns false.
        /// </summary>
        public static bool MoveDown(ConnectionEngine engine, ConnectionHandbookPage page, List<ConnectionHandbookPage> pageList, int index)
        {
            if (engine == null || page == null || pageList == null || index >= pageList.Count - 1)
                return false;

            pageList.Insert(index + 2, page);
            pageList.RemoveAt(index);
            pageList.RebuildSortPriority();

            var modifiedPages = new[] { pageList[index], pageList[index+1] };
            var modifiedDate = DateTime.UtcNow;
            modifiedPages.ForEach(p =>
            {
                UpdatePageModifiedInfo(p, engine, modifiedDate);
                UpdatePageInDataSource(engine, p);
            });
            return true;
        }

        /// <summary>
        /// Mirror of MoveDown. With [A,B,C] and index 2, inserting C at 1 gives [A,C,B,C], removing
        /// index 3 gives [A,C,B]. Entries 2 and 1 get the new priorities and are saved; index 0
        /// returns false.
        /// </summary>
        public static bool MoveUp(ConnectionEngine engine, ConnectionHandbookPage page, List<ConnectionHandbookPage> pageList, int index)
        {
            if (engine == null || page == null || pageList == null || index < 1)
                return false;

            pageList.Insert(index - 1, page);
            pageList.RemoveAt(index + 1);
            pageList.RebuildSortPriority();

            var modifiedPages = new[] { pageList[index], pageList[index - 1] };
            var modifiedDate = DateTime.UtcNow;
            modifiedPages.ForEach(p =>
            {
                UpdatePageModifiedInfo(p, engine, modifiedDate);
                UpdatePageInDataSource(engine, p);
            });
            return true;
        }

        /// <summary>
        /// Sets each page's SortPriority to its list position, 0 to Count-1, so priorities follow
        /// the current list order.
        /// </summary>
        public static void RebuildSortPriority(this List<ConnectionHandbookPage> pages)
        {
            if (pages == null)
                return;

            int count = pages.Count;
            for (int i = 0; i < count; i++)
            {
                pages.ElementAt(i).SortPriority = i;
            }
        }

        /// <summary>
        /// Same renumbering for templates.
        /// </summary>
        public static void RebuildSortPriority(this List<HandbookTemplate> templates)
        {
            if (templates == null)
                return;

            int count = templates.Count;
            for (int i = 0; i < count; i++)
            {
                templates.ElementAt(i).SortPriority = i;
            }
        }

        /// <summary>
        /// Prompts for a new name, seeded with the current one. A cancelled or empty answer returns
        /// false. So does a name equal, ignoring case, to another page's DisplayName. Reference
        /// equality excludes the page itself, so it can keep its own name with different casing.
        /// </summary>
        public static bool Rename(ConnectionEngine engine, ConnectionHandbookPage page, List<ConnectionHandbookPage> pageList)
        {
            if (engine == null || page == null || pageList == null)
                return false;

            var name = UIManager.ShowTextFieldDialog(UIResources.lblRename, page.Name);

            if (string.IsNullOrEmpty(name))
                return false;

            if (pageList.Any(x => !ReferenceEquals(x, page) && string.Equals(x.DisplayName, name, StringComparison.CurrentCultureIgnoreCase)))
            {
                UIManager.ShowMessage(MsgResources.ThisNameAlreadyExists);
                return false;
            }

            page.Name = name;
            UpdatePageModifiedInfo(page, engine);
            UpdatePageInDataSource(engine, page);
            return true;
        }

        /// <summary>
        /// Copies name and content from the history entry onto the live page, then saves it as a
        /// normal modification.
        /// </summary>
        public static void RevertPage(ConnectionEngine engine, ConnectionHandbookPage selectedPage, ConnectionHandbookPageHistory historyPage)
        {
            if (engine == null || historyPage == null || selectedPage == null)
                return;

            selectedPage.Name = historyPage.Name;
            selectedPage.Data = historyPage.Data;

            UpdatePageModifiedInfo(selectedPage, engine);
            UpdatePageInDataSource(engine, selectedPage);
        }

        /// <summary>
        /// Saves one page and, when the source keeps page summaries, also sends that page's
        /// summary. A source without a handbook is skipped, with no refresh.
        /// </summary>
        public static void UpdatePageInDataSource(ConnectionEngine engine, ConnectionHandbookPage handbookPage)
        {
            if (engine == null || handbookPage == null)
                return;

            var dataSource = engine.DataSource;

            if (dataSource.Handbook == null)
                return;

            dataSource.Handbook.UpdateHandbookPage(handbookPage);

            if (dataSource.SupportHandbookPageSummaries)
            {
                dataSource.Handbook.UpdateHandbookPageSummaries(new[] { new ConnectionHandbookPageSummary(handbookPage) });
            }

            RefreshAndReload(engine);
        }

        /// <summary>
        /// Brings the data source in line with the given pages for a connection: pages with unknown
        /// IDs are created, and changed ones are updated. Stored pages missing from the array are
        /// not deleted. The group is made non-virtual before any page is written.
        /// </summary>
        public static void SaveHandbookPagesToConnection(ConnectionHandbookPage[] handbookPages, Connection connection, BaseConnectionDataSource dataSource = null)
        {
            if (handbookPages == null || connection == null)
                return;

            if (dataSource == null)
                dataSource = DataSourceManager.FromConnection(connection);

            if (dataSource.Handbook == null)
                return;

            GroupConnectionTypeManager.EnsureNonVirtualGroup(connection);

            var existingPages = dataSource.Handbook.GetHandbookPages(connection) ?? Array.Empty<ConnectionHandbookPage>();

            // Create or update pages
            if (dataSource.SupportHandbookPageSummaries)
            {
                foreach (var handbookPage in handbookPages)
                {
                    // With summaries supported, only content changes trigger a full update. Name,
                    // order and default flags reach the store through the summaries sent for every
                    // page below.
                    var existingPage = existingPages.FirstOrDefault(x => x.ID == handbookPage.ID);

                    if (existingPage == null)
                    {
                        // New page
                        dataSource.Handbook.CreateHandbookPage(handbookPage);
                    }
                    else if (existingPage.Data != handbookPage.Data)
                    {
                        dataSource.Handbook.UpdateHandbookPage(handbookPage, connection);
                        // An updated page's offline embedded copy is dropped.
                        connection.OfflineEmbeddedDataInfo?.RemoveDocumentationPage(handbookPage.ID);
                    }
                }

                // Send page summaries
                var handbookPageSummaries = handbookPages.Select(p => new ConnectionHandbookPageSummary(p)).ToArray();
                dataSource.Handbook.UpdateHandbookPageSummaries(handbookPageSummaries);
            }
            else
            {
                foreach (var handbookPage in handbookPages)
                {
                    // Without summaries, the full update carries every field, so name, order and
                    // default changes are compared here as well.
                    var existingPage = existingPages.FirstOrDefault(x => x.ID == handbookPage.ID);
                    if (existingPage == null)
                    {
                        // New page
                        dataSource.Handbook.CreateHandbookPage(handbookPage);
                    }
                    else if (existingPage.Data != handbookPage.Data ||
                             existingPage.Name != handbookPage.Name ||
                             existingPage.SortPriority != handbookPage.SortPriority ||
                             existingPage.Default != handbookPage.Default)
                    {
                        dataSource.Handbook.UpdateHandbookPage(handbookPage, connection);
                        connection.OfflineEmbeddedDataInfo?.RemoveDocumentationPage(handbookPage.ID);
                    }
                }
            }

            RefreshAndReload(dataSource.Engine);
        }

        /// <summary>
        /// Runs the data source's content filter, then keeps only pages whose connection the engine
        /// can find and the role can view and read. An empty filter or a null result gives an empty
        /// array.
        /// </summary>
        public static ConnectionHandbookPage[] SearchPages(Connection connection, string filter, ConnectionEngine engine = null)
        {
            if (string.IsNullOrEmpty(filter))
                return Array.Empty<ConnectionHandbookPage>();

            engine ??= EngineCurrencyManager.EngineOrDefault(connection);

            var list = new List<ConnectionHandbookPage>();
            var pages = engine.DataSource.Handbook.GetHandbookPagesWithDataFilter(connection, filter);

            if (pages == null)
                return list.ToArray();

            // Read once, then reused for every visibility check in the loop.
            var viewRootDefault = engine.Role.CanViewRootDefault;
            foreach (var page in pages)
            {
                var connectionRDM = engine.FindConnection(page.ConnectionID);
                if (connectionRDM == null || !engine.Role.CanView(connectionRDM, viewRootDefault) || !engine.Role.HasAccess(connectionRDM, SecurityRoleRight.Read))
                    continue;

                list.Add(page);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Clears Default on every page that had it and saves each of those. The chosen page is
        /// only marked in memory unless saveNewDefault is true. A page that was already default is
        /// cleared, set back to true and saved.
        /// </summary>
        public static bool SetAsDefault(ConnectionEngine engine, ConnectionHandbookPage page, List<ConnectionHandbookPage> pageList, bool saveNewDefault = false)
        {
            if (engine == null || page == null || pageList == null)
                return false;

            var modifiedPages = new List<ConnectionHandbookPage>();
            foreach (var pageEntry in pageList)
            {
                if (pageEntry.Default)
                {
                    pageEntry.Default = false;
                    modifiedPages.Add(pageEntry);
                }
            }

            page.Default = true;
            if (saveNewDefault)
                modifiedPages.Add(page);

            modifiedPages.ForEach(p =>
            {
                UpdatePageModifiedInfo(p, engine);
                UpdatePageInDataSource(engine, p);
            });
            return true;
        }

        /// <summary>
        /// Copies the pages, then orders by SortPriority; OrderBy is stable, so equal priorities
        /// keep their input order. Null gives an empty sequence.
        /// </summary>
        public static IEnumerable<ConnectionHandbookPage> SortPages(this IEnumerable<ConnectionHandbookPage> pages)
        {
            if (pages == null)
                return Array.Empty<ConnectionHandbookPage>();

            var tempPages = new List<ConnectionHandbookPage>();
            tempPages.AddRange(pages);
            return tempPages.OrderBy(x => x.SortPriority);
        }

        /// <summary>
        /// List.Sort is not stable, so templates with equal priorities may change relative order.
        /// </summary>
        public static IEnumerable<HandbookTemplate> SortTemplates(this IEnumerable<HandbookTemplate> templates)
        {
            if (templates == null)
                return Array.Empty<HandbookTemplate>();

            var tempTemplates = new List<HandbookTemplate>();
            tempTemplates.AddRange(templates);
            tempTemplates.Sort((x, y) => x.SortPriority.CompareTo(y.SortPriority));  // Do not use x - y, it can lead to overflow.
            return tempTemplates;
        }

        /// <summary>
        /// Uses the given time, or now in UTC, so a batch of pages can share one timestamp. The
        /// engine is dereferenced for the logged user name and must not be null.
        /// </summary>
        public static void UpdatePageModifiedInfo(ConnectionHandbookPage handbookPage, ConnectionEngine engine, DateTime? dateTime = null)
        {
            if (handbookPage == null)
                return;

            handbookPage.ModifiedDate = dateTime ?? DateTime.UtcNow;
            handbookPage.ModifiedUsername = SecurityManager.CurrentWindowsUserName;
            handbookPage.ModifiedLoggedUsername = engine.Context.User.CurrentLoggedUserName;
        }
    }
}
