using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The clipboard service Kernel hands out (the system clipboard is each program's own piece: the general
    /// pasteboard in ClipboardService.Mac.cs, GTK's clipboard in 021's ClipboardService.Gtk.cs). Entries are copied as the
    /// serialized text the copy options' preview shows (same steps), and pasted back into a folder of the
    /// current engine. It calls ClipboardManager nowhere (ClipboardManager hands on to it).
    /// </summary>
    public partial class ClipboardService : IClipboardService
    {
        private nint entriesChangeCount = -1;

        private Connection[] entries;

        public string ServiceName => "ClipboardService";

        /// <summary>
        /// True when the clipboard holds entries, read once per clipboard change.
        /// </summary>
        public bool CanPaste => !ReadEntries().IsNullOrEmpty();

        /// <summary>
        /// Puts the value on the clipboard in place of what it held; with the clear delay of the options set,
        /// the value is taken off after that many seconds unless something else was copied meanwhile.
        /// </summary>
        public bool Copy(string value, bool isSensitive = false, bool showEmptyMessage = false, ClipboardCopyMethod forceMethod = ClipboardCopyMethod.Auto)
        {
            if (string.IsNullOrEmpty(value))
            {
                if (showEmptyMessage)
                {
                    Kernel.UIService.ShowMessage(MsgResources.ThereIsNothingToCopyToTheClipboardMakeSureYouHaveTheAppropriatePermissionsToPerformThisActionOrContactYourAdministrator);
                }

                return false;
            }

            return Put(value, isSensitive, (OptionManager.Options as Business.Options.Option)?.ClearClipboardDelay ?? 0);
        }

        /// <summary>
        /// The values one per line, sensitive when one of them is.
        /// </summary>
        public bool Copy((string name, bool isSensitive)[] properties, bool showEmptyMessage = false)
        {
            var values = (properties ?? new (string, bool)[0]).Where(p => !string.IsNullOrEmpty(p.name)).ToArray();
            return Copy(string.Join(Environment.NewLine, values.Select(p => p.name)), values.Any(p => p.isSensitive), showEmptyMessage);
        }

        /// <summary>
        /// Copies the entries as the copy options' preview builds them: cloned (new IDs unless kept, sub
        /// entries when asked), variables resolved and password history cleared when asked, folders trimmed
        /// to the selection.
        /// </summary>
        public void Copy(Connection[] connections, Connection[] currentSelection, ConnectionCopyParameters copyParameters)
        {
            var copies = (connections ?? new Connection[0])
                .Select(c => SerializationManager.LoadObjectFromString(SerializationManager.SaveObjectToString(c.Clone(!copyParameters.ChangeID, copyParameters.IncludeSubConnections)), typeof(Connection), true, null) as Connection)
                .Where(c => c != null)
                .ToArray();

            for (var i = 0; i < copies.Length; i++)
            {
                if (copyParameters.ResolveVariables)
                {
                    copies[i] = VariableManager.ApplyVariables(false, false, copies[i], 0);
                }

                if (!copyParameters.IncludePasswordHistory)
                {
                    copies[i].ClearPasswordHistory();
                }
            }

            GroupConnectionTypeManager.TrimGroupsFromSelection(copies, currentSelection ?? copies);
            Copy(SerializationManager.SaveObjectToString(copies));
        }

        /// <summary>
        /// Adds the entries on the clipboard to the current engine, each of their folders placed under the group;
        /// entries whose ID the engine already holds get new IDs. Returns the entries added, or null.
        /// </summary>
        public Connection[] Paste(string currentGroup)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            var pasted = ReadEntries();
            if (engine == null || pasted.IsNullOrEmpty())
            {
                return null;
            }

            pasted = SerializationManager.LoadObjectFromString(SerializationManager.SaveObjectToString(pasted), typeof(Connection[])) as Connection[];
            if (pasted.Any(c => engine.Exists(c.ID)))
            {
                pasted = ConnectionManager.ChangeConnectionsIDs(pasted);
            }

            foreach (var connection in pasted)
            {
                if (!string.IsNullOrEmpty(currentGroup))
                {
                    connection.Group = string.Join(";", GroupConnectionTypeManager.GetMultiGroups(connection.Group)
                        .Select(group => string.IsNullOrEmpty(group) ? currentGroup : currentGroup + "\\" + group));
                }

                connection.RepositoryID = engine.RepositoryID;
                connection.IsPrivate = engine.IsPrivate;
                ConnectionManager.AddConnection(engine, connection);
            }

            return pasted;
        }

        /// <summary>
        /// The entries the clipboard's text holds, or null when it holds other text.
        /// </summary>
        private Connection[] ReadEntries()
        {
            var changeCount = ChangeCount;
            if (changeCount != entriesChangeCount)
            {
                var text = GetText().TrimStart();
                entries = null;
                if (text.StartsWith("<", StringComparison.Ordinal))
                {
                    try
                    {
                        entries = SerializationManager.LoadObjectFromString(text, typeof(Connection[])) as Connection[];
                    }
                    catch (InvalidOperationException)
                    {
                        // Text that is XML but holds no entries.
                    }
                }

                entriesChangeCount = changeCount;
            }

            return entries;
        }
    }
}
