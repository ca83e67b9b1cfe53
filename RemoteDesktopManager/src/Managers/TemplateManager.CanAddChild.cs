using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class TemplateManager
    {
        /// <summary>
        /// Whether a template can take a sub-entry (the templates view asks before adding one under
        /// the selected template): the rule ActionManager.CanAddChild applies to the selected entry,
        /// asked of the template itself.
        /// </summary>
        internal static bool CanAddChild(Connection template)
        {
            if (template == null || template.IsSubConnection || !SubConnectionManager.IsSupported)
            {
                return false;
            }

            return ConnectionDefinitionManager.IsSessionType(template, true)
                || ConnectionDefinitionManager.IsDataEntryType(template, true)
                || ConnectionDefinitionManager.IsContactType(template, true)
                || ConnectionDefinitionManager.IsSessionScriptToolType(template, true);
        }
    }
}
