/*
 * Fetches asset records from Lansweeper for a configured site and turns each named asset into a
 * connection carrying host and inventory details. On later runs it copies changed values onto the
 * entries that match. CreateConnections resolves an identity code, calls
 * LansweeperApiClient.GetAssets with the site ID and query parameters, and clones the template
 * once for each asset. An existing entry counts as a duplicate when its inventory management URL
 * matches, so that URL serves as the asset's identity. FieldsToSynchronize, the Set calls in
 * CreateConnections and the checks in UpdateFields all cover the same thirteen fields.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Synchronizers.Synchronizers.Lansweeper;
using Daldevel.Utils;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

public class LansweeperSynchronizer : SynchronizerBase
{
    /// <summary>
    /// Kept under its Lansweeper-specific type so GetIdentityCode can ask it for the current user's
    /// identity code.
    /// </summary>
    private readonly ILansweeperSynchronizerExecutionContext lansweeperSynchronizerExecutionContext;

    public LansweeperSynchronizer(ILansweeperSynchronizerExecutionContext synchronizerExecutionContext) : base(synchronizerExecutionContext, SyncConnectionType.Lansweeper)
    {
        lansweeperSynchronizerExecutionContext = synchronizerExecutionContext;
    }

    /// <summary>
    /// Each entry has a matching Set call in CreateConnections and a NeedsUpdate check in
    /// UpdateFields, so a new field must be added in all three places. A new array is built on
    /// every read.
    /// </summary>
    public override SyncField[] FieldsToSynchronize => new SyncField[]
    {
        new SyncField(SyncConnectionType.Lansweeper, SyncFieldName.SessionName, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Lansweeper, SyncFieldName.Host, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Lansweeper, SyncFieldName.Description, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Lansweeper, SyncFieldName.InventoryManagementUrl, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Lansweeper, SyncFieldName.IP, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Lansweeper, SyncFieldName.Domain, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Lansweeper, SyncFieldName.MAC, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Lansweeper, SyncFieldName.Manufacturer, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Lansweeper, SyncFieldName.ModelInformation, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Lansweeper, SyncFieldName.SerialNumber, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Lansweeper, SyncFieldName.PONumber, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Lansweeper, SyncFieldName.PurchaseDate, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Lansweeper, SyncFieldName.Warranty, SyncMatchingField.DefaultYes, true),
    };

    public override bool SupportIDMatching => true;

    protected override string DebugHeader => "LansweeperSyncDescriptor";

    /// <summary>
    /// Only the inventory management URL is compared, ignoring case. Two entries whose URLs are
    /// both null count as equal, since string.Equals treats two nulls as the same.
    /// </summary>
    public override bool AlreadyExistsInternal(Connection connectionToCheck, Connection checkAgainstConnection)
    {
        return string.Equals(connectionToCheck.MetaInformation.InventoryManagementUrl, checkAgainstConnection.MetaInformation.InventoryManagementUrl, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The flag is always false. Errors during GetAssets go through the ShowErrorMessage and
    /// LogSilentErrorWithoutErrorHandling callbacks handed to the client, not through this method.
    /// </summary>
    public override (Connection[], bool) CreateConnections(Connection syncConnection)
    {
        Context.ShowWaitProgress(string.Format(MsgResources.FetchingX, UIResources.lblAsset.ToInlineLower()), WaitProgressMode.Busy);

        string identityCode = GetIdentityCode(syncConnection);
        // The query parameters are stored as one string and split by SplitParameters before the
        // call; the silent setting from the sync connection is passed along.
        var assets = new LansweeperApiClient(Context.ShowErrorMessage, Context.LogSilentErrorWithoutErrorHandling).GetAssets(syncConnection.Sync.LansweeperSiteID, identityCode, parameters: syncConnection.Sync.LansweeperAssetQueryParameters.SplitParameters(), silent: syncConnection.Sync.IsSilent);

        // When CreateTemplate returns null, no asset passes the check below, and the result is an
        // empty array.
        var template = CreateTemplate(syncConnection);

        var connections = new List<Connection>();

        foreach (var asset in assets)
        {
            // Skip assets with no name
            if (string.IsNullOrWhiteSpace(asset.Name))
            {
                LogDebug("Lansweeper.CreateConnections", $"Skipping asset with key '{asset.Key}' - Name is empty or whitespace");
                continue;
            }

            if (template is not null)
            {
                // Cloning keeps the shared template unchanged between assets.
                var connection = template.Clone();

                // The asset's Key is passed next to its name, together with the destination group.
                SetBasicSettings(syncConnection, connection, asset.Name, asset.Key, syncConnection.Sync.DestinationGroup);

                var fieldsToSynchronize = GetFieldsToSynchronize(syncConnection.Sync.Fields);
                // Host falls back to the name when it is null or empty: an asset named "SRV01"
                // with no host gets "SRV01". A host made only of whitespace is kept as is, since
                // only IsNullOrEmpty is checked.
                var hostValue = string.IsNullOrEmpty(asset.Host) ? asset.Name : asset.Host;

                // The trailing true is passed only at creation; UpdateFields calls SetHost without
                // it.
                SetHost(syncConnection, connection, fieldsToSynchronize, hostValue, true);
                SetDescription(connection, fieldsToSynchronize, asset.Description);
                // The inventory link is tagged as Lansweeper with the asset's URL, and
                // AlreadyExistsInternal compares that URL.
                SetInventoryManagement(connection, fieldsToSynchronize, InventoryManagementType.Lansweeper, asset.Url);
                SetIP(connection, fieldsToSynchronize, asset.IP);
                SetAssetDomain(connection, fieldsToSynchronize, asset.Domain);
                SetMAC(connection, fieldsToSynchronize, asset.MAC);
                SetManufacturer(connection, fieldsToSynchronize, asset.Manufacturer);
                SetModelInformation(connection, fieldsToSynchronize, asset.Model);
                SetSerialNumber(connection, fieldsToSynchronize, asset.SerialNumber);
                // Lansweeper's order number fills the PO number, and its warranty date fills
                // Warranty.
                SetPONumber(connection, fieldsToSynchronize, asset.OrderNumber);
                SetPurchaseDate(connection, fieldsToSynchronize, asset.PurchaseDate);
                SetWarranty(connection, fieldsToSynchronize, asset.WarrantyDate);

                connections.Add(connection);
            }
        }

        // Reached only when GetAssets and the loop complete without throwing.
        Context.HideProgress();

        return (connections.ToArray(), false);
    }

    /// <summary>
    /// Starts from the base result and checks the thirteen fields in the order they are declared;
    /// each field that differs is written to the matching entry and marks the result as modified.
    /// The metadata values are read from createdConnection.MetaInformation.
    /// </summary>
    public override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
    {
        var isModified = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

        if (NeedsUpdate(matchingConnection, SyncFieldName.SessionName, fieldsToSynchronize, createdConnection.Name))
        {
            SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
            isModified = true;
        }

        // As in CreateConnections, the host goes through the overload that also takes the sync
        // connection.
        if (NeedsUpdate(matchingConnection, SyncFieldName.Host, fieldsToSynchronize, createdConnection.Host))
        {
            SetHost(syncConnection, matchingConnection, fieldsToSynchronize, createdConnection.Host);
            isModified = true;
        }
        if (NeedsUpdate(matchingConnection, SyncFieldName.Description, fieldsToSynchronize, createdConnection.Description))
        {
            SetDescription(matchingConnection, fieldsToSynchronize, createdConnection.Description);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.InventoryManagementUrl, fieldsToSynchronize, createdConnection.MetaInformation.InventoryManagementUrl))
        {
            // The inventory type is passed as Lansweeper again, the same way CreateConnections
            // sets it.
            SetInventoryManagement(matchingConnection, fieldsToSynchronize, InventoryManagementType.Lansweeper, createdConnection.MetaInformation.InventoryManagementUrl);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.IP, fieldsToSynchronize, createdConnection.MetaInformation.IP))
        {
            SetIP(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.IP);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.Domain, fieldsToSynchronize, createdConnection.MetaInformation.Domain))
        {
            SetAssetDomain(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.Domain);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.MAC, fieldsToSynchronize, createdConnection.MetaInformation.MAC))
        {
            SetMAC(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.MAC);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.Manufacturer, fieldsToSynchronize, createdConnection.MetaInformation.Manufacturer))
        {
            SetManufacturer(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.Manufacturer);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.ModelInformation, fieldsToSynchronize, createdConnection.MetaInformation.ModelInformation))
        {
            SetModelInformation(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.ModelInformation);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.SerialNumber, fieldsToSynchronize, createdConnection.MetaInformation.SerialNumber))
        {
            SetSerialNumber(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.SerialNumber);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.PONumber, fieldsToSynchronize, createdConnection.MetaInformation.PONumber))
        {
            SetPONumber(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.PONumber);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.PurchaseDate, fieldsToSynchronize, createdConnection.MetaInformation.PurchaseDate))
        {
            SetPurchaseDate(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.PurchaseDate);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.Warranty, fieldsToSynchronize, createdConnection.MetaInformation.Warranty))
        {
            SetWarranty(matchingConnection, fieldsToSynchronize, createdConnection.MetaInformation.Warranty);
            isModified = true;
        }

        return isModified;
    }

    /// <summary>
    /// A single template, taken from the sync settings.
    /// </summary>
    protected override IEnumerable<string> GetConfiguredTemplateIDs(Connection connection) => [connection.Sync.TemplateID];

    #region Private Methods

    /// <summary>
    /// When the account-settings option is off, the identity code stored on the sync connection is
    /// used; otherwise the context supplies the current user's code.
    /// </summary>
    private string GetIdentityCode(Connection connection)
    {
        if (!connection.Sync.LansweeperUseMyAcountSettings) return connection.Sync.LansweeperIdentityCode;

        return lansweeperSynchronizerExecutionContext.GetUserIdentityCode();
    }

    #endregion
}
