// GTK form of ActionManager.SaveAsTemplate moved whole from ActionManager.TemplatesAndMessages.cs; the build holds its macOS form in 024 src/Managers/ActionManager.MacTemplate.cs.
using System;
using Client;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Daldevel.Cadeau;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.IdentityModel;
using Daldevel.Licensing;
using Daldevel.NetworkManagement;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Device;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.ConnectionShare;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.ConnectionShare;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Resources;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Text;
using Daldevel.Utils;
using Gtk;
using RemoteDesktopManager.AddOn;
using Client.Windows;
using Client.Windows.DaldevelSend;
using Client.Windows.Management;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Saves the given connections as a local or shared template. Null or empty input does
        /// nothing, and cancelling any dialog saves nothing.
        /// </summary>
        public static void SaveAsTemplate(Connection[] connections, bool localTemplate, string currentGroup)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return;
            }

            // Working on clones leaves the caller's connections unchanged.
            connections = connections.Select(c => c.Clone(true)).ToArray();

            var engine = connections.EngineOrDefault();

            // Need to resolve sensitives before cloning it, or the ID will be the new one.
            connections.ForEach(c =>
                {
                    c.ClearPasswordHistory();
                    c.CreatedBy = engine.Context.User.FormatConnectionLogUser(engine.DataSourceSettings.ConnectionLogUserType);
                    c.CreationDateTime = DateTime.UtcNow;

                    c.UpdatedBy = string.Empty;
                    c.UpdateDateTime = null;

                    if (engine.DataSource.MustResolveSensitiveProperties)
                    {
                        engine.DataSource.ResolvePasswords(c);
                    }
                });

            // A single entry that is not a group becomes a plain template. Several entries, or one
            // group, become a template group.
            if (connections.Length == 1 && connections[0].ConnectionType != ConnectionType.Group)
            {
                //Only one as template 
                var connection = connections[0];

                // The original ID is kept so the offline attachment of a document can still be
                // found after the clone gets a new ID.
                var currentID = connection.ID.ToString();
                connection.ID = Guid.NewGuid();

                connection.TemplateName = connection.GetNameExpanded() + " " + UIResources.lblConnectionTemplateNameSuffix;
                connection.LocalTemplate = localTemplate;
                connection.SharedTemplate = !localTemplate;
                connection.RepositoryID = GlobalConnectionManager.GlobalRepositoryID.ToString();
                
                using (var frmNewEntrySimple = ConnectionEditorManager.GetEditor(new ConnectionEditorParameters { Connection = connection, ConnectionEditMode = ConnectionEditMode.Template, ConnectionEditMethod = ConnectionEditMethod.NewConnection }))
                {
                    var result = frmNewEntrySimple.Run();
                    if (result == (int) ResponseType.Accept)
                    {
                        if (connection.ConnectionType == ConnectionType.Document && connection.DocumentDataMode == DocumentDataMode.OfflineFileOfflineDatabase)
                        {
                            // The template must move the offline file as a od embedded file
                            var (data, attachmentItem) = AttachmentManager.ExportEmbeddedAttachment(EngineCurrencyManager.DataSourceEngine, currentID, PrivateAttachmentType.OfflineData);
                            if (attachmentItem != null)
                            {
                                connection.OfflineEmbeddedDataInfo.Data = data;
                                connection.OfflineEmbeddedDataInfo.Path = attachmentItem.Filename;
                                connection.OfflineEmbeddedDataInfo.SubType = attachmentItem.PrivateSubType;
                                connection.OfflineEmbeddedDataInfo.IsEmptyBytes = data.Length == 0;
                                connection.EmbeddedDataInfo = null;
                                connection.Document.Size = data.Length;
                            }
                        }

                        TemplateManager.AddTemplate(connection, true);
                    }
                }
            }
            else
            {
                //Template Group
                var group = new Connection();
                group.ConnectionType = ConnectionType.TemplateGroup;
                group.LocalTemplate = localTemplate;
                group.SharedTemplate = !localTemplate;

                using (var frmNewEntrySimple = new TemplateGroupSettingsWindow(group, connections))
                {
                    if (frmNewEntrySimple.Run() != (int) ResponseType.Ok)
                    {
                        return;
                    }
                    // The window may have changed the set of connections, so its list is used from
                    // here on.
                    connections = frmNewEntrySimple.CurrentConnections.ToArray();
                    ResolveSensitivesAndPasswords(connections);
                    connections = ReGuidConnections(connections);

                    // Entries with several groups appear once per group as shortcuts sharing one
                    // ID. They are grouped by ID, and each yields the ID, the selected groups in
                    // GroupMain order, and all groups the entry belongs to.
                    var selectedShortcuts = connections.Where(c => c.Groups.Length != 0).GroupBy(c => c.ID).Select(t => t.OrderBy(r => r.GroupMain)).Select(t =>
                                      {
                                          var all = t.ToArray();
                                          return (all.FirstOrDefault().ID, GroupConnectionManager.ToGroup(all.Select(r => r.GroupMain)), GroupConnectionManager.ToGroup(all.FirstOrDefault().Groups));
                                      }).ToArray();

                    // Keeps one connection per distinct ID, in the order of the first shortcut
                    // found, so the template holds no duplicates.
                    connections = selectedShortcuts.Select(c => connections.First(g => g.ID == c.ID)).ToArray();

                    // The prompt appears only when some entry's selected groups differ from all
                    // its groups. Answering No keeps only the selected ones; Yes and Cancel both
                    // keep every shortcut.
                    if (selectedShortcuts.Any(t => t.Item2 != t.Item3) &&
                        UIManager.ShowYesNoCancelMessage(ImageResources.RibbonTemplateLarge, MsgResources.GroupTemplateMultiShortcutPrompt,
                                                                                MsgResources.KeepAllShortcuts,
                                                                                MsgResources.KeepOnlySelection,
                                                                                 UIResources.lblCancel) == System.Windows.Forms.DialogResult.No)
                    {
                        connections.ForEach(c => c.Group = selectedShortcuts.First(sc => sc.ID == c.ID).Item2);
                    }

                    // Groups are made relative to the parent of the current group. With parent
                    // "A/" and group "A/B/", the template stores "B/". Groups outside the parent
                    // are dropped, so an entry with none left gets an empty group.
                    string parentGroup = GroupConnectionTypeManager.GetParentGroup(currentGroup);
                    if (!string.IsNullOrEmpty(parentGroup))
                    {
                        // A trailing slash on both sides stops "A" from matching a sibling such as
                        // "AB/".
                        parentGroup = parentGroup.EnsureTraillingSlash();

                        foreach (var tplConnection in connections)
                        {
                            var newGroups = new List<string>();
                            foreach (var existingGroup in tplConnection.Groups)
                            {
                                string existingGrp = existingGroup.EnsureTraillingSlash();
                                if (existingGrp.StartsWith(parentGroup, StringComparison.Ordinal))
                                {
                                    newGroups.Add(existingGrp.Substring(parentGroup.Length));
                                }
                            }
                            tplConnection.Group = GroupConnectionManager.ToGroup(newGroups);
                        }
                    }

                    group.TemplateGroup = connections.ToArray();
                    TemplateManager.AddTemplate(group, true);
                }
            }
        }
    }
}
