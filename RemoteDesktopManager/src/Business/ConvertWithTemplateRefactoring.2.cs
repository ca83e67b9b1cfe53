/*
 * Builds replacement copies of the selected session entries from a template picked in a dialog.
 * IsVisible offers the action only for a non-root, all-session selection with no group selected,
 * where every entry passes the engine's edit check. DoExecute calls ConvertWithTemplate, which
 * resolves the template, clones it once per selected entry and copies over the settings the user
 * chose to keep. The new entries go to MarkAsEdited, and any existing sub-connections gathered for
 * clearing go to MarkAsDeleted.
 */
using Daldevel.Image;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Themes;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System;
using System.Collections.Generic;
using Daldevel.Utils;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConvertWithTemplateRefactoring : RefactoringAction
    {
        public ConvertWithTemplateRefactoring()
        {
            Name = "ApplyTemplate";
            Category = BatchActionCategory.Workflow;
            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.Template);
            SmallImage = ImageResources.GetSvgSmallImage(SvgNames.Template);
            Text = UIResources.mnuConvertWithTemplate;
            TextRibbon = UIResources.gbApply;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            // The checks run in this order so that states is known to be non-null first. The empty
            // check is needed because All over an empty sequence returns true, which would
            // otherwise make the action visible with nothing selected.
            if (states == null) return false;
            if (states.IsGroupSelected) return false;
            if (!states.IsAllSessionType) return false;
            if (states.IsRootSelected) return false;
            if (states.CurrentConnections.IsNullOrEmpty()) return false;
            return states.CurrentConnections.All(CanBeConverted);
        }

        protected override bool DoExecute(Connection[] connections)
        {
            // Reset runs before the null check, so state is cleared even when nothing is
            // converted.
            Reset();
            if (connections == null) return false;
            var result = ConvertWithTemplate(connections);
            // When the dialog is canceled or no template is found, result is default and both
            // arrays are null, so false is returned without marking anything.
            if (result.newConnections == null) return false;
            MarkAsEdited(result.newConnections);
            MarkAsDeleted(result.currentSubConnectionsToDelete);
            return true;
        }

        private static bool CanBeConverted(Connection connection)
        {
            // Reads the Result of the engine's CanEdit check for the entry; an entry that fails it
            // hides the action for the whole selection.
            return EngineCurrencyManager.EngineOrDefault(connection).Security.CanEdit(connection).Result;
        }

        private static (Connection[] newConnections, Connection[] currentSubConnectionsToDelete) ConvertWithTemplate(Connection[] connections)
        {
            // The dialog result carries the template ID and every Keep flag used below.
            IConvertWithTemplateResult result = UIService.ShowRefactoringConvertWithTemplate();
            if (result.Canceled) return default;
            if (result.TemplateID == null) return default;
            var template = TemplateService.FindTemplate(result.TemplateID, true);
            if (template == null) return default;

            // For a plain template the template itself is the source that gets cloned for each
            // entry.
            Connection newConnection = template;

            if (template.IsTemplateGroup)
            {
                // Only the first non-sub-connection entry of the group becomes the root; First
                // throws if the group has none. Every sub-connection entry is cloned as one of its
                // children.
                var groupConnection = template.TemplateGroup.Where(c => !c.IsSubConnection).Select(c => c.Clone(false, false)).First();
                groupConnection.Children = template.TemplateGroup.Where(c => c.IsSubConnection).Select(c => c.Clone(false, false)).ToArray();
                newConnection = groupConnection;
            }

            var newConnectionList = new List<Connection>();
            var currentSubConnectionsToDelete = new List<Connection>();

            foreach (var connection in connections)
            {
                // A fresh clone is made for each selected entry, so the returned entries never
                // share one instance.
                var newConnectionTemplate = newConnection.Clone(true, result.AddTemplateSubConnections);

                // A selected entry that is itself a sub-connection produces no replacement when
                // the clone has legacy children and template sub-connections were requested; its
                // sub-connections are not queued for deletion either.
                if (!(connection.IsSubConnection && newConnectionTemplate.HasChildrenLegacy && result.AddTemplateSubConnections))
                {
                    TemplateService.SetTemplateSourceID(newConnectionTemplate, true);
                    newConnectionTemplate.IsPrivate = connection.IsPrivate;

                    // KeepCredentials fills three separate parameters, and the literal true is
                    // fixed for one more.
                    TemplateService.ApplySpecificSettingsToTemplate(newConnectionTemplate, connection, 
                        result.KeepHost, result.KeepCredentials, result.KeepCredentials, result.KeepCredentials, 
                        result.KeepDescription, result.KeepGroup, result.KeepVPN, result.KeepInformation, 
                        result.KeepCustomImage, true, result.KeepTags, result.KeepEntryName, result.KeepPort);

                    if (result.ClearCurrentSubConnections)
                    {
                        // Sub-connections are only collected here; DoExecute passes them to
                        // MarkAsDeleted afterwards.
                        var existingSubConnections = EngineCurrencyManager.FromConnection(connection).FindSubConnections(connection);
                        currentSubConnectionsToDelete.AddRange(existingSubConnections);
                    }

                    // The original's creator and creation time are kept rather than the
                    // template's.
                    newConnectionTemplate.CreatedBy = connection.CreatedBy;
                    newConnectionTemplate.CreationDateTime = connection.CreationDateTime;
                    // These template markers are cleared so the result is an ordinary entry, not
                    // another template.
                    newConnectionTemplate.SharedTemplate = false;
                    newConnectionTemplate.LocalTemplate = false;
                    newConnectionTemplate.TemplateGroup = null;
                    newConnectionTemplate.TemplateGroupData = null;
                    newConnectionTemplate.TemplateName = string.Empty;

                    // When keeping the entry name was not chosen, the template's EntryName is used
                    // if set, otherwise the template's own name.
                    if (template.Template.KeepTemplateNameOnUse == true && !result.KeepEntryName)
                    {
                        if (!string.IsNullOrEmpty(template.Template.EntryName))
                            newConnectionTemplate.Name = template.Template.EntryName;
                        else
                            newConnectionTemplate.Name = template.TemplateName;
                    }

                    // Child sessions lose any link to a credential entry taken from the template.
                    if (newConnectionTemplate.ConnectionType == ConnectionType.ChildSession)
                    {
                        newConnectionTemplate.CredentialConnectionID = String.Empty;
                        newConnectionTemplate.CredentialConnectionSavedPath = String.Empty;
                    }

                    if (template.Template.ExpirationMode == TemplateExpirationMode.SettableValue)
                    {
                        // Months are added before days, from the local current time; for example 1
                        // month and 10 days, run on 20 January, gives 2 March in a non-leap year.
                        newConnectionTemplate.MetaInformation.Expiration = DateTime.Now.AddMonths(template.Template.ExpirationMonths).AddDays(template.Template.ExpirationDays);
                    }

                    newConnectionList.Add(newConnectionTemplate);
                }
            }

            return (newConnectionList.ToArray(), currentSubConnectionsToDelete.ToArray());
        }
    }
}
