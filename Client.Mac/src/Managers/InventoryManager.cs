/*
 * Turns an InventorySystemInformation object into an HTML report and, alongside it, fills a
 * TreeList with the same data. It also compares two serialized inventories after stripping a fixed
 * set of XML nodes, loads an inventory through an open panel, and builds an inventory from a plist
 * system report. GetSystemInformationHtml calls one Add* method per section. Each of these reads
 * the section's objects by reflection, adds nodes to the tree, collects HTML fragments, and hands
 * them to WriteSection, which adds a titled, iconed block. Labels come from GetPropertyInfoName,
 * and values come from GetDisplayValue, which applies each property's InventoryAttribute.
 * LoadInventoryPList uses the first top-level plist value as a map of data types, fills per-kind
 * lists, and copies them into the result according to the report connection's flags.
 */
using Daldevel.RemoteDesktopManager.Business;
using Client;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Declares no fields, so it keeps no state between calls; everything it reads comes from its
    /// arguments or from the Kernel UI service and resource classes.
    /// </summary>
    public static class InventoryManager
    {
        #region public methods

        /// <summary>
        /// Device kinds read from the "sppci_device_type" entry of display data. The member names
        /// are spelled like the plist strings so that Enum.TryParse can map them directly. Because
        /// TryParse also accepts numeric text, "1" maps to spdisplays_gpu. Any other string fails
        /// to parse, and that entry is ignored.
        /// </summary>
        public enum InventoryCardType
        {
            sppci_ethernet = 0,
            spdisplays_gpu = 1,
        }

        /// <summary>
        /// Produces a full HTML document whose sections follow the fixed order of the calls below.
        /// Every Add* call writes both its HTML block into body and its top-level node into tree,
        /// so the tree gets one node per non-empty section in that same order. Sections with null
        /// or empty data add nothing to either output.
        /// </summary>
        public static string GetSystemInformationHtml(Connection connection, InventorySystemInformation remoteSystemInformation, string title, bool showSystemInformations, TreeList tree)
        {
            // A null inventory gives string.Empty rather than an empty document, and the tree is
            // left untouched.
            if (remoteSystemInformation == null)
            {
                return string.Empty;
            }

            var html = new StringBuilder();
            var body = new StringBuilder();

            // All sections are appended to body after this opening div, so the column layout wraps
            // every section block.
            body.AppendLine("<div class='section-columns'>");
            // bodyInside only ever receives what WriteItemContentEnd writes, and it is appended
            // right after the last section.
            var bodyInside = new StringBuilder();

            //General
            AddSysInfo(tree, remoteSystemInformation, title, body);

            //Processors
            AddItemList(tree, remoteSystemInformation.Processors?.ToArray<object>(), body, UIResources.gbProcessor, title, "Name", "processor-icon", SvgNames.Processor);

            //Memory
            AddMemory(tree, remoteSystemInformation, title, body);

            //CDRoms
            AddItemList(tree, remoteSystemInformation.CDRoms?.ToArray<object>(), body, UIResources.gbCDRom, title, "Name", "drive-icon", SvgNames.Disk);

            //SoundDevices
            AddItemList(tree, remoteSystemInformation.SoundDevice?.ToArray<object>(), body, UIResources.gbSound, title, "Name", "sound-icon", SvgNames.Sound);

            //Videos
            AddItemList(tree, remoteSystemInformation.Videos?.ToArray<object>(), body, UIResources.gbVideo, title, "Name", "video-icon", SvgNames.Video);

            //Monitors
            AddItemList(tree, remoteSystemInformation.Monitors?.ToArray<object>(), body, UIResources.gbMonitors, title, "Name", "monitor-icon", SvgNames.Session);

            //Devices
            AddDevices(tree, remoteSystemInformation, title, body);

            //Storage (LogicalDrive)
            AddItemList(tree, remoteSystemInformation.LogicalDrives?.ToArray<object>(), body, UIResources.gbLogicalDrives, title, "Name", "drive-icon", SvgNames.Drive);

            //Networks (NetworkAdapter)
            AddItemList(tree, remoteSystemInformation.NetworkAdapters?.ToArray<object>(), body, UIResources.gbNetworkAdapters, title, "Description", "drive-icon", SvgNames.Network);

            //Share
            AddItemList(tree, remoteSystemInformation.Shares?.ToArray<object>(), body, UIResources.lblShares, title, "Name", "drive-icon", SvgNames.Share);

            //StartUp
            AddItemList(tree, remoteSystemInformation.StartUps?.ToArray<object>(), body, UIResources.gbStartUp, title, "Name", "start-up-icon", SvgNames.StartUp);

            //Printers
            AddPrinter(tree, remoteSystemInformation, title, body);

            //Users (Account)
            AddItemList(tree, remoteSystemInformation.LocalAccounts?.ToArray<object>(), body, UIResources.gbLocalAccounts, title, "Name", "account-icon", SvgNames.Account);

            //Products
            AddProduct(tree, remoteSystemInformation, title, body);

            //Services
            AddServices(tree, remoteSystemInformation, title, body);

            //Hotfixes
            AddFixes(tree, remoteSystemInformation, title, body);

            HtmlExportManager.WriteItemContentEnd(bodyInside);

            // The title is HTML-encoded because it is inserted into the heading as text; an
            // unencoded "<" in a title would otherwise start a tag.
            html.AppendLine("<html>")
                .AppendLine("<body>")
                .AppendLine("<div class=\"container-sys\">")
                .AppendFormat("<h1 class=\"description title\">{0}</h1>", WebUtility.HtmlEncode(title))
                .AppendLine("<h3 class=\"last-scan-wrapper scha tab-item\"></h3>")
                .AppendLine("<div id='TabManageUsers' class='row-group clear'>");

            //Adding the css stylesheet.
            var css = Kernel.UIService.Theme == Theme.Dark ? InventoryStyleSheet.CssDark : InventoryStyleSheet.CssLight;
            // The stylesheet is picked from the UI theme at call time, so the saved HTML keeps the
            // colours of whichever theme was active when it was built. It then passes through
            // ReportDescriptor.GetCssText and ManifestManager.PrepareCssText before it is embedded
            // inline.
            string cssText = ManifestManager.PrepareCssText(ReportDescriptor.GetCssText(css, new Guid("F3A04995-5269-4A19-B52E-4776AFD37A32"), true));

            // Output order is the stylesheet, then the script, then the sections, then the closing
            // tags. body.Append(bodyInside) adds the trailing content to body itself and returns
            // it, so body is what gets written.
            html.Append(cssText)
                .AppendLine()
                //Adding the javascript code.
                .AppendLine(InventoryJavaScript.Script)
                .Append(body.Append(bodyInside))
                .AppendLine("</div></body></html>");

            return html.ToString();
        }

        /// <summary>
        /// Two inventories count as equal when their XML text matches once FreezeInventory has
        /// removed the listed nodes from both. Changes only in those fields, such as free memory or
        /// free space, are therefore ignored. A null, empty or whitespace argument on either side
        /// gives false, even if both sides are blank.
        /// </summary>
        public static bool InventoryIsEqual(string inventory1, string inventory2)
        {
            if (String.IsNullOrWhiteSpace(inventory1) || String.IsNullOrWhiteSpace(inventory2))
            {
                return false;
            }

            // Both sides go through the same node removal. The final == is an ordinal string
            // comparison, so any difference in whitespace or element order that survives the
            // removal makes them unequal.
            string sfreezed = FreezeInventory(inventory1);
            string sfreezed1 = FreezeInventory(inventory2);
            return sfreezed == sfreezed1;
        }

        /// <summary>
        /// Shows an open panel filtered to inventory files. The result is whatever the callback
        /// stored in the captured local, so a loaded object comes back only if the callback has run
        /// by the time ShowOpenPanel returns; otherwise the method returns null.
        /// </summary>
        public static InventorySystemInformation LoadInventorySystemInformation()
        {
            InventorySystemInformation systemInformation = null;
            UIService.ShowOpenPanel(FilterConsts.INVENTORY_FILTER, false, paths =>
            {
                // Cancelling, or a selection with no paths, leaves systemInformation null. When
                // several files are chosen, only the first one is read.
                if (paths == null || paths.Length < 1)
                {
                    return;
                }
                var inventoryPath = paths[0];
                if (string.IsNullOrWhiteSpace(inventoryPath))
                {
                    return;
                }
                // If the file cannot be deserialized into an InventorySystemInformation, an error
                // message is shown and the caller receives null.
                systemInformation = SerializationManager.LoadObjectFromFile<InventorySystemInformation>(inventoryPath);
                if (systemInformation == null)
                {
                    MessageBox.ShowErrorMessage(MsgResources.CouldnTLoadInventoryFile);
                    return;
                }
            }
            , false, true);

            return systemInformation;
        }

        /// <summary>
        /// Builds the credential from the connection's Tools prepared user name, domain and
        /// password. The credential is returned even when it is empty; isTool reports whether
        /// CredentialInfo.IsEmpty was false, so callers must check isTool before relying on it.
        /// </summary>
        public static global::RemoteDesktopManager.AddOn.CredentialInfo ResolveInventoryCredentials(Connection connection, out bool isTool)
        {
            var credential = new global::RemoteDesktopManager.AddOn.CredentialInfo
            {
                UserName = connection.Tools.PreparedUserName,
                Domain = connection.Tools.PreparedDomain,
                Password = connection.Tools.PreparedPassword
            };
            isTool = !credential.IsEmpty;
            return credential;
        }
        #endregion

        #region private methods
        #region HtmlExport Methods

        /// <summary>
        /// Adds a two-column row (label, value) to tree under parentNode. Section headers pass no
        /// parent, and children pass their header's node. A null text or text2 adds nothing and
        /// returns null. That null is the same value as "no parent", so a later call using it as
        /// parent behaves like a header call.
        /// </summary>
        private static TreeListNode AppendNodeText(TreeList tree, String text, String text2 = "", TreeListNode parentNode = null)
        {
            if (text == null || text2 == null)
            {
                return null;
            }

            return (TreeListNode)tree.AppendNode(new String[] { text, text2 }, parentNode);
        }

        /// <summary>
        /// Adds the BIOS header and its head rows to the HTML list, plus a BIOS tree node with one
        /// child per property that has both a label and a value. A missing Bios contributes nothing
        /// to either output.
        /// </summary>
        private static void AddTreeBios(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> treeList)
        {
            if (remoteSystemInformation.Bios == null)
            {
                return;
            }

            treeList.Add(HtmlExportManager.GetItemContentStart("item-list"));
            treeList.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.gbBios), null));
            AddHead(remoteSystemInformation.Bios, treeList);

            var biosNode = AppendNodeText(tree, UIResources.gbBios);
            foreach (var propertyInfo in remoteSystemInformation.Bios.GetType().GetProperties())
            {
                var fieldName = GetPropertyInfoName(propertyInfo);
                // GetDisplayValue returns null for properties whose attribute hides them, so the
                // blank check below also drops hidden properties.
                var fieldValue = GetDisplayValue(propertyInfo, remoteSystemInformation.Bios);

                if (string.IsNullOrWhiteSpace(fieldName) || string.IsNullOrWhiteSpace(fieldValue))
                {
                    continue;
                }

                // Only properties declared as DateTime are reformatted. Their display text is
                // parsed back into a date and shown through FormatManager.FormatDate. If parsing
                // fails, the display text is kept as it is.
                if (propertyInfo.PropertyType == typeof(DateTime))
                {
                    DateTime date;
                    if (DateTime.TryParse(fieldValue, out date))
                    {
                        fieldValue = FormatManager.FormatDate(date);
                    }
                }

                AppendNodeText(tree, fieldName, fieldValue, biosNode);
            }
        }

        /// <summary>
        /// Each motherboard adds its own head rows to the HTML list and its own tree child, named
        /// after it, holding its other properties. A null or empty array adds nothing, not even the
        /// section header row.
        /// </summary>
        private static void AddTreeMotherboard(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> treeList)
        {
            if (remoteSystemInformation.Motherboards == null || !remoteSystemInformation.Motherboards.Any())
            {
                return;
            }

            treeList.Add(HtmlExportManager.GetItemContentStart("motherboard-list"));
            treeList.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.gbMotherboard), null));

            var motherboardNode = AppendNodeText(tree, UIResources.gbMotherboard);
            foreach (var motherboard in remoteSystemInformation.Motherboards)
            {
                AddHead(motherboard, treeList);

                var tsr = AppendNodeText(tree, motherboard.Name, string.Empty, motherboardNode);
                foreach (var propertyInfo in motherboard.GetType().GetProperties())
                {
                    var name = GetPropertyInfoName(propertyInfo);
                    var value = GetDisplayValue(propertyInfo, motherboard);

                    // The Name property is already shown as the parent node.
                    if (propertyInfo.Name == nameof(motherboard.Name))
                    {
                        continue;
                    }

                    // Only the value is checked here. GetPropertyInfoName falls back to the
                    // property's own name, so the label is never blank.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        AppendNodeText(tree, name, value, tsr);
                    }
                }
            }
        }

        /// <summary>
        /// The memory fields are scaled from kilobytes up for display and divided back at the end,
        /// because the OperatingSystem object belongs to the caller and is changed in place. For
        /// example, 8,388,608 becomes 8,589,934,592 during the loop and returns to 8,388,608
        /// afterwards. If an exception interrupts the loop, the values stay scaled.
        /// </summary>
        private static void AddTreeOperatingSystem(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> treeList)
        {
            if (remoteSystemInformation.OperatingSystem == null)
            {
                return;
            }

            // Convert kilobytes into Bytes
            remoteSystemInformation.OperatingSystem.FreePhysicalMemory *= 1024;
            remoteSystemInformation.OperatingSystem.FreeVirtualMemory *= 1024;
            remoteSystemInformation.OperatingSystem.SizeStoredInPagingFiles *= 1024;
            remoteSystemInformation.OperatingSystem.TotalVirtualMemorySize *= 1024;
            remoteSystemInformation.OperatingSystem.TotalVisibleMemorySize *= 1024;

            treeList.Add(HtmlExportManager.GetItemContentStart("os-list"));
            treeList.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.gbOS), null));
            AddHead(remoteSystemInformation.OperatingSystem, treeList);

            // The OS node's value column shows the wrapper's OSName, not OperatingSystem.Name.
            var osNode = AppendNodeText(tree, UIResources.gbOS, remoteSystemInformation.OSName);
            foreach (var propertyInfo in remoteSystemInformation.OperatingSystem.GetType().GetProperties())
            {
                var fieldName = GetPropertyInfoName(propertyInfo);
                var fieldValue = GetDisplayValue(propertyInfo, remoteSystemInformation.OperatingSystem);

                if (string.IsNullOrWhiteSpace(fieldValue))
                {
                    continue;
                }

                // The Name property row is shown as OSName under the lblName label, which keeps it
                // consistent with the node's value column.
                if (propertyInfo.Name == "Name")
                {
                    AppendNodeText(tree, UIResources.lblName, remoteSystemInformation.OSName, osNode);
                }
                else
                {
                    if (propertyInfo.PropertyType == typeof(DateTime))
                    {
                        if (!string.IsNullOrWhiteSpace(fieldValue))
                        {
                            DateTime date;
                            if (DateTime.TryParse(fieldValue, out date))
                            {
                                fieldValue = FormatManager.FormatDate(date);
                            }
                        }
                    }

                    AppendNodeText(tree, fieldName, fieldValue, osNode);
                }
            }

            // Dividing back restores the stored kilobyte values. Without this step, building the
            // report a second time from the same object would multiply again, showing 1024 times
            // too much.
            remoteSystemInformation.OperatingSystem.FreePhysicalMemory /= 1024;
            remoteSystemInformation.OperatingSystem.FreeVirtualMemory /= 1024;
            remoteSystemInformation.OperatingSystem.SizeStoredInPagingFiles /= 1024;
            remoteSystemInformation.OperatingSystem.TotalVirtualMemorySize /= 1024;
            remoteSystemInformation.OperatingSystem.TotalVisibleMemorySize /= 1024;
        }

        /// <summary>
        /// Turns every property of information that has a non-blank label and display value into
        /// one HTML row. Each value is computed twice, once in the filter and once in the
        /// projection. Hidden properties return null and are filtered out. DateTime values go
        /// through GetRowValueDate, and the property name is passed along with both the label and
        /// the value.
        /// </summary>
        private static void AddHead(object information, List<string> treeList)
        {
            if (information == null)
            {
                return;
            }

            treeList.AddRange(information.GetType().GetProperties()
                .Where(propertyInfo => !string.IsNullOrWhiteSpace(GetPropertyInfoName(propertyInfo)) && !string.IsNullOrWhiteSpace(GetDisplayValue(propertyInfo, information)))
                .Select(propertyInfo =>
                {
                    var name = GetPropertyInfoName(propertyInfo);
                    var value = GetDisplayValue(propertyInfo, information);
                    if (propertyInfo.PropertyType == typeof(DateTime) && !string.IsNullOrWhiteSpace(value))
                    {
                        value = HtmlExportManager.GetRowValueDate(value);
                    }
                    return HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(name, propertyInfo.Name, ""), HtmlExportManager.GetRowValue(value, propertyInfo.Name));
                }));
        }

        /// <summary>
        /// Builds one HTML table for all pointing devices plus a tree node per device. For example,
        /// if device A has Name and Manufacturer and device B has Name and HardwareType, the table
        /// has those three columns and A's HardwareType cell is empty.
        /// </summary>
        private static void AddTreePointingDevice(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> treeList)
        {
            if (remoteSystemInformation.Devices == null || remoteSystemInformation.Devices.PointingDevices == null || !remoteSystemInformation.Devices.PointingDevices.Any())
            {
                return;
            }

            var tsr = AppendNodeText(tree, UIResources.gbPointingDevice);
            // The header set adds the Name column once and each other label the first time it
            // appears. A row leaves a value that is not present empty under its column.
            var headList = new HashSet<string>();
            var valueList = new List<Dictionary<string, string>>();
            treeList.Add(HtmlExportManager.GetItemContentStart("device-list"));
            treeList.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.gbPointingDevice), null));

            foreach (var pointing in remoteSystemInformation.Devices.PointingDevices)
            {
                // A device node is created before its properties are read, so a device whose only
                // shown value is its name still appears.
                var child = AppendNodeText(tree, pointing.Name, string.Empty, tsr);
                var line = new Dictionary<string, string>();
                headList.Add(UIResources.lblName);
                // Values are HTML-encoded when stored in the row dictionary, while the tree
                // receives the raw text.
                line[UIResources.lblName] = WebUtility.HtmlEncode(pointing.Name);
                foreach (var propertyInfo in pointing.GetType().GetProperties())
                {
                    var name = GetPropertyInfoName(propertyInfo);
                    var value = GetDisplayValue(propertyInfo, pointing);

                    if (propertyInfo.Name == "Name")
                    {
                        continue;
                    }

                    if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value))
                    {
                        continue;
                    }
                    headList.Add(name);
                    line[name] = WebUtility.HtmlEncode(value);
                    // Label and value are fetched again here; the result is the same as name and
                    // value above.
                    AppendNodeText(tree, GetPropertyInfoName(propertyInfo), GetDisplayValue(propertyInfo, pointing), child);
                }
                valueList.Add(line);
            }

            // Every row is projected over the same headList enumeration that supplies the header
            // array, so each row has exactly one cell per column, in matching order. A missing key
            // becomes an empty cell.
            treeList.Add(HtmlExportManager.GetRowTable(headList.ToArray(), valueList.Select(row => headList.Select(head => row.ContainsKey(head) ? row[head] : string.Empty).ToArray()).ToArray(), false));
        }

        /// <summary>
        /// Same table-and-tree pattern as pointing devices, grouped under the gbOther label. It
        /// writes no GetItemContentStart before its header row; the pointing-device section does.
        /// </summary>
        private static void AddTreeSimpleDevice(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> treeList)
        {
            if (remoteSystemInformation.Devices == null || remoteSystemInformation.Devices.SimpleDevice == null || !remoteSystemInformation.Devices.SimpleDevice.Any())
            {
                return;
            }

            var tsr = AppendNodeText(tree, UIResources.gbOther);
            var headList = new HashSet<string>();
            var valueList = new List<Dictionary<string, string>>();
            treeList.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.gbOther), null));
            foreach (var simpleDevice in remoteSystemInformation.Devices.SimpleDevice)
            {
                var child = AppendNodeText(tree, simpleDevice.Name, string.Empty, tsr);
                var line = new Dictionary<string, string>();
                headList.Add(UIResources.lblName);
                line[UIResources.lblName] = WebUtility.HtmlEncode(simpleDevice.Name);

                foreach (var propertyInfo in simpleDevice.GetType().GetProperties())
                {
                    var name = GetPropertyInfoName(propertyInfo);
                    var value = GetDisplayValue(propertyInfo, simpleDevice);

                    // The Name property is skipped because it already fills the first column and
                    // labels the device's tree node.
                    if (propertyInfo.Name == "Name" || string.IsNullOrWhiteSpace(name))
                    {
                        continue;
                    }

                    if (string.IsNullOrWhiteSpace(value))
                    {
                        continue;
                    }

                    headList.Add(name);
                    line[name] = WebUtility.HtmlEncode(value);

                    AppendNodeText(tree, GetPropertyInfoName(propertyInfo), GetDisplayValue(propertyInfo, simpleDevice), child);
                }
                valueList.Add(line);
            }

            treeList.Add(HtmlExportManager.GetRowTable(headList.ToArray(), valueList.Select(row => headList.Select(head => row.ContainsKey(head) ? row[head] : string.Empty).ToArray()).ToArray(), false));
        }

        /// <summary>
        /// Same table-and-tree pattern as pointing devices, for keyboards. Like simple devices, it
        /// writes only a header row before its table.
        /// </summary>
        private static void AddTreeKeyboards(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> treeList)
        {
            if (remoteSystemInformation.Devices == null || remoteSystemInformation.Devices.Keyboards == null || !remoteSystemInformation.Devices.Keyboards.Any())
            {
                return;
            }

            var tsr = AppendNodeText(tree, UIResources.gbKeyboard);
            var headList = new HashSet<string>();
            var valueList = new List<Dictionary<string, string>>();
            treeList.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.gbKeyboard), null));

            foreach (var keyboard in remoteSystemInformation.Devices.Keyboards)
            {
                var child = AppendNodeText(tree, keyboard.Name, string.Empty, tsr);
                var line = new Dictionary<string, string>();
                headList.Add(UIResources.lblName);
                line[UIResources.lblName] = WebUtility.HtmlEncode(keyboard.Name);

                foreach (var propertyInfo in keyboard.GetType().GetProperties())
                {
                    var name = GetPropertyInfoName(propertyInfo);

                    var value = GetDisplayValue(propertyInfo, keyboard);

                    if (propertyInfo.Name == "Name")
                    {
                        continue;
                    }

                    if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value))
                    {
                        continue;
                    }

                    headList.Add(name);
                    line[name] = WebUtility.HtmlEncode(value);

                    AppendNodeText(tree, GetPropertyInfoName(propertyInfo), GetDisplayValue(propertyInfo, keyboard), child);
                }
                valueList.Add(line);
            }

            treeList.Add(HtmlExportManager.GetRowTable(headList.ToArray(), valueList.Select(row => headList.Select(head => row.ContainsKey(head) ? row[head] : string.Empty).ToArray()).ToArray(), false));
        }

        /// <summary>
        /// Adds head rows for the System object and an optional time-zone row to the HTML list. In
        /// the tree, the Computer node gets the computer name first and then one child per
        /// property. Every property is passed through; AppendNodeText skips only null values, so
        /// hidden properties vanish while blank but non-null ones still produce rows.
        /// </summary>
        private static void AddTreeComputerSystem(TreeList tree, InventorySystemInformation remoteSystemInformation, List<string> treeList)
        {
            if (remoteSystemInformation.System == null)
            {
                return;
            }

            AddHead(remoteSystemInformation.System, treeList);

            var computerNode = AppendNodeText(tree, UIResources.gbComputer);
            AppendNodeText(tree, UIResources.gbName, remoteSystemInformation.ComputerName, computerNode);
            foreach (var propertyInfo in remoteSystemInformation.System.GetType().GetProperties())
            {
                AppendNodeText(tree, GetPropertyInfoName(propertyInfo), GetDisplayValue(propertyInfo, remoteSystemInformation.System), computerNode);
            }

            var timeZoneLabel = UIResources.lblTimeZone;
            // The time-zone row needs a TimeZone object, a non-blank label resource and a
            // non-blank description. Returning at any of these checks still leaves the computer
            // rows already written.
            if (remoteSystemInformation.TimeZone == null || string.IsNullOrWhiteSpace(timeZoneLabel))
            {
                return;
            }

            var timeZone = remoteSystemInformation.TimeZone.Description;
            if (string.IsNullOrWhiteSpace(timeZone))
            {
                return;
            }

            treeList.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(timeZoneLabel, "", ""), HtmlExportManager.GetRowValue(timeZone, timeZoneLabel)));
            AppendNodeText(tree, UIResources.lblTimeZone, remoteSystemInformation.TimeZone.Description, computerNode);
        }

        /// <summary>
        /// Writes nothing when treeList is null or empty, so a section whose parts all returned
        /// early disappears from the report. The title gets the current local time appended in
        /// parentheses, and the fragments are joined with three tab character references between
        /// them.
        /// </summary>
        private static void WriteSection(string cssClass, string header, string title, List<string> treeList, StringBuilder html, string svgName)
        {
            if (treeList == null || !treeList.Any())
            {
                return;
            }

            WriteSectionTitle(header, string.Format("{0} ({1})", title, DateTime.Now), html, svgName);
            HtmlExportManager.WriteItemContentStart(cssClass, html);
            html.Append(String.Join("&#9;&#9;&#9;", treeList));
            HtmlExportManager.WriteItemContentEnd(html);
        }

        /// <summary>
        /// Looks the icon up among the standard SVGs first and falls back to the custom set when
        /// the result is null or empty.
        /// </summary>
        private static void WriteSectionTitle(string header, string title, StringBuilder html, string svgName)
        {
            var svg = ImageResources.GetSvgRaw(svgName, ImagePaletteType.Html);
            if (string.IsNullOrEmpty(svg))
            {
                svg = ImageResources.GetCustomSvgRaw(svgName, ImagePaletteType.Html);
            }

            HtmlExportManager.WriteTitleSection(header, title, svg, html);
        }

        /// <summary>
        /// Generic section for any object type. namePropertyName chooses the property that labels
        /// each row and tree node; network adapters pass "Description". Array properties go only
        /// into the tree, as a group node with one child per element, and never into the HTML
        /// table. Properties named InstallDate, and DateTime values equal to DateTime.MinValue, are
        /// left out.
        /// </summary>
        private static void AddItemList(TreeList tree, object[] items, StringBuilder html, string header, string title, string namePropertyName, string cssClass, string svgName)
        {
            if (items == null || !items.Any())
            {
                return;
            }

            var treeStrings = new List<string>();
            var headList = new HashSet<string>();
            var valueList = new List<Dictionary<string, string>>();
            var itemsNode = AppendNodeText(tree, header);
            foreach (var item in items)
            {
                // A type without the name property, or a null name value, gets an empty label.
                var namePropertyInfo = item.GetType().GetProperty(namePropertyName);
                var itemName = string.Empty;
                if (namePropertyInfo != null)
                {
                    itemName = namePropertyInfo.GetValue(item)?.ToString() ?? string.Empty;
                }

                var child = AppendNodeText(tree, itemName, string.Empty, itemsNode);
                var line = new Dictionary<string, string>();
                headList.Add(UIResources.lblName);
                line[UIResources.lblName] = WebUtility.HtmlEncode(itemName);

                foreach (var propertyInfo in item.GetType().GetProperties())
                {
                    // The raw ToString text is checked before any formatting, so a property whose
                    // value is null never reaches GetDisplayValue or the array cast.
                    if (propertyInfo.Name == namePropertyName || string.IsNullOrWhiteSpace(FormatGetValue(propertyInfo, item)))
                    {
                        continue;
                    }

                    var name = GetPropertyInfoName(propertyInfo);
                    var value = GetDisplayValue(propertyInfo, item);

                    if (propertyInfo.PropertyType.IsArray)
                    {
                        // Group labels use the "gb" resource prefix instead of "lbl".
                        var arrayNode = AppendNodeText(tree, GetPropertyInfoName(propertyInfo, true), string.Empty, child);
                        foreach (var arrayItem in (object[])propertyInfo.GetValue(item))
                        {
                            AppendNodeText(tree, arrayItem.ToString(), string.Empty, arrayNode);
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(value)
                             && propertyInfo.Name != "InstallDate"
                             && !(propertyInfo.GetValue(item) is DateTime dateValue && dateValue == DateTime.MinValue))
                    {
                        headList.Add(name);
                        line[name] = WebUtility.HtmlEncode(value);
                        AppendNodeText(tree, GetPropertyInfoName(propertyInfo), GetDisplayValue(propertyInfo, item), child);
                    }
                }
                valueList.Add(line);
            }

            // A non-empty items array always produces exactly one table, so WriteSection receives
            // a one-element list and the section always appears.
            treeStrings.Add(HtmlExportManager.GetRowTable(headList.ToArray(), valueList.Select(row => headList.Select(head => row.ContainsKey(head) ? row[head] : string.Empty).ToArray()).ToArray(), false));
            WriteSection(cssClass, header, title, treeStrings, html, svgName);
        }

        /// <summary>
        /// Computer, BIOS, operating system and motherboard all share one fragment list and so form
        /// a single system-information section in that order. If all four are absent, the list
        /// stays empty and WriteSection writes nothing.
        /// </summary>
        private static void AddSysInfo(TreeList tree, InventorySystemInformation remoteSystemInformation, string title, StringBuilder html)
        {
            var treeList = new List<String>();

            AddTreeComputerSystem(tree, remoteSystemInformation, treeList);
            AddTreeBios(tree, remoteSystemInformation, treeList);
            AddTreeOperatingSystem(tree, remoteSystemInformation, treeList);
            AddTreeMotherboard(tree, remoteSystemInformation, treeList);

            WriteSection("info-icon", UIResources.lblShowSystemInformation, title, treeList, html, SvgNames.Hardware);
        }

        private static string GetPropertyInfoName(PropertyInfo propertyInfo, bool isGroup = false)
        {
            // The label is a resource keyed by a prefix plus the property name. "Manufacturer"
            // looks up "lblManufacturer", or "gbManufacturer" for a group. When no resource text
            // exists, the property name itself is returned, so the result is never blank.
            var name = UIResources.ResourceManager.GetString(isGroup ? "gb" + propertyInfo.Name : "lbl" + propertyInfo.Name);
            if (!string.IsNullOrWhiteSpace(name))
            {
                return name;
            }

            return propertyInfo.Name;
        }

        /// <summary>
        /// Keyboards, pointing devices and other devices share one fragment list and form one
        /// devices section. It is written only if at least one of the three added something.
        /// </summary>
        private static void AddDevices(TreeList tree, InventorySystemInformation remoteSystemInformation, string title, StringBuilder html)
        {
            var treeList = new List<string>();

            AddTreeKeyboards(tree, remoteSystemInformation, treeList);
            AddTreePointingDevice(tree, remoteSystemInformation, treeList);
            AddTreeSimpleDevice(tree, remoteSystemInformation, treeList);

            WriteSection("device-icon", UIResources.gbDevices, title, treeList, html, SvgNames.Keyboard);
        }

        /// <summary>
        /// The HTML table is built from GetHotfixRow with four columns. The tree gets a node per
        /// hotfix, whose date comes from InstallDate when set, or else from InstalledOn parsed with
        /// the fr-CA culture. When neither gives a date, the date rows show an empty value.
        /// </summary>
        private static void AddFixes(TreeList tree, InventorySystemInformation remoteSystemInformation, string title, StringBuilder html)
        {
            if (remoteSystemInformation.QuickFixEngineerings == null || !remoteSystemInformation.QuickFixEngineerings.Any())
            {
                return;
            }

            var windowsFixes = AppendNodeText(tree, UIResources.gbHotfixes);

            var treeStrings = new List<string>
            {
                HtmlExportManager.GetRowTable(new string[]{UIResources.lblWindowsHotfixs,
                                                           UIResources.lblDescription,
                                                           UIResources.lblInstallDate,
                                                           UIResources.lblDetails
                                                          },
                                              remoteSystemInformation.QuickFixEngineerings.Select(GetHotfixRow).ToArray(), false)
            };

            foreach (var fix in remoteSystemInformation.QuickFixEngineerings)
            {
                string date = string.Empty;

                if (fix.InstallDate != DateTime.MinValue)
                {
                    date = FormatManager.FormatDate(fix.InstallDate);
                }
                else if (!string.IsNullOrWhiteSpace(fix.InstalledOn))
                {
                    DateTime dateTime = DateTime.MinValue;
                    try
                    {
                        // Parse errors are swallowed. dateTime then stays at MinValue, so the
                        // check below leaves date empty.
                        dateTime = DateTime.Parse(fix.InstalledOn, new CultureInfo("fr-CA"));
                    }
                    catch { }
                    if (dateTime != DateTime.MinValue)
                    {
                        date = FormatManager.FormatDate(dateTime);
                    }
                }

                var child = AppendNodeText(tree, fix.HotFixID, string.Empty, windowsFixes);

                foreach (var propertyInfo in fix.GetType().GetProperties())
                {
                    // The Size property never appears in the tree.
                    if (propertyInfo.Name == "Size")
                    {
                        continue;
                    }

                    if (string.IsNullOrWhiteSpace(FormatGetValue(propertyInfo, fix)))
                    {
                        continue;
                    }

                    if (propertyInfo.PropertyType == typeof(DateTime))
                    {
                        // A DateTime property whose text equals DateTime.MinValue in invariant
                        // form is treated as absent and skipped.
                        if (FormatGetValue(propertyInfo, fix) == DateTime.MinValue.ToString(CultureInfo.InvariantCulture))
                        {
                            continue;
                        }
                    }

                    var value = GetDisplayValue(propertyInfo, fix);
                    // Both date properties show the single date resolved above, so the two rows
                    // always agree.
                    if (propertyInfo.Name == "InstalledOn" || propertyInfo.Name == "InstallDate")
                    {
                        value = date;
                    }

                    AppendNodeText(tree, GetPropertyInfoName(propertyInfo), value, child);
                }
            }

            WriteSection("hotfix-icon", UIResources.lblShowWindowsHotFixes, title, treeStrings, html, SvgNames.Disk);
        }

        /// <summary>
        /// Builds one table row in the same column order as the header set in AddFixes: hotfix ID,
        /// description, install date and details. The four optional fields become "Label: value"
        /// entries. Blank ones are dropped and the rest are joined with tab character references,
        /// then passed as the third argument of GetRowLabel with the hotfix ID.
        /// </summary>
        private static string[] GetHotfixRow(RemoteQuickFixEngineering fix)
        {
            var details = new List<string>
            {
                string.IsNullOrWhiteSpace(fix.FixComments) ? string.Empty : UIResources.lblFixComments + ": " + fix.FixComments,
                string.IsNullOrWhiteSpace(fix.FixStatus) ? string.Empty : UIResources.lblFixStatus + ": " + fix.FixStatus,
                string.IsNullOrWhiteSpace(fix.Name) ? string.Empty : UIResources.lblName + ": " + fix.Name,
                string.IsNullOrWhiteSpace(fix.ServicePackInEffect) ? string.Empty : UIResources.lblServicePackInEffect + ": " + fix.ServicePackInEffect
            };
            var comment = string.Join("&#9;&#9;&#9;", details.Where(detail => !string.IsNullOrWhiteSpace(detail)));

            return new string[]
            {
                HtmlExportManager.GetRowLabel(fix.HotFixID, null, comment),
                WebUtility.HtmlEncode(fix.Description),
                HtmlExportManager.GetRowValueDate(fix.InstalledOn),
                HtmlExportManager.GetRowValueHref(fix.Caption, UIResources.lblWMIHelperGetRemoteSystemInformationHtmlDetails)
            };
        }

        /// <summary>
        /// The total is the sum of every slot's Capacity parsed with long.Parse, so each Capacity
        /// must be decimal integer text; anything else throws. For example, two slots of
        /// "8589934592" sum to 17,179,869,184 bytes, which GetDisplayFileSize formats and TrimStart
        /// strips of leading spaces. The total appears in the Memory node's value column and as a
        /// row before the table.
        /// </summary>
        private static void AddMemory(TreeList tree, InventorySystemInformation remoteSystemInformation, string title, StringBuilder html)
        {
            if (remoteSystemInformation.Memory == null || !remoteSystemInformation.Memory.Any())
            {
                return;
            }

            var totalMemory = Daldevel.Hub.Interoperability.Common.FileUtils.GetDisplayFileSize(remoteSystemInformation.Memory.Select(c => c.Capacity).Sum(long.Parse)).TrimStart(' ');
            var memoryNode = AppendNodeText(tree, UIResources.gbMemory, totalMemory);

            var treeStrings = new List<String>();
            var headList = new HashSet<string>();
            var valueList = new List<Dictionary<string, string>>();
            treeStrings.Add(HtmlExportManager.GetRow(HtmlExportManager.GetRowLabel(UIResources.lblTotalPhysicalMemory, "", ""), HtmlExportManager.GetRowValue(totalMemory, string.Empty)));
            foreach (var slot in remoteSystemInformation.Memory)
            {
                // The slot node's value column shows Capacity as GetDisplayValue formats it, which
                // applies the property's attribute.
                var capacity = GetDisplayValue(slot.GetType().GetProperty("Capacity"), slot);
                var slotNode = AppendNodeText(tree, slot.Name, capacity, memoryNode);

                var line = new Dictionary<string, string>();
                headList.Add(UIResources.lblName);
                line[UIResources.lblName] = WebUtility.HtmlEncode(slot.Name);

                foreach (var propertyInfo in slot.GetType().GetProperties())
                {
                    var name = GetPropertyInfoName(propertyInfo);

                    var value = GetDisplayValue(propertyInfo, slot);

                    // Name already fills the table's first column and labels the slot node, so it
                    // is not repeated.
                    if (propertyInfo.Name == "Name")
                    {
                        continue;
                    }

                    if (!(string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value)))
                    {
                        headList.Add(name);
                        line[name] = WebUtility.HtmlEncode(value);

                        AppendNodeText(tree, name, value, slotNode);
                    }
                }
                valueList.Add(line);
            }
            treeStrings.Add(HtmlExportManager.GetRowTable(headList.ToArray(), valueList.Select(row => headList.Select(head => row.ContainsKey(head) ? row[head] : string.Empty).ToArray()).ToArray(), false));

            WriteSection("memory-icon", UIResources.gbMemory, title, treeStrings, html, SvgNames.Memory);
        }

        /// <summary>
        /// The table and tree follow the device pattern. DateTime properties equal to MinValue are
        /// skipped; the others are shown through FormatManager.FormatDate. The tree header uses
        /// gbPrinters and the HTML section uses gbPrinter.
        /// </summary>
        private static void AddPrinter(TreeList tree, InventorySystemInformation remoteSystemInformation, string title, StringBuilder html)
        {
            if (remoteSystemInformation.Printers == null || !remoteSystemInformation.Printers.Any())
            {
                return;
            }

            var printerNode = AppendNodeText(tree, UIResources.gbPrinters);

            var treeStrings = new List<String>();
            var headList = new HashSet<string>();
            var valueList = new List<Dictionary<string, string>>();
            foreach (var printer in remoteSystemInformation.Printers)
            {
                var slotNode = AppendNodeText(tree, printer.Name, string.Empty, printerNode);

                var line = new Dictionary<string, string>();
                headList.Add(UIResources.lblName);
                line[UIResources.lblName] = WebUtility.HtmlEncode(printer.Name);

                foreach (var propertyInfo in printer.GetType().GetProperties())
                {
                    var name = GetPropertyInfoName(propertyInfo);

                    var value = GetDisplayValue(propertyInfo, printer);

                    if (propertyInfo.Name == "Name")
                    {
                        continue;
                    }

                    if (string.IsNullOrWhiteSpace(FormatGetValue(propertyInfo, printer)) || string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value))
                    {
                        continue;
                    }

                    // The text comparison drops MinValue dates whose text matches the invariant
                    // form; the cast check below catches MinValue dates whose text does not.
                    if (FormatGetValue(propertyInfo, printer) != DateTime.MinValue.ToString(CultureInfo.InvariantCulture))
                    {
                        if (propertyInfo.PropertyType == typeof(DateTime))
                        {
                            if ((DateTime)propertyInfo.GetValue(printer) == DateTime.MinValue)
                            {
                                continue;
                            }
                            value = FormatManager.FormatDate((DateTime)propertyInfo.GetValue(printer));
                        }
                        headList.Add(name);
                        line[name] = WebUtility.HtmlEncode(value);

                        AppendNodeText(tree, name, value, slotNode);
                    }
                }
                valueList.Add(line);
            }

            treeStrings.Add(HtmlExportManager.GetRowTable(headList.ToArray(), valueList.Select(row => headList.Select(head => row.ContainsKey(head) ? row[head] : string.Empty).ToArray()).ToArray(), false));

            WriteSection("printer-icon", UIResources.gbPrinter, title, treeStrings, html, SvgNames.Printer);
        }

        /// <summary>
        /// The HTML table lists every product in the columns Vendor, Name, Version and InstallDate.
        /// The tree includes only products with a non-blank Name.
        /// </summary>
        private static void AddProduct(TreeList tree, InventorySystemInformation remoteSystemInformation, string title, StringBuilder html)
        {
            if (remoteSystemInformation.Products == null || !remoteSystemInformation.Products.Any())
            {
                return;
            }

            var treeNode = AppendNodeText(tree, UIResources.gbProducts);
            var treeStrings = new List<String>
            {
                HtmlExportManager.GetRowTable(new string[]{UIResources.lblVendor,
                                                           UIResources.lblName,
                                                           UIResources.lblVersion,
                                                           UIResources.lblInstallDate
                                                          },
                                              remoteSystemInformation.Products.Select(GetProductRow).ToArray(), false)
            };

            foreach (var product in remoteSystemInformation.Products)
            {
                if (string.IsNullOrWhiteSpace(product.Name))
                {
                    continue;
                }
                var child = AppendNodeText(tree, product.Name, string.Empty, treeNode);
                foreach (var propertyInfo in product.GetType().GetProperties())
                {
                    if (propertyInfo.Name == "Name" || string.IsNullOrWhiteSpace(FormatGetValue(propertyInfo, product)))
                    {
                        continue;
                    }

                    var value = GetDisplayValue(propertyInfo, product);
                    if (propertyInfo.Name == "InstallDate")
                    {
                        // InstallDate is cast to DateTime, so this branch requires that property
                        // to be a DateTime. MinValue means no date and is skipped.
                        if ((DateTime)propertyInfo.GetValue(product) == DateTime.MinValue)
                        {
                            continue;
                        }
                        value = FormatManager.FormatDate((DateTime)propertyInfo.GetValue(product));
                    }
                    AppendNodeText(tree, GetPropertyInfoName(propertyInfo), value, child);
                }
            }

            WriteSection("storage-icon", UIResources.lblShowProducts, title, treeStrings, html, SvgNames.Disk);
        }

        /// <summary>
        /// Builds a row matching the product table header. The vendor cell carries the joined
        /// optional details, such as help link, install location and registration owner, through
        /// GetRowLabel. The install date cell is empty when InstallDate is MinValue.
        /// </summary>
        private static string[] GetProductRow(RemoteProgram product)
        {
            var details = new List<string>
            {
                string.IsNullOrWhiteSpace(product.HelpLink) ? string.Empty : UIResources.lblHelpLink + ": " + product.HelpLink,
                string.IsNullOrWhiteSpace(product.HelpTelephone) ? string.Empty : UIResources.lblHelpTelephone + ": " + product.HelpTelephone,
                string.IsNullOrWhiteSpace(product.InstallLocation) ? string.Empty : UIResources.lblInstallLocation + ": " + product.InstallLocation,
                string.IsNullOrWhiteSpace(product.LocalPackage) ? string.Empty : UIResources.lblLocalPackage + ": " + product.LocalPackage,
                string.IsNullOrWhiteSpace(product.RegCompany) ? string.Empty : UIResources.lblRegistrationCompany + ": " + product.RegCompany,
                string.IsNullOrWhiteSpace(product.RegOwner) ? string.Empty : UIResources.lblRegistrationOwner + ": " + product.RegOwner,
                string.IsNullOrWhiteSpace(product.SKUNumber) ? string.Empty : UIResources.lblSKUNumber + ": " + product.SKUNumber,
                string.IsNullOrWhiteSpace(product.URLInfoAbout) ? string.Empty : UIResources.lblInformationAbout + ": " + product.URLInfoAbout,
                string.IsNullOrWhiteSpace(product.URLUpdateInfo) ? string.Empty : UIResources.lblUpdateInformation + ": " + product.URLUpdateInfo
            };
            var comment = string.Join("&#9;&#9;&#9;", details.Where(detail => !string.IsNullOrWhiteSpace(detail)));

            return new string[]
            {
                HtmlExportManager.GetRowLabel(product.Vendor, null, comment),
                WebUtility.HtmlEncode(product.Name),
                WebUtility.HtmlEncode(product.Version),
                product.InstallDate != DateTime.MinValue ? HtmlExportManager.GetRowValueDate(product.InstallDate) : string.Empty
            };
        }

        /// <summary>
        /// The HTML table shows DisplayName, PathName and State for every service. Tree nodes are
        /// keyed by Name and list the other non-blank properties, and DateTime properties equal to
        /// MinValue are skipped.
        /// </summary>
        private static void AddServices(TreeList tree, InventorySystemInformation remoteSystemInformation, string title, StringBuilder html)
        {
            if (remoteSystemInformation.Services == null || !remoteSystemInformation.Services.Any())
            {
                return;
            }

            var treeNode = AppendNodeText(tree, UIResources.lblServices);
            var treeStrings = new List<String>
            {
                HtmlExportManager.GetRowTable(new string[]{UIResources.lblDisplayName,
                                                           UIResources.lblPathName,
                                                           UIResources.lblState
                                                          },
                                              remoteSystemInformation.Services.Select(c =>
                                                  new string[]{ HtmlExportManager.GetRowLabel(c.DisplayName, "", ""),
                                                                WebUtility.HtmlEncode(c.PathName),
                                                                WebUtility.HtmlEncode(c.State)
                                                              }).ToArray(), false)
            };
            foreach (var service in remoteSystemInformation.Services)
            {
                var child = AppendNodeText(tree, service.Name, string.Empty, treeNode);
                foreach (var propertyInfo in service.GetType().GetProperties())
                {
                    if (propertyInfo.Name == "Name" || string.IsNullOrWhiteSpace(FormatGetValue(propertyInfo, service)))
                    {
                        continue;
                    }

                    var fieldName = GetPropertyInfoName(propertyInfo);
                    var fieldValue = GetDisplayValue(propertyInfo, service);

                    if (string.IsNullOrWhiteSpace(fieldName) || string.IsNullOrWhiteSpace(fieldValue))
                    {
                        continue;
                    }

                    if (FormatGetValue(propertyInfo, service) != DateTime.MinValue.ToString(CultureInfo.InvariantCulture))
                    {
                        if (propertyInfo.PropertyType == typeof(DateTime))
                        {
                            if ((DateTime)propertyInfo.GetValue(service) == DateTime.MinValue)
                            {
                                continue;
                            }
                            fieldValue = FormatManager.FormatDate((DateTime)propertyInfo.GetValue(service));
                        }

                        AppendNodeText(tree, fieldName, fieldValue, child);
                    }
                }
            }

            WriteSection("service-icon", UIResources.lblShowServices, title, treeStrings, html, SvgNames.Services);
        }

        /// <summary>
        /// Chooses a display string using the property's InventoryAttribute, in this order: no
        /// attribute gives the raw text; Hide gives null; a suffix is appended to the value;
        /// EnumType maps the value to a member name; the Size format gives a file size; the Date
        /// format gives a short date. When none of these produces a result, the raw text is used.
        /// Callers rely on the null from Hide to drop the property.
        /// </summary>
        private static string GetDisplayValue(PropertyInfo propertyInfo, object information)
        {
            if (propertyInfo == null)
            {
                return string.Empty;
            }

            var att = propertyInfo.GetCustomAttribute<InventoryAttribute>();
            if (att == null)
            {
                return FormatGetValue(propertyInfo, information);
            }

            if (att.Hide)
            {
                Console.WriteLine(propertyInfo);
                return null;
            }

            // The suffix is appended to the raw text, so a value 2400 with suffix "MHz" gives
            // "2400MHz". A null value gives the suffix alone.
            if (!string.IsNullOrWhiteSpace(att.Sufix))
            {
                var value = propertyInfo.GetValue(information);
                return value?.ToString() + att.Sufix;
            }

            if (att.EnumType != null)
            {
                // The "as int?" test matches only a boxed int. Other types, such as uint or
                // strings, go through the text parse below. Enum.GetName returns null when no
                // member has that number, and callers then treat the property as blank. Text that
                // is not an integer is returned unchanged.
                var value = propertyInfo.GetValue(information) as int?;
                if (value != null)
                {
                    return Enum.GetName(att.EnumType, value.Value);
                }

                int val;

                if (!int.TryParse(propertyInfo.GetValue(information).ToString(), out val))
                {
                    return propertyInfo.GetValue(information).ToString();
                }

                value = val;
                return Enum.GetName(att.EnumType, value.Value);
            }

            switch (att.Format)
            {
                case InventoryAttributeFormat.Size:
                    // Convert.ChangeType accepts any numeric or numeric-text value that fits in a
                    // long. A ulong above long.MaxValue, or non-numeric text, throws; the catch
                    // then falls back to the raw text.
                    object value = propertyInfo.GetValue(information);
                    long longValue;
                    try
                    {
                        longValue = (long)Convert.ChangeType(value, typeof(long));
                    }
                    catch
                    {
                        break;
                    }
                    return Daldevel.Hub.Interoperability.Common.FileUtils.GetDisplayFileSize(longValue).TrimStart(' ');
                case InventoryAttributeFormat.Date:
                    object objValue = propertyInfo.GetValue(information);
                    if (objValue is DateTime)
                    {
                        DateTime dateTime = (DateTime)objValue;
                        // The nullable round trip returns dateTime unchanged; the output uses the
                        // current culture's short date format.
                        return ((DateTime?)dateTime).GetValueOrDefault().ToShortDateString();
                    }
                    break;
            }

            // This plain fallback gives an empty string when the value is null.
            return FormatGetValue(propertyInfo, information);
        }

        /// <summary>
        /// Raw text of a property for blank checks and fallbacks. A null value gives string.Empty,
        /// and other values use their own ToString.
        /// </summary>
        private static string FormatGetValue(PropertyInfo propertyInfo, object information)
        {
            var value = propertyInfo.GetValue(information);
            return value != null ? value.ToString() : string.Empty;
        }

        /// <summary>
        /// Null-to-empty for plist strings read by the AddItems step.
        /// </summary>
        private static string FormatGetValue(string value)
        {
            return value ?? string.Empty;
        }

        /// <summary>
        /// Adding a name to this array makes InventoryIsEqual ignore every XML node with that name,
        /// and removing one makes differences in that field count again. XmlUtils.RemoveNodes does
        /// the stripping on the serialized text.
        /// </summary>
        private static String FreezeInventory(string content)
        {
            var freeze = new string[]{
                "InstallDate"
                , "LastBootUpTime"
                , "RetireBy"
                , "free_space_in_bytes"
                , "CurrentProfileUpdate"
                , "UninstallDate"
                , "VersionDate"
                , "CAL_TIME"
                , "CMD_ENTRIES"
                , "CHANGE_TIME"
                , "OSLanguage"
                , "TimeZone"
                , "InstalledOn"
                , "Build"
                , "Version"
                , "FreePhysicalMemory"
                , "FreeVirtualMemory"
                , "SizeStoredInPagingFiles"
                , "TotalVirtualMemorySize"
                , "LocalDateTime"
                , "FreeSpace"
                , "TotalVisibleMemorySize"
            };
            return XmlUtils.RemoveNodes(content, freeze);
        }

        #endregion

        /// <summary>
        /// Each Add* helper fills one list, or part of the result, from one plist data type.
        /// AddItems always sets System, OperatingSystem, Processors and Motherboards. The other
        /// lists are copied into the result only when the matching flag is on; otherwise those
        /// properties stay as the new object leaves them.
        /// </summary>
        public static InventorySystemInformation LoadInventoryPList(InventoryReportConnection inventoryReportConnection, string reportPath)
        {
            InventorySystemInformation inventorySystemInformation = new InventorySystemInformation();

            List<RemoteLogicalDisk> remoteLogicalDisks = new List<RemoteLogicalDisk>();
            List<RemoteMemory> remoteMemories = new List<RemoteMemory>();
            List<RemoteVideo> remoteVideos = new List<RemoteVideo>();
            List<RemoteNetworkAdapter> remoteNetworkAdapters = new List<RemoteNetworkAdapter>();
            List<RemoteDevice.RemoteSimpleDevice> remoteSimpleDevices = new List<RemoteDevice.RemoteSimpleDevice>();

            // Devices is created up front so that SimpleDevice can be assigned below. It stays
            // non-null even when the flag is off.
            inventorySystemInformation.Devices = new RemoteDevice();

            // 1 GiB
            long ram = 1L * 1024 * 1024 * 1024;

            // The plist root must be dictionary-like. Its first value, in dictionary enumeration
            // order, is used as the map from data type names to their contents. A root that
            // MakeDictionary cannot convert yields null, and reading Values then throws.
            Dictionary<string, object> p = MakeDictionary(MakeDictionary(PlistManager.ReadPlist(reportPath)).Values.First());

            AddHdd(p, remoteLogicalDisks);
            AddMemorySlots(p, ram, remoteMemories);
            // AddVideoAndNetwork and AddNetwork add to the same adapter list: Ethernet entries
            // from the display data come first, then the SPNetworkDataType entries.
            AddVideoAndNetwork(p, remoteVideos, remoteNetworkAdapters);
            AddNetwork(p, remoteNetworkAdapters);
            AddUsb(p, remoteSimpleDevices);
            AddItems(p, inventorySystemInformation);

            // This one flag controls memory, video and simple devices together.
            if (inventoryReportConnection.ShowSystemInformations)
            {
                inventorySystemInformation.Memory = remoteMemories.ToArray();
                inventorySystemInformation.Videos = remoteVideos.ToArray();
                inventorySystemInformation.Devices.SimpleDevice = remoteSimpleDevices.ToArray();
            }
            if (inventoryReportConnection.ShowLogicalDrives)
            {
                inventorySystemInformation.LogicalDrives = remoteLogicalDisks.ToArray();
            }
            if (inventoryReportConnection.ShowNetworkAdapters)
            {
                inventorySystemInformation.NetworkAdapters = remoteNetworkAdapters.ToArray();
            }

            return inventorySystemInformation;
        }

        /// <summary>
        /// Reads "_items" from the data-type map itself and turns each entry into a simple device
        /// named by its "_name". When "_items" is missing or not a sequence, nothing is added. Each
        /// entry must be a Dictionary&lt;string, object&gt;, or the cast throws. A missing "_name"
        /// gives an empty name.
        /// </summary>
        private static void AddUsb(Dictionary<string, object> p, List<RemoteDevice.RemoteSimpleDevice> remoteSimpleDevices)
        {
            object deviceItems;
            bool hasItemsBoot = p.TryGetValue("_items", out deviceItems);

            var deviceItemsCollection = deviceItems as IEnumerable<object>;
            if (deviceItemsCollection == null)
            {
                return;
            }

            List<object> deviceItemsCollectionItems = deviceItemsCollection.ToList();

            for (int i = 0; i < deviceItemsCollectionItems.Count; i++)
            {
                Dictionary<string, object> value = (Dictionary<string, object>)deviceItemsCollectionItems[i];

                RemoteDevice.RemoteSimpleDevice remoteDevice = new RemoteDevice.RemoteSimpleDevice()
                {
                    Name = GetDictionaryValue("_name", value).ToString(),
                };

                remoteSimpleDevices.Add(remoteDevice);
            }
        }

        /// <summary>
        /// Fills the computer system, operating system, one processor and one motherboard from the
        /// SPSoftwareDataType entry. That entry must be present and convertible by MakeDictionary,
        /// because GetDictionaryValue calls ContainsKey on it. Each number is parsed with TryParse,
        /// so a missing key, which comes back as an empty string, leaves that number at 0.
        /// </summary>
        private static void AddItems(Dictionary<string, object> p, InventorySystemInformation inventorySystemInformation)
        {
            object rootValue;
            p.TryGetValue("SPSoftwareDataType", out rootValue);
            var root = MakeDictionary(rootValue);
            uint numberOfProcessors = 0;
            bool isNumberOfProcessors = uint.TryParse(FormatGetValue(GetDictionaryValue("packages", root).ToString()), out numberOfProcessors);

            inventorySystemInformation.System = new RemoteComputerSystem()
            {
                NumberOfProcessors = numberOfProcessors,
                Domain = FormatGetValue(GetDictionaryValue("domain", root).ToString()),
                Model = FormatGetValue(GetDictionaryValue("model", root).ToString()),
                SystemType = FormatGetValue(GetDictionaryValue("system_type", root).ToString())
            };

            ulong totalMemory = 0;
            bool hasTotalMemory = ulong.TryParse(FormatGetValue(GetDictionaryValue("hardware_capacity", root).ToString()), out totalMemory);

            inventorySystemInformation.OperatingSystem = new RemoteOperatingSystem
            {
                CSName = FormatGetValue((string)GetDictionaryValue("computer_name", root)),
                Name = FormatGetValue((string)GetDictionaryValue("os_version", root)),
                TotalVisibleMemorySize = totalMemory,
                Manufacturer = "Apple",
                Version = FormatGetValue((string)GetDictionaryValue("kernel_version", root)),
            };

            double OsClockGHZ = 0.0;
            var processorSpeed = FormatGetValue(GetDictionaryValue("current_processor_speed", root).ToString());
            // At most the first four characters are parsed. "2.4 GHz" becomes "2.4 ", which
            // NumberStyles.Float accepts with its trailing space, giving 2.4. "3.49 GHz" becomes
            // "3.49". Text that does not start with a number leaves 0.
            bool isOSClockGHZ = double.TryParse(processorSpeed.Length > 4 ? processorSpeed.Substring(0, 4) : processorSpeed, NumberStyles.Float, CultureInfo.InvariantCulture, out OsClockGHZ);

            uint currentClockSpeed = 0;
            int L2CacheSize, L3CacheSize;
            uint numberOfLogicalProcessors;

            // OSClockGHZ * 1000
            double osClockKHZ = OsClockGHZ * 1000;
            // The product must format as a whole number for uint.TryParse. 2.4 gives 2400, which
            // parses to 2400. A product carrying a floating-point fraction formats with a decimal
            // point, so the parse fails and CurrentClockSpeed stays 0.
            bool IsCurrentClockSpeed = uint.TryParse(osClockKHZ.ToString(CultureInfo.InvariantCulture), out currentClockSpeed);
            L2CacheSize = 0;
            // The whole value must be integer text. Any text with units attached fails the parse
            // and leaves the cache size at 0.
            bool isL2CacheSize = int.TryParse(FormatGetValue(GetDictionaryValue("l2_cache_(per_core)", root).ToString()), out L2CacheSize);

            L3CacheSize = 0;
            bool isL3CacheSize = int.TryParse(FormatGetValue(GetDictionaryValue("l3_cache", root).ToString()), out L3CacheSize);

            numberOfLogicalProcessors = 0;
            uint.TryParse(FormatGetValue(GetDictionaryValue("number_processors", root).ToString()), out numberOfLogicalProcessors);

            // The report yields a single processor entry, with the physical package count kept
            // separately in System.NumberOfProcessors.
            inventorySystemInformation.Processors = new RemoteProcessor[]
            {
                new RemoteProcessor
                {
                    Name = FormatGetValue(GetDictionaryValue("cpu_type", root).ToString()),
                    CurrentClockSpeed = currentClockSpeed,
                    L2CacheSize = L2CacheSize,
                    L3CacheSize = L3CacheSize,
                    NumberOfLogicalProcessors = numberOfLogicalProcessors
                }
            };

            // Only the machine name is known, so the motherboard entry carries just a Name.
            inventorySystemInformation.Motherboards = new RemoteMotherboard[]
            {
                new RemoteMotherboard
                {
                    Name = FormatGetValue((string)GetDictionaryValue("machine_name", root))
                }
            };
        }

        /// <summary>
        /// Each SPNetworkDataType entry becomes an adapter with Description, IP addresses and MAC
        /// address. A sequence of IPv4 addresses is copied element by element. Any other value
        /// becomes a one-element array of its text, so a missing key gives a single empty string. A
        /// missing MACAddress gives an empty string.
        /// </summary>
        private static void AddNetwork(Dictionary<string, object> p, List<RemoteNetworkAdapter> networks)
        {
            object networkItems;
            bool hasItemsBoot = p.TryGetValue("SPNetworkDataType", out networkItems);

            var networkItemsCollection = networkItems as IEnumerable<object>;
            if (networkItemsCollection == null)
            {
                return;
            }

            List<object> networkItemsCollectionItems = networkItemsCollection.ToList();

            for (int i = 0; i < networkItemsCollectionItems.Count; i++)
            {
                Dictionary<string, object> value = (Dictionary<string, object>)networkItemsCollectionItems[i];
                var ipAddresses = GetDictionaryValue("IPv4Addresses", value) as IEnumerable<object>;

                RemoteNetworkAdapter remoteNetwork = new RemoteNetworkAdapter()
                {
                    Description = GetDictionaryValue("_name", value).ToString(),
                    IPAddress = ipAddresses != null ? ipAddresses.Select(address => address?.ToString()).ToArray() : new string[] { GetDictionaryValue("IPv4Addresses", value).ToString() },
                    MACAddress = GetDictionaryValue("MACAddress", value).ToString()
                };

                networks.Add(remoteNetwork);
            }
        }

        /// <summary>
        /// Display data is normally a sequence. Each entry's "sppci_device_type" is parsed,
        /// ignoring case, into InventoryCardType: GPUs become videos with model and VRAM text, and
        /// Ethernet devices become adapters with only a description. Entries with other or missing
        /// types are ignored. When the value is missing or not a sequence, the method returns at
        /// once.
        /// </summary>
        private static void AddVideoAndNetwork(Dictionary<string, object> p, List<RemoteVideo> remoteVideos, List<RemoteNetworkAdapter> networks)
        {
            object videoItems;
            bool isTried = false;
            p.TryGetValue("SPDisplaysDataType", out videoItems);

            List<object> videoItemsCollection = null;

            try
            {
                var videoItemsCollection2 = videoItems as IEnumerable<object>;
                if (videoItemsCollection2 == null)
                {
                    return;
                }

                videoItemsCollection = videoItemsCollection2.ToList();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // If reading the sequence throws, the flag makes the code fall back to treating
                // the whole value as a single entry dictionary.
                isTried = true;
            }

            if (isTried == false)
            {
                for (int i = 0; i < videoItemsCollection.Count; i++)
                {
                    // Each entry must be a Dictionary<string, object>; the direct cast throws for
                    // any other shape.
                    Dictionary<string, object> value = (Dictionary<string, object>)videoItemsCollection[i];

                    InventoryCardType inventoryCardType;
                    if (Enum.TryParse(GetDictionaryValue("sppci_device_type", value).ToString(), true, out inventoryCardType))
                    {
                        if (inventoryCardType == InventoryCardType.spdisplays_gpu)
                        {
                            RemoteVideo remoteVideo = new RemoteVideo()
                            {
                                Name = GetDictionaryValue("sppci_model", value).ToString(),
                                AdapterRam = GetDictionaryValue("spdisplays_vram", value).ToString()
                            };

                            remoteVideos.Add(remoteVideo);
                        }
                        else if (inventoryCardType == InventoryCardType.sppci_ethernet)
                        {
                            RemoteNetworkAdapter remoteNetwork = new RemoteNetworkAdapter()
                            {
                                Description = GetDictionaryValue("_name", value).ToString()
                            };

                            networks.Add(remoteNetwork);
                        }
                    }
                }
            }
            else
            {
                // The fallback cast requires the whole display value to be one Dictionary<string,
                // object>.
                Dictionary<string, object> value = (Dictionary<string, object>)videoItems;

                InventoryCardType inventoryCardType;
                if (Enum.TryParse(GetDictionaryValue("sppci_device_type", value).ToString(), true, out inventoryCardType))
                {
                    if (inventoryCardType == InventoryCardType.spdisplays_gpu)
                    {
                        RemoteVideo remoteVideo = new RemoteVideo()
                        {
                            Name = GetDictionaryValue("sppci_model", value).ToString(),
                            AdapterRam = GetDictionaryValue("spdisplays_vram", value).ToString()
                        };

                        remoteVideos.Add(remoteVideo);
                    }
                    else if (inventoryCardType == InventoryCardType.sppci_ethernet)
                    {
                        RemoteNetworkAdapter remoteNetwork = new RemoteNetworkAdapter()
                        {
                            Description = GetDictionaryValue("_name", value).ToString()
                        };

                        networks.Add(remoteNetwork);
                    }
                }
            }
        }

        /// <summary>
        /// Each SPMemoryDataType entry becomes one memory slot. Capacity is the parsed GiB count
        /// times ram, stored as text. Name comes from "dimm_manufacturer" and DeviceLocator from
        /// "_name".
        /// </summary>
        private static void AddMemorySlots(Dictionary<string, object> p, long ram, List<RemoteMemory> memories)
        {
            object ramSlots;
            bool hasItemsBoot = p.TryGetValue("SPMemoryDataType", out ramSlots);

            var ramSlotsCollection = ramSlots as IEnumerable<object>;
            if (ramSlotsCollection == null)
            {
                return;
            }

            List<object> ramSlotsCollectionItems = ramSlotsCollection.ToList();

            for (int i = 0; i < ramSlotsCollectionItems.Count; i++)
            {
                Dictionary<string, object> value = (Dictionary<string, object>)ramSlotsCollectionItems[i];

                int valueInt = 0;
                // Use the leading digits of the size ("8 GB") to get an int value.
                var dimmSize = GetDictionaryValue("dimm_size", value).ToString();
                // The leading digits of "dimm_size" become the number of GiB. "8 GB" gives 8,
                // "16 GB" gives 16 and "128 GB" gives 128, and a failed parse leaves 0.
                bool isTryGetValueInt = int.TryParse(new string(dimmSize.Trim().TakeWhile(char.IsDigit).ToArray()), out valueInt);

                InventoryMemoryType inventoryMemoryType = default(InventoryMemoryType);
                // Parsing is case-sensitive here. On failure, Enum.TryParse sets the out value to
                // the enum's default, so MemoryType becomes 0.
                bool isParse = Enum.TryParse(GetDictionaryValue("dimm_type", value).ToString(), out inventoryMemoryType);

                // valueInt * ram is long arithmetic because ram is a long. 8 × 1,073,741,824 gives
                // "8589934592", which AddMemory later parses with long.Parse. A slot whose size
                // did not parse stores "0".
                RemoteMemory val = new RemoteMemory()
                {
                    Capacity = "" + (valueInt * ram),
                    DeviceLocator = GetDictionaryValue("_name", value).ToString(),
                    Speed = GetDictionaryValue("dimm_speed", value).ToString(),
                    MemoryType = (int)inventoryMemoryType,
                    Name = GetDictionaryValue("dimm_manufacturer", value).ToString()
                };

                memories.Add(val);
            }
        }

        /// <summary>
        /// Each SPStorageDataType entry becomes a logical disk named by its volume UUID. Sizes are
        /// parsed as ulong bytes, and a missing or non-numeric value leaves 0.
        /// </summary>
        private static void AddHdd(Dictionary<string, object> p, List<RemoteLogicalDisk> remoteLogicalDisks)
        {
            object hddItems;
            bool hasItemsBoot = p.TryGetValue("SPStorageDataType", out hddItems);

            var items = hddItems as IEnumerable<object>;
            if (items == null)
            {
                return;
            }

            List<object> itemsItems = items.ToList();

            for (int i = 0; i < itemsItems.Count; i++)
            {
                Dictionary<string, object> value = (Dictionary<string, object>)itemsItems[i];

                ulong size = 0;
                bool isSize = ulong.TryParse(GetDictionaryValue("size_in_bytes", value).ToString(), out size);

                ulong freeSpace = 0;
                bool isFree = ulong.TryParse(GetDictionaryValue("free_space_in_bytes", value).ToString(), out freeSpace);

                RemoteLogicalDisk val = new RemoteLogicalDisk()
                {
                    Name = GetDictionaryValue("volume_uuid", value).ToString(),
                    Size = size,
                    FreeSpace = freeSpace,
                    FileSystem = GetDictionaryValue("file_system", value).ToString()
                };

                remoteLogicalDisks.Add(val);
            }
        }

        /// <summary>
        /// A missing key returns string.Empty rather than null, so callers can call ToString on the
        /// result. A key that is present with a null value returns null.
        /// </summary>
        private static Object GetDictionaryValue(string key, Dictionary<string, object> dictionary)
        {
            object value = string.Empty;

            if (dictionary.ContainsKey(key))
            {
                bool valueEmpty = dictionary.TryGetValue(key, out value);
            }

            return value;
        }

        /// <summary>
        /// An existing Dictionary&lt;string, object&gt; is returned as the same instance. Any other
        /// IDictionary is copied into a new one, but a single null value or non-string key makes
        /// the whole result null. Values of any other type also give null.
        /// </summary>
        private static Dictionary<string, object> MakeDictionary(object value)
        {
            var result = value as Dictionary<string, object>;
            if (result != null)
            {
                return result;
            }

            var idictionary = value as IDictionary;
            if (idictionary != null)
            {
                var ret = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in idictionary)
                {
                    if (entry.Value == null)
                    {
                        return null;
                    }
                    if (!(entry.Key is string))
                    {
                        return null;
                    }
                    ret.Add((string)entry.Key, entry.Value);
                }
                return ret;
            }

            return null;
        }

        #endregion
    }
}
