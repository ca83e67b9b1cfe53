/*
 * Turns a collected machine inventory into two views at once: nodes appended to a TreeList and an
 * HTML report string. GetSystemInformationHtml walks the sections in a fixed order. Each section
 * helper reads its items by reflection, turns each property into a label and a display string
 * through GetLabelForProp and GetValue, and writes tree nodes and HTML rows side by side. Sections
 * with several helpers share one list of HTML rows, and WriteItemContentHtmlCol flushes that list
 * into the report as one titled block. Other entry points load a saved inventory from a file,
 * compare two inventory XML strings while ignoring fields named in a fixed list, and build an
 * InventorySystemInformation from a property-list report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Resources;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Stateless helper: every method works only on its arguments, so the tree, the builders and
    /// the inventory object passed in are the only state shared between calls.
    /// </summary>
    public static class InventoryManager
    {
        /// <summary>
        /// Returns an empty string when there is no inventory; otherwise it appends every non-empty
        /// section to the tree and returns a full HTML page. The title is used as the page title
        /// and as the first part of each section's subtitle.
        /// </summary>
        public static string GetSystemInformationHtml(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.InventorySystemInformation remoteSystemInformation, string title, bool showSystemInformations, TreeList tree)
        {
            if (remoteSystemInformation == null)
            {
                return string.Empty;
            }

            // HTML header and body
            StringBuilder htmlHeader = new StringBuilder();
            // Collects the body sections; the header builder receives the head, the stylesheet and
            // then this body.
            StringBuilder html = new StringBuilder();

            // The body content starts with the shared Strings.DivContent markup, and every section
            // below appends after it.
            html.AppendLine(Strings.DivContent);

            // Table header
            StringBuilder htmlTable = new StringBuilder();

            // Computer
            AppendSystem(tree, remoteSystemInformation, title, html);

            // Processor
            AppendSection(tree, remoteSystemInformation?.Processors?.ToArray(), html, UIResources.gbProcessor, title, "Name", "Processor", SvgNames.Processor);

            // Memory
            AppendMemory(tree, remoteSystemInformation, title, html);

            // CDRom
            AppendSection(tree, remoteSystemInformation?.CDRoms?.ToArray(), html, UIResources.gbCDRom, title, "Name", "CDRom", SvgNames.Disk);

            // SoundDevice
            AppendSection(tree, remoteSystemInformation?.SoundDevice?.ToArray(), html, UIResources.gbSound, title, "Name", "Sound", SvgNames.Sound);

            // Video
            AppendSection(tree, remoteSystemInformation?.Videos?.ToArray(), html, UIResources.gbVideo, title, "Name", "Video", SvgNames.Video);

            // Monitor
            AppendSection(tree, remoteSystemInformation?.Monitors?.ToArray(), html, UIResources.gbMonitors, title, "Name", "Monitors", SvgNames.Session);

            // Devices
            AppendDevices(tree, remoteSystemInformation, title, html);

            // LogicalDrives
            AppendSection(tree, remoteSystemInformation?.LogicalDrives?.ToArray(), html, UIResources.gbLogicalDrives, title, "Name", "LogicalDrives", SvgNames.Drive);

            // NetworkAdapters
            AppendSection(tree, remoteSystemInformation?.NetworkAdapters?.ToArray(), html, UIResources.gbNetworkAdapters, title, "Description", "NetworkAdapters", SvgNames.Network);

            // Shares
            AppendSection(tree, remoteSystemInformation?.Shares?.ToArray(), html, UIResources.lblShares, title, "Name", "Shares", SvgNames.Share);

            // StartUps
            AppendSection(tree, remoteSystemInformation?.StartUps?.ToArray(), html, UIResources.gbStartUp, title, "Name", "StartUp", SvgNames.StartUp);

            // Printer
            AppendPrinter(tree, remoteSystemInformation, title, html);

            // LocalAccounts
            AppendSection(tree, remoteSystemInformation?.LocalAccounts?.ToArray(), html, UIResources.gbLocalAccounts, title, "Name", "Account", SvgNames.Account);

            // Product
            AppendProduct(tree, remoteSystemInformation, title, html);

            // Services
            AppendServices(tree, remoteSystemInformation, title, html);

            // Hotfixes 
            AppendHotfixes(tree, remoteSystemInformation, title, html);

            // Closing sections
            HtmlExportManager.WriteItemContentEnd(htmlTable);

            // Building
            htmlHeader.AppendLine("<html>")
                .AppendLine("<head>")
                .AppendFormat(Strings.HtmlTitle, title);

            // The stylesheet follows the current UI theme, so the same inventory renders
            // differently in dark and light themes.
            var cssText = UIService.Theme == Theme.Dark ? "report-v1-dark.css" : "report-v1.css";
            // The CSS text is fetched by file name and passed through PrepareCssText before it is
            // placed inside the head element.
            string cssData = ManifestManager.PrepareCssText(
                Daldevel.RemoteDesktopManager.Business.ReportDescriptor.GetCssText(cssText, new Guid("00000000-0000-0000-0000-000000000000"), true));
            // Assembly order matters: head and CSS, then the body sections, then the markup
            // written into htmlTable by WriteItemContentEnd, then the closing table, div, body and
            // html tags.
            htmlHeader.Append(cssData).AppendLine().AppendLine($"</head>").AppendLine("<body>").Append(html.Append(htmlTable)).AppendLine("</table>")
                .AppendLine("  </div>")
                .AppendLine("</body>")
                .AppendLine("</html>");

            return htmlHeader.ToString();
        }

        /// <summary>
        /// Returns false when either string is null, empty or whitespace, so two blank inventories
        /// are never equal. Otherwise both strings lose the nodes listed in
        /// PrepareRemoveCmpComparisonData and are compared as exact, case-sensitive text.
        /// </summary>
        public static bool InventoryIsEqual(string inventory1, string inventory2)
        {
            if (String.IsNullOrWhiteSpace(inventory1) || String.IsNullOrWhiteSpace(inventory2))
            {
                return false;
            }

            // Stripping both sides with the same list means that, for example, two inventories
            // that differ only in FreePhysicalMemory compare as equal.
            var data1 = PrepareRemoveCmpComparisonData(inventory1);
            var data2 = PrepareRemoveCmpComparisonData(inventory2);

            return data1 == data2;
        }

        /// <summary>
        /// Asks the user for one inventory file and deserializes it. Returns null when nothing is
        /// picked, the path is blank, or the file does not load as an InventorySystemInformation.
        /// </summary>
        public static InventorySystemInformation LoadInventorySystemInformation()
        {
            // Captured by the callback below; the method returns whatever the callback has
            // assigned by the time ShowOpenPanel returns.
            InventorySystemInformation systemInformation = null;

            UIService.ShowOpenPanel(
                FilterConsts.INVENTORY_FILTER,
                false,
                (selectPath) =>
                {
                    // Only the first selected path is used, even if more than one arrives.
                    if (selectPath != null && selectPath.Length >= 1)
                    {
                        string path = selectPath[0];
                        if (!string.IsNullOrWhiteSpace(path))
                        {
                            // The "as" cast turns an object of another type into null, so that
                            // case shows the same error as a failed load.
                            systemInformation = SerializationManager.LoadObjectFromFile<InventorySystemInformation>(path) as InventorySystemInformation;

                            if (systemInformation == null)
                            {
                                UIManager.ShowErrorMessage(MsgResources.CouldnTLoadInventoryFile);
                            }
                        }
                    }
                },
                false,
                true);

            return systemInformation;
        }

        /// <summary>
        /// Builds credentials from the connection's prepared tool values and sets isTool to true
        /// when the resulting CredentialInfo is not empty. The connection and its Tools must not be
        /// null.
        /// </summary>
        public static CredentialInfo ResolveInventoryCredentials(Connection connection, out bool isTool)
        {
            CredentialInfo credentialInfo = new CredentialInfo
            {
                UserName = connection.Tools.PreparedUserName,
                Domain = connection.Tools.PreparedDomain,
                Password = connection.Tools.PreparedPassword
            };
            
            // isTool is true whenever any value makes IsEmpty false, so the caller can tell tool
            // credentials were found.
            isTool = !credentialInfo.IsEmpty;

            return credentialInfo;
        }

        /// <summary>
        /// Appends a two-column node (label, value) under the given parent, or at the level
        /// AppendNode uses for a null parent. Returns null and appends nothing when the label or
        /// the value is null. Children of a node that was not created therefore also get null as
        /// their parent, like the section roots.
        /// </summary>
        static TreeListNode AppendTreeNode(TreeList tree, string nodeName1, string nodeValue1 = "", TreeListNode parent = null)
        {
            // GetValue returns null for hidden properties, so this guard is what keeps hidden
            // values out of every tree.
            if (nodeName1 == null || nodeValue1 == null) return null;
            return tree.AppendNode(new[] { nodeName1, nodeValue1 },
                    parent);
        }

        // Board
        private static void AppendBios(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> htmlCol)
        {
            // Writes the BIOS as a block tagged "Bios" with a heading row and one HTML row per
            // visible property, then as a tree node with one child per property. Properties with a
            // blank label or blank value are left out of the tree.
            if (remoteSystemInformation.Bios == null) return;

            htmlCol.Add(HtmlExportManager.GetItemContentStart("Bios"));
            htmlCol.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.gbBios, "", ""), null, "", ""));

            // HTML rows come from AppendObjectChildren, which applies the same blank filters but
            // formats dates with GetRowValueDate instead of FormatManager.
            AppendObjectChildren(remoteSystemInformation.Bios, htmlCol);

            TreeListNode parent = AppendTreeNode(tree, UIResources.gbBios);

            foreach (var prop in remoteSystemInformation.Bios.GetType().GetProperties())
            {
                var propName   = GetLabelForProp(prop);
                var loadedProp = GetValue(prop, remoteSystemInformation.Bios);

                if (String.IsNullOrWhiteSpace(propName)) continue;
                if (String.IsNullOrWhiteSpace(loadedProp)) continue;

                // Only DateTime properties whose text parses back as a date are reformatted; text
                // that fails TryParse is shown unchanged.
                if (prop.PropertyType == typeof(DateTime) && !String.IsNullOrWhiteSpace(loadedProp))
                {
                    if (DateTime.TryParse(loadedProp, out var Date))
                    {
                        loadedProp = FormatManager.FormatDate(Date);
                    }
                }

                AppendTreeNode(tree, propName, loadedProp, parent);
            }
        }
        /// <summary>
        /// Writes one heading row for all motherboards, then the rows of each board one after
        /// another in the same list, with no separator between boards. In the tree each board
        /// becomes a child node named after the board, holding its other properties.
        /// </summary>
        private static void AppendMotherboard(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> htmlCol)
        {
            if (remoteSystemInformation.Motherboards?.Any() != true) return;

            htmlCol.Add(HtmlExportManager.GetItemContentStart("Motherboard"));
            htmlCol.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.gbMotherboard, "", ""), null, "", ""));

            TreeListNode rootNode = AppendTreeNode(tree, UIResources.gbMotherboard);

            foreach (var motherboard in remoteSystemInformation.Motherboards)
            {
                AppendObjectChildren(motherboard, htmlCol);
                // A board with a null Name gets no node, so its properties are appended with a
                // null parent.
                TreeListNode parent = AppendTreeNode(tree, motherboard.Name, String.Empty, rootNode);

                foreach (var prop in motherboard.GetType().GetProperties())
                {
                    var propName   = GetLabelForProp(prop);
                    var loadedProp = GetValue(prop, motherboard);

                    // The Name property is already shown as the parent node.
                    if (prop.Name == nameof(motherboard.Name)) continue;
                    if (String.IsNullOrWhiteSpace(loadedProp)) continue;

                    AppendTreeNode(tree, propName, loadedProp, parent);
                }
            }
        }
        /// <summary>
        /// Writes the operating system block and tree. The tree root shows OSName as its value, and
        /// the Name property is replaced by OSName under the lblName label.
        /// </summary>
        private static void AppendOS(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> htmlCol)
        {
            // Returning here happens before any scaling, so a missing operating system leaves the
            // memory fields untouched.
            if (remoteSystemInformation.OperatingSystem == null) return;

            // These fields are multiplied in place on the caller's object for display and divided
            // back once the rows are built. For example, 4,096 is shown as 4,194,304.
            remoteSystemInformation.OperatingSystem.FreePhysicalMemory *= 1024;
            remoteSystemInformation.OperatingSystem.FreeVirtualMemory *= 1024;
            remoteSystemInformation.OperatingSystem.SizeStoredInPagingFiles *= 1024;
            remoteSystemInformation.OperatingSystem.TotalVirtualMemorySize *= 1024;
            remoteSystemInformation.OperatingSystem.TotalVisibleMemorySize *= 1024;

            // Rows are built while the fields are scaled, so the HTML and the tree both show the
            // multiplied values.
            htmlCol.Add(HtmlExportManager.GetItemContentStart("OperatingSystem"));
            htmlCol.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.gbOS, "", ""), null, "", ""));

            AppendObjectChildren(remoteSystemInformation.OperatingSystem, htmlCol);
            TreeListNode parent = AppendTreeNode(tree, UIResources.gbOS, remoteSystemInformation.OSName);

            foreach (var prop in remoteSystemInformation.OperatingSystem.GetType().GetProperties())
            {
                var propName = GetLabelForProp(prop);
                var loadedProp = GetValue(prop, remoteSystemInformation.OperatingSystem);

                if (String.IsNullOrWhiteSpace(loadedProp)) continue;

                // The Name property is swapped for the separate OSName value rather than the raw
                // property text.
                if (prop.Name == nameof(RemoteOperatingSystem.Name))
                {
                    AppendTreeNode(tree, UIResources.lblName, remoteSystemInformation.OSName, parent); 
                }
                else
                {
                    if (prop.PropertyType == typeof(DateTime) && !String.IsNullOrWhiteSpace(loadedProp))
                    {
                        if (DateTime.TryParse(loadedProp, out var Date))
                        {
                            loadedProp = FormatManager.FormatDate(Date);
                        }
                    }
                    AppendTreeNode(tree, propName, loadedProp, parent);
                }
            }

            // Divides by the same 1024 factor to reverse the scaling, so the caller's object comes
            // back with the values it had before. This must run after every row and node has been
            // built.
            remoteSystemInformation.OperatingSystem.FreePhysicalMemory /= 1024;
            remoteSystemInformation.OperatingSystem.FreeVirtualMemory /= 1024;
            remoteSystemInformation.OperatingSystem.SizeStoredInPagingFiles /= 1024;
            remoteSystemInformation.OperatingSystem.TotalVirtualMemorySize /= 1024;
            remoteSystemInformation.OperatingSystem.TotalVisibleMemorySize /= 1024;
        }      

        /// <summary>
        /// Adds one HTML row per property of the object whose label and value are both non-blank,
        /// in reflection order. A null object adds nothing.
        /// </summary>
        private static void AppendObjectChildren(object o, List<string> htmlCollection)
        {
            if (o == null) return;
            
            // GetValue is called twice per property, once to filter and once to build the row, so
            // hidden properties (null) and blank values are dropped before formatting.
            htmlCollection.AddRange(o.GetType().GetProperties()
                .Where(m => !String.IsNullOrWhiteSpace(GetLabelForProp(m)))
                .Where(m => !String.IsNullOrWhiteSpace(GetValue(m, o)))
                .Select(ct =>
                {
                    var propName = GetLabelForProp(ct);
                    var loadedProp = GetValue(ct, o);

                    if (ct.PropertyType == typeof(DateTime))
                    {
                        if (!String.IsNullOrWhiteSpace(loadedProp))
                        {
                            // Only DateTime properties are reformatted, using the short form of
                            // GetRowValueDate.
                            loadedProp = HtmlExportManager.GetRowValueDate(loadedProp, full: false);
                        }
                    }
                    // The property name is passed with both the label and the value, and appears
                    // alongside the localized label in the row.
                    return HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(propName, ct.Name, ""), HtmlExportManager.GetRowValue(loadedProp, ct.Name), "", "");
                }));
        }

        /// <summary>
        /// Writes one titled block only when the row list has at least one entry, so empty sections
        /// leave no trace in the report. The subtitle is the given text, a dash and the current
        /// local time in default formatting.
        /// </summary>
        private static void WriteItemContentHtmlCol(string uniqueId, string title, string training, List<string> htmlCollection, StringBuilder html, string resourceName)
        {
            if (htmlCollection?.Any() != true) return;

            WriteTitle(title, String.Format("{0} - {1}", training, DateTime.Now), html, resourceName);
            HtmlExportManager.WriteItemContentStart(uniqueId, html);

            // Rows are joined with newlines between the item start and end markers tagged with
            // uniqueId.
            html.Append(String.Join(Environment.NewLine, htmlCollection));
            HtmlExportManager.WriteItemContentEnd(html);
        }

       
        /// <summary>
        /// Looks up the section icon as a standard SVG and falls back to a custom SVG of the same
        /// name when the first lookup is empty.
        /// </summary>
        private static void WriteTitle(string title, string training, StringBuilder html, string resourceName)
        {
            string resource = Daldevel.Resources.ImageResources.GetSvgRaw(resourceName, Daldevel.Resources.ImagePaletteType.WINDOWMETRO);
            if (string.IsNullOrEmpty(resource))
            {
                resource = Daldevel.Resources.ImageResources.GetCustomSvgRaw(resourceName, Daldevel.Resources.ImagePaletteType.WINDOWMETRO);
            }

            HtmlExportManager.WriteTitleSection(title, training, resource, html);
        }

        /// <summary>
        /// Generic table section: each item becomes one table row and one tree node named by the
        /// property given in propName. Every other visible property becomes a column and a child
        /// node. Nothing is written when items is null or empty.
        /// </summary>
        private static void AppendSection(TreeList tree, object[] items, StringBuilder html, string sectionTitle, string training, string propName, string uniqueId, string resourceName)
        {
            if (items?.Any() != true) return;

            List<string> collection = new List<string>();

            HashSet<string> header = new HashSet<string>(); ;
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();

            // The section root is created before the loop, so it always exists when at least one
            // item is present.
            TreeListNode parent = AppendTreeNode(tree, sectionTitle);

            foreach (var rm in items)
            {
                // A missing name property leaves NameValue empty, so the item still gets a row and
                // a node.
                var nameProp     = rm.GetType().GetProperty(propName);
                string NameValue = String.Empty;

                if (nameProp != null)
                {
                    // A null name gives an empty label.
                    NameValue = nameProp.GetValue(rm)?.ToString() ?? String.Empty;
                }

                TreeListNode node = AppendTreeNode(tree, NameValue, String.Empty, parent);

                Dictionary<string, string> rowTable = new Dictionary<string, string>();

                // The HashSet keeps header order by first insertion only. A row that skips a
                // property leaves that cell empty under its header.
                header.Add(UIResources.lblName);
                rowTable[UIResources.lblName] = NameValue;

                // Each property passes through filters in order: the name property, blank raw
                // text, arrays, blank label or display value, InstallDate, and DateTime.MinValue.
                // Only what survives becomes a column and a child node.
                foreach (var prop in rm.GetType().GetProperties())
                {
                    // The name property is already the node label and the first column, so it is
                    // not repeated.
                    if (prop.Name == propName) continue;
                    if (String.IsNullOrWhiteSpace(GetString(prop, rm))) continue;

                    var propNameValue = GetLabelForProp(prop);
                    var loadedProp    = GetValue(prop, rm);

                    // Arrays go only to the tree, as a node labelled with the "Invontory_"
                    // resource key and one child per element; the continue keeps them out of the
                    // HTML table.
                    if (prop.PropertyType.IsArray)
                    {
                        TreeListNode arrayNode = AppendTreeNode(tree, GetLabelForProp(prop, true), String.Empty, node);

                        foreach (var item in (object[])prop.GetValue(rm))
                        {
                            AppendTreeNode(tree, item.ToString(), String.Empty, arrayNode);
                        }

                        continue;
                    }

                    if (String.IsNullOrWhiteSpace(propNameValue)) continue;
                    if (String.IsNullOrWhiteSpace(loadedProp)) continue;
                    // Any property named InstallDate is left out of both views in this generic
                    // section.
                    if (prop.Name == nameof(RemoteProgram.InstallDate)) continue;
                    // DateTime.MinValue is treated as "not set" and is skipped.
                    if (prop.GetValue(rm) is DateTime dateValue && dateValue == DateTime.MinValue) continue;

                    // The header grows with each new label it sees. For example, item A with Name
                    // and Speed, then item B with Name and Vendor, gives the header Name, Speed,
                    // Vendor.
                    header.Add(propNameValue);
                    rowTable[propNameValue] = loadedProp;

                    AppendTreeNode(tree, propNameValue, loadedProp, node);
                }

                rows.Add(rowTable);
            }

            // Each row is projected onto the final header, with an empty cell for labels it lacks.
            // In the example above, B's row becomes its name, an empty string and its vendor.
            collection.Add(HtmlExportManager.GetRowTable(header.ToArray(), rows.Select(row => header.Select(head => row.ContainsKey(head) ? row[head] : String.Empty).ToArray()).ToArray(), false));

            WriteItemContentHtmlCol(uniqueId, sectionTitle, training, collection, html, resourceName);
        }
        /// <summary>
        /// Groups computer, BIOS, operating system and motherboard rows into one HTML block tagged
        /// "System", in that order. Each helper also adds its own tree root. The block is skipped
        /// only when all four add nothing.
        /// </summary>
        private static void AppendSystem(TreeList tree, InventorySystemInformation remoteSystemInformation, string training, StringBuilder htmlCol)
        {
            List<string> htmlCollection = new List<string>();

            AppendSystemInformation(tree, remoteSystemInformation, htmlCollection);
            AppendBios(tree, remoteSystemInformation, htmlCollection);
            AppendOS(tree, remoteSystemInformation, htmlCollection);
            AppendMotherboard(tree, remoteSystemInformation, htmlCollection);

            WriteItemContentHtmlCol(uniqueId: "System", UIResources.lblShowSystemInformation, training, htmlCollection, htmlCol, resourceName: SvgNames.Hardware);
        }

        /// <summary>
        /// Writes the computer rows and tree node. Unlike other sections, the tree gets every
        /// property except hidden ones, blank values included, because only null values are skipped
        /// by AppendTreeNode.
        /// </summary>
        private static void AppendSystemInformation(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> htmlCol)
        {
            if (remoteSystemInformation.System == null)
            {
                return;
            }

            AppendObjectChildren(remoteSystemInformation.System, htmlCol);

            TreeListNode parent = AppendTreeNode(tree, UIResources.gbComputer);
            // The computer name comes from the inventory root, not from the System object, and is
            // placed first under the tree node.
            AppendTreeNode(tree, UIResources.gbName, remoteSystemInformation.ComputerName, parent);

            foreach (var prop in remoteSystemInformation.System.GetType().GetProperties())
            {
                AppendTreeNode(tree, GetLabelForProp(prop), GetValue(prop, remoteSystemInformation.System), parent);
            }

            var timeZone = UIResources.lblTimeZone;

            // The time zone row is added only when both the resource label and the description are
            // non-blank. It then goes to both the HTML rows and the tree.
            if(remoteSystemInformation.TimeZone != null && !String.IsNullOrWhiteSpace(timeZone))
            {
                var desc = remoteSystemInformation.TimeZone.Description;

                // Returning here is the same as skipping the time zone, since nothing follows it.
                if (String.IsNullOrWhiteSpace(desc)) return;

                // HTML
                htmlCol.Add(
                            HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(timeZone, "", ""),
                                                                                          HtmlExportManager.GetRowValue(desc, timeZone), "", "")
                           );

                // Tree
                AppendTreeNode(tree, UIResources.lblTimeZone, remoteSystemInformation.TimeZone.Description, parent);
            }
        }

        /// <summary>
        /// Looks up the resource "lbl" + property name, or "Invontory_" + property name when hide
        /// is true, and falls back to the property name. For example, a property Speed with no
        /// lblSpeed entry is labelled "Speed". Because of the fallback the result is never blank.
        /// </summary>
        private static string GetLabelForProp(PropertyInfo propertyInfo, bool hide = false)
        {
            var resourceManager = UIResources.ResourceManager;

            var label = resourceManager.GetString((hide ? "Invontory_" : "lbl") + propertyInfo.Name);

            if (!String.IsNullOrWhiteSpace(label)) return label;

            return propertyInfo.Name;
        }

        /// <summary>
        /// Turns a property value into display text using its InventoryAttribute. The checks run in
        /// order: hidden, suffix, enum, then format. The first that applies decides the result. A
        /// property without the attribute returns its plain ToString text, or an empty string for
        /// null.
        /// </summary>
        private static string GetValue(PropertyInfo prop, object o)
        {
            if (prop == null) return String.Empty;
            
            // Get Attributes for sufix, enum value or others
            var att = prop.GetCustomAttribute<InventoryAttribute>();
            if(att == null) return GetString(prop, o);
            // Hidden properties return null. Callers treat this as blank and AppendTreeNode
            // refuses it, so they never reach either view.
            if(att.Hide)
            {
                Console.WriteLine(prop);
                return null;
            }

            // The suffix is appended to the raw text. A null value yields the suffix alone, which
            // counts as non-blank.
            if (!String.IsNullOrWhiteSpace(att.Sufix))
            {
                return prop.GetValue(o)?.ToString() + att.Sufix;
            }

            if (att.EnumType != null)
            {
                // An int value is mapped to its enum member name. Enum.GetName returns null for a
                // value with no member, and callers then skip it.
                if(prop.GetValue(o) is int enumIntValue)
                {
                    return Enum.GetName(att.EnumType, enumIntValue);
                }
                else 
                {
                    // Other value types are parsed as int first; text that is not an integer is
                    // shown unchanged.
                    if (!int.TryParse(prop.GetValue(o).ToString(), out int result))
                    {
                        return prop.GetValue(o).ToString();
                    }
                    return Enum.GetName(att.EnumType, result);
                }
            }

            // Format
            switch (att.Format)
            {
                // Any value that Convert.ChangeType can turn into a long is shown as a file size
                // with leading spaces trimmed. A value that fails the conversion falls through to
                // the plain text below.
                case InventoryAttributeFormat.DiskSpace:
                    {
                        var value = prop.GetValue(o);
                        long sizeValue;
                        try
                        {
                            sizeValue = (long)Convert.ChangeType(value, typeof(long));
                        }
                        catch
                        {
                            break;
                        }
                        return FileUtils.GetDisplayFileSize(sizeValue).TrimStart(' ');
                    }
                // Only real DateTime values become short dates in the current culture; anything
                // else falls through to plain text.
                case InventoryAttributeFormat.DateTime:
                    {
                        var value = prop.GetValue(o);

                        if (value is DateTime valueDateTime)
                        {
                            return valueDateTime.ToShortDateString();
                        }
                        break;
                    }
                default:
                    // The default case and the fall-through both give an empty string for a null
                    // value.
                    return GetString(prop, o);
            }

            return GetString(prop, o);
        }

        /// <summary>
        /// Plain text of a property value: ToString when set, an empty string when null. Used both
        /// for display and for the blank checks that skip properties.
        /// </summary>
        private static string GetString(PropertyInfo prop, object o)
        {
            var value = prop.GetValue(o);
            if (value != null)
            {
                return value.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Table section for printers, built like AppendSection but keyed on the printer Name and
        /// without array handling. DateTime values are formatted with FormatManager, and unset
        /// dates are dropped.
        /// </summary>
        private static void AppendPrinter(TreeList tree, InventorySystemInformation remoteSystemInformation, string title, StringBuilder htmlCol)
        {
            if (remoteSystemInformation.Printers?.Any() != true) return;

            var parent = AppendTreeNode(tree, UIResources.gbPrinters);

            List<string> collection = new List<string>();

            HashSet<string> header = new HashSet<string>(); ;
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();

            // RemotePrinter
            foreach (var rm in remoteSystemInformation.Printers)
            {
                // A printer with a null Name gets no tree node; its properties then get a null
                // parent.
                TreeListNode node = AppendTreeNode(tree, rm.Name, String.Empty, parent);

                Dictionary<string, string> rowTable = new Dictionary<string, string>();

                header.Add(UIResources.lblName);
                rowTable[UIResources.lblName] = rm.Name;

                foreach (var prop in rm.GetType().GetProperties())
                {
                    var propNameValue = GetLabelForProp(prop);
                    var loadedProp    = GetValue(prop, rm);

                    if (prop.Name == nameof(rm.Name))                                   continue;
                    if (String.IsNullOrWhiteSpace(GetString(prop, rm)))                 continue;
                    if (String.IsNullOrWhiteSpace(propNameValue))                       continue;
                    if (String.IsNullOrWhiteSpace(loadedProp))                          continue;
                    // This text check matches DateTime.MinValue only when the current culture
                    // formats it like the invariant culture. The cast check below catches the rest
                    // for properties of type DateTime.
                    if (GetString(prop, rm) == DateTime.MinValue.ToString(CultureInfo.InvariantCulture)) continue;

                    if (prop.PropertyType == typeof(DateTime))
                    {
                        if (((DateTime)prop.GetValue(rm)) == DateTime.MinValue) continue;

                        loadedProp = FormatManager.FormatDate(((DateTime)prop.GetValue(rm)));
                    }

                    header.Add(propNameValue);
                    rowTable[propNameValue] = loadedProp;

                    AppendTreeNode(tree, propNameValue, loadedProp, node);
                }

                rows.Add(rowTable);
            }

            // Same header projection as AppendSection: columns in first-seen order, with empty
            // cells where a printer lacks a property.
            collection.Add(HtmlExportManager.GetRowTable(header.ToArray(), rows.Select(row => header.Select(head => row.ContainsKey(head) ? row[head] : String.Empty).ToArray()).ToArray(), false));

            WriteItemContentHtmlCol(uniqueId: "Printers", UIResources.gbPrinter, title, collection, htmlCol, resourceName: SvgNames.Printer);
        }

        /// <summary>
        /// Writes products as a fixed four-column table (vendor, name, version, install date), then
        /// as a tree of products with their non-blank properties.
        /// </summary>
        private static void AppendProduct(TreeList tree, InventorySystemInformation remoteSystemInformation, string title, StringBuilder htmlCol)
        {
            if (remoteSystemInformation.Products?.Any() != true) return;

            var parent = AppendTreeNode(tree, UIResources.gbProducts);

            List<string> collection = new List<string>();

            // Product Informations
            collection.Add(HtmlExportManager.GetRowTable( new[] { UIResources.lblVendor, UIResources.lblName, UIResources.lblVersion, UIResources.lblInstallDate },
                                                            remoteSystemInformation.Products.Select(c =>
                                                                new [] {
                                                                    HtmlExportManager.GetRowLabel(c.Vendor, null, string.Join(Environment.NewLine,new[]
                                                                    {  string.IsNullOrWhiteSpace(c.HelpLink)      ? string.Empty : UIResources.lblHelpLink + ": " + c.HelpLink , 
                                                                       string.IsNullOrWhiteSpace(c.HelpTelephone) ? string.Empty : UIResources.lblHelpTelephone + ": " + c.HelpTelephone,
                                                                       string.IsNullOrWhiteSpace(c.InstallLocation) ? string.Empty : UIResources.lblInstallLocation + ": " + c.InstallLocation,
                                                                       string.IsNullOrWhiteSpace(c.LocalPackage) ? string.Empty : UIResources.lblLocalPackage + ": " + c.LocalPackage,
                                                                       string.IsNullOrWhiteSpace(c.RegCompany) ? string.Empty : UIResources.lblRegistrationCompany + ": " + c.RegCompany,
                                                                       string.IsNullOrWhiteSpace(c.RegOwner) ? string.Empty : UIResources.lblRegistrationOwner   + ": " + c.RegOwner,
                                                                       string.IsNullOrWhiteSpace(c.SKUNumber) ? string.Empty : UIResources.lblSKUNumber          + ": " + c.SKUNumber,
                                                                       string.IsNullOrWhiteSpace(c.URLInfoAbout) ? string.Empty : UIResources.lblInformationAbout + ": " + c.URLInfoAbout,
                                                                       string.IsNullOrWhiteSpace(c.URLUpdateInfo) ? string.Empty : UIResources.lblUpdateInformation + ": " + c.URLUpdateInfo
                                                                    }.Where(cc => !string.IsNullOrWhiteSpace(cc)))),
                                                                    c.Name,
                                                                    c.Version,
                                                                    c.InstallDate != DateTime.MinValue ? HtmlExportManager.GetRowValueDate(c.InstallDate, false) : String.Empty
                                                                }).ToArray(), false));

            // Product Tree
            foreach (var item in remoteSystemInformation.Products.Where(c => !string.IsNullOrWhiteSpace(c.Name)))
            {
                // Products with a blank name are kept in the HTML table but left out of the tree.
                var productName = item.Name;

                TreeListNode pNode = AppendTreeNode(tree, productName, String.Empty, parent);

                foreach (var prop in item.GetType().GetProperties())
                {
                    // nameof(RemoteService.Name) is simply the text "Name", so this skips the
                    // product's own Name, which is already the node label.
                    if (prop.Name == nameof(RemoteService.Name)) continue;
                    // Null or blank product properties are skipped.
                    if (String.IsNullOrWhiteSpace(GetString(prop, item))) continue;

                    var propName      = GetValue(prop, item);
                    var propNameValue = GetLabelForProp(prop);

                    // InstallDate is shown through FormatManager, and a MinValue date is left out.
                    // This relies on the property holding a DateTime.
                    if(prop.Name == nameof(RemoteProgram.InstallDate))
                    {
                        if ((DateTime)prop.GetValue(item) == DateTime.MinValue) continue;

                        propName = FormatManager.FormatDate(((DateTime)prop.GetValue(item)));
                    }

                    AppendTreeNode(tree, propNameValue, propName, pNode);
                }
            }
            // The product block uses the disk icon and the lblShowProducts title.
            WriteItemContentHtmlCol(uniqueId: "Product", UIResources.lblShowProducts, title, collection, htmlCol, resourceName: SvgNames.Disk);
        }

        /// <summary>
        /// Writes services as a three-column table (display name, path, state), then as a tree of
        /// services with their other non-blank properties.
        /// </summary>
        private static void AppendServices(TreeList tree, InventorySystemInformation remoteSystemInformation, string title, StringBuilder html)
        {
            if (remoteSystemInformation.Services?.Any() != true) return;

            var parent = AppendTreeNode(tree, UIResources.lblServices);

            List<string> collection = new List<string>();

            // Service Informations
            collection.Add(HtmlExportManager.GetRowTable(new[] { UIResources.lblDisplayName, UIResources.lblPathName, UIResources.lblState },
                                                remoteSystemInformation.Services.Select(c =>
                                                            new[] {
                                                                HtmlExportManager.GetRowLabel(c.DisplayName, "", ""),
                                                                c.PathName,
                                                                c.State
                                                            }).ToArray(), false));


            // Services Tree
            foreach (var item in remoteSystemInformation.Services)
            {
                TreeListNode sNode = AppendTreeNode(tree, item.Name, String.Empty, parent);

                foreach (var prop in item.GetType().GetProperties())
                {
                    if (prop.Name == nameof(RemoteService.Name))                            continue;
                    if (String.IsNullOrWhiteSpace(GetString(prop, item)))                   continue;

                    var propNameValue = GetLabelForProp(prop);
                    var propName      = GetValue(prop, item);

                    if (String.IsNullOrWhiteSpace(propNameValue))                           continue;
                    if (String.IsNullOrWhiteSpace(propName))                                continue;
                    // Same two-step MinValue filter as the printer section: a text match when the
                    // culture matches the invariant format, then a cast check for DateTime
                    // properties.
                    if (GetString(prop, item) == DateTime.MinValue.ToString(CultureInfo.InvariantCulture)) continue;

                    if (prop.PropertyType == typeof(DateTime))
                    {
                        if((DateTime)prop.GetValue(item) == DateTime.MinValue) continue;

                        propName = FormatManager.FormatDate(((DateTime)prop.GetValue(item)));
                    }

                    AppendTreeNode(tree, propNameValue, propName, sNode);
                }
            }

            WriteItemContentHtmlCol(uniqueId: "Services", UIResources.lblShowServices, title, collection, html, resourceName: SvgNames.Services);
        }

        /// <summary>
        /// Writes hotfixes as a table whose first cell carries a tooltip of extra fields and whose
        /// last cell links the Caption. The tree lists each hotfix by HotFixID with a single
        /// resolved install date.
        /// </summary>
        private static void AppendHotfixes(TreeList tree, InventorySystemInformation remoteSystemInformation, string title, StringBuilder htmlCol)
        {
            if (remoteSystemInformation.QuickFixEngineerings?.Any() != true) return;

            // Hotfixes
            TreeListNode hotfixesNode = AppendTreeNode(tree, UIResources.gbHotfixes);

            // Hotfixes Informations
            List<string> collection = new List<string>();

            // The install date column uses the InstalledOn text, while the tree below may prefer
            // the InstallDate value.
            collection.Add(HtmlExportManager.GetRowTable(new[] { UIResources.lblWindowsHotfixs, UIResources.lblDescription, UIResources.lblInstallDate, UIResources.lblDetails },
                                                        remoteSystemInformation.QuickFixEngineerings.Select(c =>
                                                            new[] {
                                                                HtmlExportManager.GetRowLabel(text1: c.HotFixID, text2: null, tooltip: string.Join(Environment.NewLine, new[]
                                                                {
                                                                    string.IsNullOrWhiteSpace(c.FixComments) ? string.Empty : UIResources.lblFixComments + ": " + c.FixComments,
                                                                    string.IsNullOrWhiteSpace(c.FixStatus) ? string.Empty : UIResources.lblFixStatus + ": " + c.FixStatus,
                                                                    string.IsNullOrWhiteSpace(c.Name) ? string.Empty : UIResources.lblName + ": " + c.Name,
                                                                    string.IsNullOrWhiteSpace(c.ServicePackInEffect) ? string.Empty : UIResources.lblServicePackInEffect + ": " + c.ServicePackInEffect
                                                                }.Where(cc => !string.IsNullOrWhiteSpace(cc)))),
                                                                c.Description,
                                                                HtmlExportManager.GetRowValueDate(c.InstalledOn, full: false),
                                                                HtmlExportManager.GetRowValueHref(c.Caption, UIResources.lblWMIHelperGetRemoteSystemInformationHtmlDetails, newTab: true, newLine: false)
                                                            }).ToArray(), false));

            // Hotfixes Tree
            foreach (var hotfix in remoteSystemInformation.QuickFixEngineerings)
            {
                // Resolves one display date per hotfix. InstallDate wins when set; otherwise
                // InstalledOn is parsed with en-US rules, which read numeric dates month first. A
                // text that fails to parse leaves the date empty.
                string installedDate = String.Empty;

                if (hotfix.InstallDate != DateTime.MinValue)
                {
                    installedDate = FormatManager.FormatDate(hotfix.InstallDate);
                }
                else if (!String.IsNullOrWhiteSpace(hotfix.InstalledOn))
                {
                    DateTime parsedDate = DateTime.MinValue;

                    // A parse failure is swallowed, and parsedDate stays at MinValue, which the
                    // check below treats as no date.
                    try
                    {
                        parsedDate = DateTime.Parse(hotfix.InstalledOn, new CultureInfo("en-US"));
                    }
                    catch
                    {
                    }

                    if (parsedDate != DateTime.MinValue)
                    {
                        installedDate = FormatManager.FormatDate(parsedDate);
                    }
                }

                TreeListNode hNode = AppendTreeNode(tree, hotfix.HotFixID, String.Empty, hotfixesNode);

                foreach (var prop in hotfix.GetType().GetProperties())
                {
                    if (prop.Name == nameof(RemoteQuickFixEngineering.HotFixID))            continue;
                    if (String.IsNullOrWhiteSpace(GetString(prop, hotfix)))                 continue;

                    if (prop.PropertyType == typeof(DateTime))
                    {
                        if (GetString(prop, hotfix) == DateTime.MinValue.ToString(CultureInfo.InvariantCulture)) continue;
                    }

                    var propName = GetValue(prop, hotfix);

                    // Both date properties show the same resolved text, so the tree never shows
                    // two different install dates for one hotfix.
                    if (prop.Name == nameof(RemoteQuickFixEngineering.InstalledOn) || prop.Name == nameof(RemoteQuickFixEngineering.InstallDate))
                    {
                        propName = installedDate;
                    }

                    AppendTreeNode(tree, GetLabelForProp(prop), propName, hNode);
                }
            }

            WriteItemContentHtmlCol(uniqueId: "Hotfixes", UIResources.lblShowWindowsHotFixes, title, collection, htmlCol, resourceName: SvgNames.Disk);
        }

        /// <summary>
        /// Writes memory as a total row plus a per-module table and tree. The tree root shows the
        /// total and each module node shows its capacity.
        /// </summary>
        private static void AppendMemory(TreeList tree, InventorySystemInformation remoteSystemInformation, string title, StringBuilder html)
        {
            if (remoteSystemInformation.Memory?.Any() != true) return;

            // Sums every Capacity parsed as a long byte count; a non-numeric capacity makes
            // long.Parse throw. For example, two modules of "8589934592" give 17179869184 bytes
            // before size formatting.
            var memorySize = FileUtils.GetDisplayFileSize(remoteSystemInformation.Memory.Select(n => n.Capacity).Sum(long.Parse)).TrimStart(' ');
            var parent = AppendTreeNode(tree, UIResources.gbMemory, memorySize, null);

            // Memory Informations
            List<string> collection = new List<string>();

            HashSet<string> header = new HashSet<string>();
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();

            // The total row comes before the module table in the block.
            collection.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.lblTotalPhysicalMemory, "", ""), HtmlExportManager.GetRowValue(memorySize, String.Empty), "", ""));
            foreach (var mem in remoteSystemInformation.Memory)
            {
                // The module capacity goes through GetValue, so any attribute format on Capacity
                // applies to the node value.
                var memoryCapacity = GetValue(mem.GetType().GetProperty(nameof(mem.Capacity)), mem);
                TreeListNode node  = AppendTreeNode(tree, mem.Name, memoryCapacity, parent);

                Dictionary<string, string> rowTable = new Dictionary<string, string>();

                header.Add(UIResources.lblName);
                rowTable[UIResources.lblName] = mem.Name;

                // Name is excluded up front because it is already the first column and the node
                // label.
                foreach (var prop in mem.GetType().GetProperties().Where(ct => ct.Name != nameof(mem.Name)))
                {
                    var propNameValue = GetLabelForProp(prop);
                    var loadedProp    = GetValue(prop, mem);

                    if (String.IsNullOrWhiteSpace(propNameValue)) continue;
                    if (String.IsNullOrWhiteSpace(loadedProp)) continue;

                    header.Add(propNameValue);
                    rowTable[propNameValue] = loadedProp;

                    AppendTreeNode(tree,propNameValue, loadedProp, node);
                }

                rows.Add(rowTable);
            }

            // Same header projection as the other table sections: columns follow the first-seen
            // order and missing cells are empty.
            collection.Add(HtmlExportManager.GetRowTable(header.ToArray(), rows.Select(row => header.Select(head => row.ContainsKey(head) ? row[head] : String.Empty).ToArray()).ToArray(), false));

            WriteItemContentHtmlCol(uniqueId: "Memory", UIResources.gbMemory, title, collection, html, resourceName: SvgNames.Memory);
        }

        /// <summary>
        /// Collects keyboards, pointing devices and other devices, in that order, into one HTML
        /// block tagged "Device". Each group also adds its own tree root. The block is skipped when
        /// none of the three adds rows.
        /// </summary>
        private static void AppendDevices(TreeList tree, InventorySystemInformation remoteSystemInformation, string title, StringBuilder html)
        {
            List<string> htmlCol = new List<string>();

            // Devices
            AppendDeviceKeyboard(tree, remoteSystemInformation, htmlCol);

            AppendDevicePointingDevice(tree, remoteSystemInformation, htmlCol);
            AppendDeviceSimpleDevice(tree, remoteSystemInformation, htmlCol);

            //Write final
            WriteItemContentHtmlCol(uniqueId: "Device", UIResources.gbDevices, title, htmlCol, html, resourceName: SvgNames.Keyboard);
        }
        
        /// <summary>
        /// Adds a pointing device table to the shared device rows. It opens an item-content start
        /// tagged "PointingDevice" before its heading row, which the keyboard and other-device
        /// groups do not.
        /// </summary>
        private static void AppendDevicePointingDevice(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> htmlCol)
        {
            if (remoteSystemInformation.Devices?.PointingDevices?.Any() != true) return;

            var parent = AppendTreeNode(tree, UIResources.gbPointingDevice);

            // Devices Informations
            HashSet<string> header = new HashSet<string>();
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();

            htmlCol.Add(HtmlExportManager.GetItemContentStart("PointingDevice"));
            htmlCol.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.gbPointingDevice, "", ""), null, "", ""));
            foreach (var pd in remoteSystemInformation.Devices.PointingDevices)
            {
                TreeListNode node = AppendTreeNode(tree, pd.Name, String.Empty, parent);

                Dictionary<string, string> rowTable = new Dictionary<string, string>();

                header.Add(UIResources.lblName);
                rowTable[UIResources.lblName] = pd.Name;

                foreach (var prop in pd.GetType().GetProperties())
                {
                    // GetValue runs before the filters below, so it is called even for properties
                    // that are then skipped.
                    var propName      = GetValue(prop, pd);
                    var propNameValue = GetLabelForProp(prop);

                    if(prop.Name == nameof(pd.Name)) continue;
                    if (String.IsNullOrWhiteSpace(propNameValue)) continue;
                    if (String.IsNullOrWhiteSpace(propName)) continue;

                    header.Add(propNameValue);
                    rowTable[propNameValue] = propName;

                    AppendTreeNode(tree, propNameValue, propName, node);
                }

                rows.Add(rowTable);
            }

            // The table is added straight to the shared list; WriteItemContentHtmlCol in
            // AppendDevices emits it.
            htmlCol.Add(HtmlExportManager.GetRowTable(header.ToArray(), rows.Select(row => header.Select(head => row.ContainsKey(head) ? row[head] : String.Empty).ToArray()).ToArray(), false));
        }

        /// <summary>
        /// Adds the "other devices" table to the shared device rows, with one row and tree node per
        /// simple device.
        /// </summary>
        private static void AppendDeviceSimpleDevice(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> htmlCol)
        {
            if (remoteSystemInformation.Devices?.SimpleDevice?.Any() != true) return;

            var parent = AppendTreeNode(tree, UIResources.gbOther);

            // Devices Informations
            HashSet<string> header = new HashSet<string>();
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();

            htmlCol.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.gbOther, "", ""), null, "", ""));
            foreach (var sd in remoteSystemInformation.Devices.SimpleDevice)
            {
                TreeListNode node = AppendTreeNode(tree, sd.Name, String.Empty, parent);

                Dictionary<string, string> rowTable = new Dictionary<string, string>();

                header.Add(UIResources.lblName);
                rowTable[UIResources.lblName] = sd.Name;

                foreach (var prop in sd.GetType().GetProperties())
                {
                    var propName = GetValue(prop, sd);
                    var propNameValue = GetLabelForProp(prop);

                    if (prop.Name == nameof(sd.Name)) continue;
                    if (String.IsNullOrWhiteSpace(propNameValue)) continue;
                    if (String.IsNullOrWhiteSpace(propName)) continue;

                    header.Add(propNameValue);
                    rowTable[propNameValue] = propName;

                    AppendTreeNode(tree, propNameValue, propName, node);
                }

                rows.Add(rowTable);
            }

            htmlCol.Add(HtmlExportManager.GetRowTable(header.ToArray(), rows.Select(row => header.Select(head => row.ContainsKey(head) ? row[head] : String.Empty).ToArray()).ToArray(), false));
        }
        /// <summary>
        /// Adds the keyboard table to the shared device rows; it runs first, so its heading opens
        /// the device block.
        /// </summary>
        private static void AppendDeviceKeyboard(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> htmlCol)
        {
            if (remoteSystemInformation.Devices?.Keyboards?.Any() != true) return;

            var parent = AppendTreeNode(tree, UIResources.gbKeyboard);

            // Devices Informations
            HashSet<string> header = new HashSet<string>();
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();

            htmlCol.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.gbKeyboard, "", ""), null, "", ""));
            foreach (var pd in remoteSystemInformation.Devices.Keyboards)
            {
                TreeListNode node = AppendTreeNode(tree, pd.Name, String.Empty, parent);

                Dictionary<string, string> rowTable = new Dictionary<string, string>();

                header.Add(UIResources.lblName);
                rowTable[UIResources.lblName] = pd.Name;

                foreach (var prop in pd.GetType().GetProperties())
                {
                    var propName = GetValue(prop, pd);
                    var propNameValue = GetLabelForProp(prop);

                    if (prop.Name == nameof(pd.Name)) continue;
                    if (String.IsNullOrWhiteSpace(propNameValue)) continue;
                    if (String.IsNullOrWhiteSpace(propName)) continue;

                    header.Add(propNameValue);
                    rowTable[propNameValue] = propName;
                    AppendTreeNode(tree, propNameValue, propName, node);
                }

                rows.Add(rowTable);
            }
            htmlCol.Add(HtmlExportManager.GetRowTable(header.ToArray(), rows.Select(row => header.Select(head => row.ContainsKey(head) ? row[head] : String.Empty).ToArray()).ToArray(), false));
        }

        /// <summary>
        /// Lists the XML element names dropped before InventoryIsEqual compares two inventories, so
        /// differences confined to these elements do not make them unequal.
        /// </summary>
        private static string PrepareRemoveCmpComparisonData(string data)
        {
            string[] elements = new[]
            {
                "InstallDate",
                "TotalVisibleMemorySize",
                "CSName",
                "WindowsDirectory",
                "ApplicationID",
                "CurrentTimeZone",
                "InstallTime",
                "FreeSystemCpuTime",
                "TotalSystemCpuTime",
                "ProcessorAffinity",
                "BIOSVersion",
                "InstalledOn",
                "FreePhysicalMemory",
                "FreeVirtualMemory",
                "LastBootUpTime",
                "MACAddress",
                "DeviceID"  
            };

            return XmlUtils.RemoveNodes(data, elements);
        }

        /// <summary>
        /// Builds an InventorySystemInformation from a property-list report file. Every part is
        /// parsed, but the report flags decide which collections are attached. System, operating
        /// system, processor and motherboard data are always set.
        /// </summary>
        public static InventorySystemInformation LoadInventoryPList(InventoryReportConnection inventoryReportConnection, string reportPath)
        {
            // Devices gets an empty container up front so SimpleDevice can be assigned below
            // without a null check.
            InventorySystemInformation inventorySystemInformation = new InventorySystemInformation();

            var InventoryLogicalDrives = new List<RemoteLogicalDisk>();
            var InventoryMemory        = new List<RemoteMemory>();
            var InventoryVideos        = new List<RemoteVideo>();
            var InventoryNetworkCards  = new List<RemoteNetworkAdapter>();

            var inventorySimpleDevices = new List<RemoteDevice.RemoteSimpleDevice>();
            inventorySystemInformation.Devices = new RemoteDevice();

            // The multiplier is 1,073,741,824, so a module size of 8 becomes 8,589,934,592 bytes.
            long MegabyteToByte = 1L * 1024L * 1024L * 1024L;

            // The file's top level must be a dictionary. Its first value, converted to a
            // dictionary, is the raw data every helper reads. A top level that does not convert
            // gives null here and the Values access throws.
            var rawData = MakePropertyListDictionary(MakePropertyListDictionary(PlistManager.ReadPlist(reportPath)).Values.First());

            AppendLogicalDrives(rawData, InventoryLogicalDrives);
            AppendMemory(rawData, MegabyteToByte, InventoryMemory);
            // Network adapters come from two sources: cards listed with the display data first,
            // then the network entries added next.
            AppendVideosAndNetworkCards(rawData, InventoryVideos, InventoryNetworkCards);
            AppendNetworkCard(rawData, InventoryNetworkCards);
            AppendSimpleDevice(rawData, inventorySimpleDevices);
            AppendSystem(rawData, inventorySystemInformation);

            // Memory, videos and simple devices are attached only when system information is
            // requested; otherwise they stay null and their report sections are skipped.
            if (inventoryReportConnection.ShowSystemInformations)
            {
                inventorySystemInformation.Memory  = InventoryMemory.ToArray();
                inventorySystemInformation.Videos  = InventoryVideos.ToArray();

                inventorySystemInformation.Devices.SimpleDevice = inventorySimpleDevices.ToArray();
            }

            if (inventoryReportConnection.ShowLogicalDrives)
            {
                inventorySystemInformation.LogicalDrives = InventoryLogicalDrives.ToArray();
            }

            if (inventoryReportConnection.ShowNetworkAdapters)
            {
                inventorySystemInformation.NetworkAdapters = InventoryNetworkCards.ToArray();
            }
            return inventorySystemInformation;
        }

        /// <summary>
        /// Reads the list stored under the Spethernet key and adds one simple device per entry,
        /// named by its "_name" value. A missing or non-list value adds nothing.
        /// </summary>
        private static void AppendSimpleDevice(Dictionary<string, object> rawData, List<RemoteDevice.RemoteSimpleDevice> inventorySimpleDevices)
        {
            var hasDeviceNameKey            = rawData.TryGetValue(InventorySPPCIDataType.Spethernet.ToString(), out var spethernetRawData);
            if (!(spethernetRawData is IEnumerable<object> spePciEnetData)) return;

            var spePciEnetDataList          = spePciEnetData.ToList();

            for (var i = 0; i < spePciEnetDataList.Count; i++)
            {
                // Each list entry is cast straight to a dictionary, so entries of any other shape
                // throw.
                var spPciEnetData           = (Dictionary<string, object>) spePciEnetDataList[i];

                // GetValueForKey gives an empty string for a missing "_name", so the device is
                // still added with an empty name.
                var simpleDevice            = new RemoteDevice.RemoteSimpleDevice {Name = GetValueForKey("_name", spPciEnetData).ToString()};

                inventorySimpleDevices.Add(simpleDevice);
            }
        }

        /// <summary>
        /// Fills System, OperatingSystem, Processors and Motherboards from the overview stored
        /// under the Spsoftware key. A missing or unconvertible overview becomes an empty
        /// dictionary, so every field falls back to an empty string or 0.
        /// </summary>
        private static void AppendSystem(Dictionary<string, object> rawData, InventorySystemInformation inventorySystemInformation)
        {
            var hasSystemOverView           = rawData.TryGetValue(InventorySPFirewireDataType.Spsoftware.ToString(), out var spSystemOverView);
            var systemOverView              = MakePropertyListDictionary(spSystemOverView) ?? new Dictionary<string, object>();

            // A missing or non-numeric processor count leaves 0.
            uint.TryParse(GetStringValueForKey(GetValueForKey("number_processors", systemOverView).ToString()), out var numberOfProcessor);

            inventorySystemInformation.System = new RemoteComputerSystem
            {
                NumberOfProcessors   = numberOfProcessor,
                Domain               = GetStringValueForKey(GetValueForKey("domain"        , systemOverView).ToString()),
                Model                = GetStringValueForKey(GetValueForKey("machine_model" , systemOverView).ToString()),
                SystemType           = GetStringValueForKey(GetValueForKey("machine_name"  , systemOverView).ToString())
            };

            UInt64.TryParse(GetStringValueForKey(GetValueForKey("physical_memory", systemOverView).ToString()), out var physisalMemory);

            // The direct string casts here require the stored values to be strings or absent; any
            // other type makes the cast throw. The manufacturer is a fixed string.
            inventorySystemInformation.OperatingSystem = new RemoteOperatingSystem
            {
                CSName               = GetStringValueForKey((string)GetValueForKey("machine_name", systemOverView)),
                Name                 = GetStringValueForKey((string)GetValueForKey("user_name",    systemOverView)),
                TotalVisibleMemorySize = physisalMemory,
                Manufacturer         = "Apple Inc.",
                Version              = GetStringValueForKey((string)GetValueForKey("os_version", systemOverView))
            };

            var cpuSpeedText = GetStringValueForKey(GetValueForKey("cpu_speed", systemOverView).ToString());
            // Only the first four characters of the speed text are parsed. For example, "2.66 GHz"
            // gives "2.66", which times 1000 is 2660 for CurrentClockSpeed. Both parses use
            // invariant text.
            double.TryParse(cpuSpeedText.Substring(0, Math.Min(4, cpuSpeedText.Length)), NumberStyles.Float, CultureInfo.InvariantCulture, out var cpuSpeed);

            // The speed is multiplied to a whole number and parsed as uint. A product with a
            // fractional part fails the parse and leaves CurrentClockSpeed at 0.
            uint.TryParse(((cpuSpeed * 1000).ToString(CultureInfo.InvariantCulture)), out var Speed);
            int.TryParse(GetStringValueForKey(GetValueForKey("l2_cache_capatity", systemOverView).ToString()), out var L2);
            int.TryParse(GetStringValueForKey(GetValueForKey("l3_cache_capatity", systemOverView).ToString()), out var L3);
            uint.TryParse(GetStringValueForKey(GetValueForKey("number_processors", systemOverView).ToString()), out var number_processors);

            // Exactly one processor entry is created, whatever the reported processor count.
            inventorySystemInformation.Processors = new[]
            {
                new RemoteProcessor

                {
                    Name                        = GetStringValueForKey(GetValueForKey(InventorySPHardwareDataType.Usrproc.ToString(), systemOverView).ToString()),
                    CurrentClockSpeed           = Speed,
                    L2CacheSize                 = L2,
                    L3CacheSize                 = L3,
                    NumberOfLogicalProcessors   = number_processors
                }
            };

            // One motherboard is created and named with the machine model, so the motherboard
            // section always has a node when this runs.
            inventorySystemInformation.Motherboards = new[]
            {
                new RemoteMotherboard
                {
                    Name = GetStringValueForKey((string)GetValueForKey("machine_model", systemOverView))
                }
            };
        }

        /// <summary>
        /// Adds one logical disk per entry of the "_items" list. A missing or non-list value adds
        /// nothing.
        /// </summary>
        private static void AppendLogicalDrives(Dictionary<string, object> rawData, List<RemoteLogicalDisk> inventoryLogicalDisk)
        {
            var hasLogicalDriveData = rawData.TryGetValue("_items", out var logicalDrivesData);

            if (!(logicalDrivesData is IEnumerable<object> logicalDrives)) return;

            var hardDriveArray = logicalDrives.ToList();

            for (var i = 0; i < hardDriveArray.Count; i++)
            {
                var disk = (Dictionary<string, object>) hardDriveArray[i];

                // Size receives the parsed "free_space_in_bytes" value and FreeSpace the
                // "size_in_bytes" value. Unparsable text gives 0.
                ulong.TryParse((GetValueForKey("free_space_in_bytes", disk).ToString()),        out var fSize);
                ulong.TryParse((GetValueForKey("size_in_bytes",       disk).ToString()),        out var freeSpace);

                var newLdisk = new RemoteLogicalDisk
                {
                    Name        = GetValueForKey("volume_name", disk).ToString(),
                    Size        = fSize,
                    FreeSpace   = freeSpace,
                    FileSystem  = GetValueForKey("file_system", disk).ToString()
                };

                inventoryLogicalDisk.Add(newLdisk);
            }
        }

        /// <summary>
        /// Adds one network adapter per entry under the Spnetwork key, with its name, a
        /// single-element IP address array and a MAC address. Missing keys give empty strings.
        /// </summary>
        private static void AppendNetworkCard(Dictionary<string, object> rawData, List<RemoteNetworkAdapter> inventoryNetworkAdapter)
        {
            var hasNetworkdata = rawData.TryGetValue(InventorySPNetworkDataType.Spnetwork.ToString(), out var networkData);

            if (!(networkData is IEnumerable<object> networkCards)) return;

            var networkCardsList = networkCards.ToList();

            for (var i = 0; i < networkCardsList.Count; i++)
            {
                var networkCard = (Dictionary<string, object>)networkCardsList[i];

                var adapter = new RemoteNetworkAdapter
                {
                    Description = GetValueForKey("_name", networkCard).ToString(),
                    IPAddress   = new[] {  GetValueForKey("ip_address",  networkCard).ToString() },
                    MACAddress  =          GetValueForKey("spairport_wireless_mac_address", networkCard).ToString()
                };

                inventoryNetworkAdapter.Add(adapter);
            }
        }

        /// <summary>
        /// Adds one memory module per entry under the memory key. Capacity is stored as text
        /// holding the byte count, while Name and DeviceLocator both take "_name".
        /// </summary>
        private static void AppendMemory(Dictionary<string, object> rawData, long MegabyteToByte, List<RemoteMemory> inventoryMemory)
        {
            var hasMemorydata = rawData.TryGetValue(InventorySPMemoryDataType.SPMemoryDataType.ToString(), out var memoryData);

            if (!(memoryData is IEnumerable<object> memory)) return;

            var memoryList = memory.ToList();

            for (var i = 0; i < memoryList.Count; i++)
            {
                var mem      = (Dictionary<string, object>)memoryList[i];
                var dimmSize = GetValueForKey("dimm_size", mem).ToString();
                // The leading digits of "dimm_size" are parsed as the count. For example, "8 GB"
                // gives 8, "16 GB" gives 16 and "128 GB" gives 128. An unparsable value gives 0.
                int.TryParse(new string(dimmSize.Trim().TakeWhile(char.IsDigit).ToArray()), out var size);
                // A "dimm_type" text that matches no InventoryMemoryType leaves the default value,
                // stored as its int.
                Enum.TryParse<InventoryMemoryType>(GetValueForKey("dimm_type", mem).ToString(), out var memType);
                // For example, "16 GB" gives Capacity "17179869184" with the multiplier passed in.
                var newMemory= new RemoteMemory
                {
                    Capacity       = (size * MegabyteToByte).ToString(),
                    DeviceLocator  = GetValueForKey("_name", mem).ToString(),
                    Speed          = GetValueForKey("dimm_speed", mem).ToString(),
                    MemoryType     = (int) memType,
                    Name           = GetValueForKey("_name", mem).ToString()
                };

                inventoryMemory.Add(newMemory);
            }
        }

        /// <summary>
        /// Returns the stored value for the key, or an empty string when the key is absent. A key
        /// stored with a null value returns null, and calling ToString on that throws.
        /// </summary>
        private static object GetValueForKey(string key, Dictionary<string, object> rawData)
        {
            object value = String.Empty;

            if (rawData.ContainsKey(key))
            {
                rawData.TryGetValue(key, out value);
            }

            return value;
        }

        /// <summary>
        /// Member names are matched, ignoring case, against the "sppci_model" text of each display
        /// entry to decide whether it is a video card or a network card.
        /// </summary>
        public enum InventoryCardType
        {
            sppci_ethernet,
            spdisplays_gpu
        }

        /// <summary>
        /// Sorts the entries under the Spdisplays key into video cards and network cards by their
        /// "sppci_model" text. The value may be a list of entries or a single dictionary, and each
        /// shape has its own path.
        /// </summary>
        private static void AppendVideosAndNetworkCards(Dictionary<string, object> rawData, List<RemoteVideo> inventoryVideo, List<RemoteNetworkAdapter> inventoryNetworkAdapter)
        {
            // Set when the value is a single dictionary or when the list copy throws; both send
            // control to the single-card path.
            bool hasError = false;
            var hasVideoData = rawData.TryGetValue(InventorySPDisplaysDataType.Spdisplays.ToString(), out var cardsData);
            List<object> videoCardsList = null;

            try
            {
                // A single dictionary goes to the single-card path below; any other
                // non-enumerable value returns here.
                if (cardsData is Dictionary<string, object>) hasError = true;
                else if (!(cardsData is IEnumerable<object> cards)) return;
                else videoCardsList = cards.ToList();
            }
            catch (Exception e)
            {
                // The exception is only written to the console before falling back to the
                // single-card path.
                Console.WriteLine(e);
                hasError = true;
            }

            if (!hasError)
            {
                foreach (var c in videoCardsList)
                {
                    var card      = (Dictionary<string, object>)c;
                    var cardType  = GetValueForKey("sppci_model",card).ToString();
                    // Enum.TryParse also accepts numeric text, so a model of "0" or "1" maps to a
                    // member. Models that match nothing are ignored.
                    bool res = Enum.TryParse(cardType, true, out InventoryCardType cardEnum);

                    if (res)
                    {
                        if (cardEnum == InventoryCardType.spdisplays_gpu)
                        {
                            var video = new RemoteVideo
                            {
                                Name       = GetValueForKey("_name", card).ToString(),
                                AdapterRam = GetValueForKey("spdisplays_vram", card).ToString()
                            };

                            inventoryVideo.Add(video);
                        }

                        else if (cardEnum == InventoryCardType.sppci_ethernet)
                        {
                            var
                                networkCard = new RemoteNetworkAdapter
                                {
                                    Description = GetValueForKey("_name", card).ToString()
                                };

                            inventoryNetworkAdapter.Add(networkCard);
                        }
                    }
                }

                // The list path ends here so the single-card code below runs only when hasError
                // was set.
                return;
            }

            // This cast assumes the value is a dictionary, which holds when hasError came from the
            // dictionary check.
            var singleCard = (Dictionary<string, object>) cardsData;

            var singleCardType = GetValueForKey("sppci_model", singleCard).ToString();
            bool singleRes = Enum.TryParse(singleCardType, true, out InventoryCardType singleCardEnum);

            if (singleRes)
            {
                if (singleCardEnum == InventoryCardType.spdisplays_gpu)
                {
                    var video = new RemoteVideo
                    {
                        Name = GetValueForKey("_name", singleCard).ToString(),
                        AdapterRam = GetValueForKey("spdisplays_vram", singleCard).ToString()
                    };

                    inventoryVideo.Add(video);
                    return;
                }

                if (singleCardEnum == InventoryCardType.sppci_ethernet)
                {
                    var
                        networkCard = new RemoteNetworkAdapter
                        {
                            Description = GetValueForKey("_name", singleCard).ToString()
                        };

                    inventoryNetworkAdapter.Add(networkCard);
                }
            }
        }

        /// <summary>
        /// Maps a null string to an empty one so the parses and assignments that follow never see
        /// null.
        /// </summary>
        private static string GetStringValueForKey(string value)
        {
            return value ?? string.Empty;
        }

        /// <summary>
        /// Returns a generic dictionary view of a property-list value. An existing
        /// Dictionary&lt;string, object&gt; is returned as the same instance, and any other
        /// IDictionary is copied. Returns null for non-dictionaries, for any null value and for any
        /// non-string key.
        /// </summary>
        private static Dictionary<string, object> MakePropertyListDictionary(object plistObject)
        {
            if (plistObject is Dictionary<string, object> dictionary)
            {
                return dictionary;
            }

            if (plistObject is IDictionary idictionary)
            {
                var convertedDictionary = new Dictionary<string, object>();

                var dictionaryEnumerator = idictionary.GetEnumerator();

                try
                {
                    while (dictionaryEnumerator.MoveNext())
                    {
                        var entry      = (DictionaryEntry)dictionaryEnumerator.Current;
                        var entryValue = entry.Value;

                        // One null value rejects the whole dictionary; the partial copy is
                        // discarded.
                        if (entryValue == null)
                            return null;

                        var plistEntryKey = entry.Key;

                        if (!(plistEntryKey is string plistKeyAsString))
                            return null;

                        // Keys come from an IDictionary, so a repeated key would already be ruled
                        // out; Add keeps the original entry order.
                        convertedDictionary.Add(plistKeyAsString, entryValue);
                    }
                }
                finally
                {
                    (dictionaryEnumerator as IDisposable)?.Dispose();
                }

                return convertedDictionary;
            }

            return null;
        }
    }
}
