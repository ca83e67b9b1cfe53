/*
 * Replaces each selected connection with a fresh copy of a template chosen in a dialog, keeping
 * parts of the original according to the dialog options. ConvertWithTemplate returns a pair: the
 * new entries, which DoExecute passes to MarkAsEdited, and existing sub-connections, which it
 * passes to MarkAsDeleted. A null first item means nothing is marked. The action is visible only
 * when states.IsAllSessionType holds, neither a group nor root is selected, and every selected
 * connection is editable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConvertWithTemplateRefactoring : RefactoringAction
    {
        public ConvertWithTemplateRefactoring()
        {
            Name = "ApplyTemplate";
            Category = BatchActionCategory.Tools;
            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.Template);
            SmallImage = ImageResources.GetSvgSmallImage(SvgNames.Template);
            Text = UIResources.mnuConvertWithTemplate;
            TextRibbon = UIResources.gbApply;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            if (states == null || states.IsGroupSelected || !states.IsAllSessionType || states.IsRootSelected || ArrayUtils.IsNullOrEmpty(states.CurrentConnections))
                return false;

            return states.CurrentConnections.All(CanBeConverted);
        }

        protected override bool DoExecute(Connection[] connections, ConnectionEngine engine = null)
        {
            Reset();

            if (connections == null)
                return false;

            if (engine == null)
                engine = EngineCurrencyManager.EngineOrDefault(connections);

            var result = ConvertWithTemplate(connections, engine);
            if (result.Item1 == null)
                return false;
            MarkAsEdited(result.Item1);
            MarkAsDeleted(result.Item2);
            return true;
        }

        private static bool CanBeConverted(Connection connection)
        {
            return EngineCurrencyManager.EngineOrDefault(connection).Security.CanEdit(connection).Result;
        }

        /// <summary>
        /// Each early exit returns (null, null): the dialog is canceled, no template is chosen, the
        /// group is not kept without root permission, or the template is not found.
        /// </summary>
        private static ValueTuple<Connection[], Connection[]> ConvertWithTemplate(Connection[] connections, ConnectionEngine engine)
        {
            var result = Kernel.UIService.ShowRefactoringConvertWithTemplate();
            if (result.Canceled)
                return new ValueTuple<Connection[], Connection[]>(null, null);

            if (result.TemplateID == null)
                return new ValueTuple<Connection[], Connection[]>(null, null);

            if (!result.KeepGroup && !engine.Role.CanAddInRoot)
            {
                UIManager.ShowErrorMessage(MsgResources.YouDoNotHaveThePermissionToAddEntriesInTheRootOrTheCurrentGroup);
                return new ValueTuple<Connection[], Connection[]>(null, null);
            }

            var currentContent = Kernel.TemplateService.FindTemplate(result.TemplateID, true);
            if (currentContent == null)
                return new ValueTuple<Connection[], Connection[]>(null, null);

            var templateToUse = currentContent;

            // A template group is flattened into one template. A clone of its first non-sub entry
            // becomes the root, and clones of the sub entries become its Children, so the loop
            // below copies a single tree.
            if (currentContent.IsTemplateGroup)
            {
                var root = currentContent.TemplateGroup.Where(c => !c.IsSubConnection).Select(c => c.Clone()).First();
                root.Children = currentContent.TemplateGroup.Where(c => c.IsSubConnection).Select(c => c.Clone()).ToArray();
                templateToUse = root;
            }

            var result1 = new List<Connection>();
            var result2 = new List<Connection>();

            foreach (var target in connections)
            {
                // Cloning once per target keeps the produced entries independent of each other and
                // of the template.
                var current = templateToUse.Clone(true, result.AddTemplateSubConnections);

                // A target produces nothing, and nothing is marked for it, only when it is a
                // sub-connection, the template has children and the option to add them is on.
                if (!target.IsSubConnection || (!current.HasChildrenLegacy || !result.AddTemplateSubConnections))
                {
                    Kernel.TemplateService.SetTemplateSourceID(current, true);
                    current.IsPrivate = target.IsPrivate;
                    Kernel.TemplateService.ApplySpecificSettingsToTemplate(current, target, result.KeepHost,
                        result.KeepCredentials, result.KeepCredentials, result.KeepCredentials, result.KeepDescription, result.KeepGroup, result.KeepVPN, result.KeepInformation, result.KeepCustomImage, true, result.KeepTags, result.KeepEntryName, result.KeepPort);

                    // The target's existing sub-connections are collected for deletion rather than
                    // attached to the new entry.
                    if (result.ClearCurrentSubConnections)
                    {
                        var children = engine.FindSubConnections(target);
                        result2.AddRange(children);
                    }

                    // The creation author and time come from the target, so the replacement keeps
                    // the original's creation data.
                    current.CreatedBy = target.CreatedBy;
                    current.CreationDateTime = target.CreationDateTime;

                    // The template markers are cleared so that the copy is saved as a regular
                    // entry.
                    current.SharedTemplate = false;
                    current.LocalTemplate = false;
                    current.TemplateGroup = null;
                    current.TemplateGroupData = null;
                    current.TemplateName = string.Empty;

                    // The template's name applies only when the template requests it and the entry
                    // name was not kept. EntryName is preferred, with TemplateName as the fallback
                    // when EntryName is empty.
                    if (currentContent.Template.KeepTemplateNameOnUse && !result.KeepEntryName)
                    {
                        if (!string.IsNullOrEmpty(currentContent.Template.EntryName))
                        {
                            current.Name = currentContent.Template.EntryName;
                        }
                        else
                        {
                            current.Name = currentContent.TemplateName;
                        }
                    }

                    if (current.ConnectionType == ConnectionType.Credential)
                    {
                        current.CredentialConnectionID = string.Empty;
                        current.CredentialConnectionSavedPath = string.Empty;
                    }

                    // Expiration is counted from now, adding months first and then days; for
                    // example, 2 and 10 add two months and then ten days. AddMonths moves to the
                    // month's last day when the same day does not exist.
                    if(currentContent.Template.ExpirationMode == TemplateExpirationMode.ExpirationDate)
                        current.MetaInformation.Expiration = DateTime.Now.AddMonths(currentContent.Template.ExpirationMonths).AddDays(currentContent.Template.ExpirationDays);

                    result1.Add(current);
                }
            }

            return new ValueTuple<Connection[], Connection[]>(result1.ToArray(), result2.ToArray());
        }
    }
}
