/*
 * Base store for PAM propagation script templates and configurations, used when a data source has
 * no support. Both flags are false, add and update report success without storing anything,
 * lookups by ID return null, and listings return empty arrays.
 */
using Daldevel.Server.Pam.Dto;
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class PamPropagationScriptsSubDataSource : SubDataSource
{
    // Properties
    public virtual bool IsSupported => false;
    public virtual bool IsUpdateSupported => false;

    // Methods
    public virtual bool AddPamPropagationScriptConfiguration(
      PamScriptConfiguration configuration)
    {
        return true;
    }

    public virtual bool AddPamPropagationScriptTemplate(PamScriptTemplate template) => true;

    public virtual PamScriptConfiguration GetPamPropagationScriptConfigurationByID(Guid id) => (PamScriptConfiguration)null;

    public virtual PamScriptTemplate GetPamPropagationScriptTemplateByID(Guid id) => (PamScriptTemplate)null;

    public virtual PamScriptConfigurationSummary[] GetPropagationScriptConfigurations() => Array.Empty<PamScriptConfigurationSummary>();

    public virtual PamScriptTemplateSummary[] GetPropagationScriptTemplates() => Array.Empty<PamScriptTemplateSummary>();

    public virtual PamDeletePropagationWarning DeletePropagationScriptConfiguration(
      Guid templateID,
      bool force)
    {
        // Reports Deleted = true without acting, whatever templateID and force are, and fills no
        // other field of the warning.
        return new PamDeletePropagationWarning()
        {
            Deleted = true
        };
    }

    public virtual PamDeletePropagationWarning DeletePropagationScriptTemplate(
      Guid templateID,
      bool force)
    {
        return new PamDeletePropagationWarning()
        {
            Deleted = true
        };
    }

    public virtual bool UpdatePamPropagationScriptConfiguration(
      PamScriptConfiguration template)
    {
        return true;
    }

    public virtual bool UpdatePamPropagationScriptTemplate(PamScriptTemplate template) => true;
}
