using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The folders the templates are filed in (each template's Template.Folder), for the template folder lists.
    /// </summary>
    internal static class TemplateManagerFolders
    {
        extension(TemplateManager)
        {
            internal static string[] TemplateFolders => TemplateManager.Templates
                .Select(template => template.Template.Folder)
                .Where(folder => !string.IsNullOrEmpty(folder))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(folder => folder, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }
    }
}
