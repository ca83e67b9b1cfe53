/*
 * Connects PAM identity template operations to the Hub through DaldevelHubDataSourceManager,
 * always passing the parent data source's ID. Every call goes through one of two Run helpers,
 * which skip the call when the parent is offline or not logged in and catch any exception it
 * throws. Mutations return true only when the call completes without throwing, and queries fall
 * back to a default value.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Server.Models.Shared.Pam;
using Daldevel.Server.Models.Shared.Pam.Dto;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class HubPamAnyIdentityTemplateSubDataSource : PamAnyIdentityTemplateSubDataSource
{
    // Properties
    public override bool IsSupported => true;
    public override bool IsUpdateSupported => true;

    // Methods
    public override bool AddPamAnyIdentityTemplate(PamProviderTemplate template)
    {
        return this.Run((Action)(() => DaldevelHubDataSourceManager.AddPamAnyIdentityTemplate(this.Parent.ID, template)));
    }

    public override PamProviderTemplate GetPamAnyIdentityTemplateByID(Guid id)
    {
        return this.Run<PamProviderTemplate>((Func<PamProviderTemplate>)(() => DaldevelHubDataSourceManager.GetPamAnyIdentityTemplate(this.Parent.ID, id)));
    }

    /// <summary>
    /// The fallback is an empty array, so callers get an array both when the call is skipped and
    /// when it fails.
    /// </summary>
    public override PamProviderTemplateSummary[] GetPamAnyIdentityTemplates() => this.Run<PamProviderTemplateSummary[]>((Func<PamProviderTemplateSummary[]>)(() => DaldevelHubDataSourceManager.GetAllPamAnyIdentityTemplate(this.Parent.ID).ToArray<PamProviderTemplateSummary>()), Array.Empty<PamProviderTemplateSummary>());

    public override bool DeletePamAnyIdentityTemplate(Guid templateID)
    {
        return this.Run((Action)(() => DaldevelHubDataSourceManager.DeletePamAnyIdentityTemplate(this.Parent.ID, templateID)));
    }

    public override bool UpdatePamAnyIdentityTemplate(PamProviderTemplate template)
    {
        return this.Run((Action)(() => DaldevelHubDataSourceManager.UpdatePamAnyIdentityTemplate(this.Parent.ID, template)));
    }

    private void HandleException(Exception e)
    {
        // Exceptions go to the parent only when it implements IHubExceptionHandler; otherwise they
        // are dropped, and the caller sees only the default result.
        if (!(this.Parent is IHubExceptionHandler parent))
            return;
        parent.HandleException(e);
    }

    private T Run<T>(Func<T> runFunction, T defaultValue = default)
    {
        // IsSupported is true here, so only the parent's state decides. For example, an offline
        // parent makes DeletePamAnyIdentityTemplate return false without reaching the server.
        if (!this.IsSupported || this.Parent.IsOffline || !this.Parent.IsLogged)
            return defaultValue;
        try
        {
            return runFunction();
        }
        catch (Exception e)
        {
            this.HandleException(e);
            return defaultValue;
        }
    }

    private bool Run(Action runAction)
    {
        if (!this.IsSupported || this.Parent.IsOffline || !this.Parent.IsLogged)
            return false;
        try
        {
            runAction();
            return true;
        }
        catch (Exception e)
        {
            this.HandleException(e);
            return false;
        }
    }
}
