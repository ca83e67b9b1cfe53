/*
 * Base PAM identity template store for data sources without support. Both flags are false, add,
 * update and delete report success without doing anything, and reads return null or an empty
 * array.
 */
using Daldevel.Server.Models.Shared.Pam;
using Daldevel.Server.Models.Shared.Pam.Dto;
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class PamAnyIdentityTemplateSubDataSource : SubDataSource
{
    // Properties
    public virtual bool IsSupported => false;
    public virtual bool IsUpdateSupported => false;

    // Methods
    public virtual bool AddPamAnyIdentityTemplate(PamProviderTemplate template) => true;

    public virtual bool DeletePamAnyIdentityTemplate(Guid templateID) => true;

    public virtual PamProviderTemplate GetPamAnyIdentityTemplateByID(Guid id) => (PamProviderTemplate)null;

    public virtual PamProviderTemplateSummary[] GetPamAnyIdentityTemplates() => Array.Empty<PamProviderTemplateSummary>();

    public virtual bool UpdatePamAnyIdentityTemplate(PamProviderTemplate template) => true;
}
