/*
 * A mutable holder, with no logic, for the data source settings, next action, optional user id and
 * Pam sub data source that a checkout settings dialog uses.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.ViewModels.Models;

public class PamCheckoutSettingsDialogModel
{

    public DataSourceSettings DataSourceSettings { get; set; }
    public PamEntryNextAction CheckoutInformation { get; set; }
    public  Guid? UserID { get; set; }
    public PamSubDataSource PamSubDatasource { get; set; }
    public bool IsForGrantCheckout { get; set; }
}
