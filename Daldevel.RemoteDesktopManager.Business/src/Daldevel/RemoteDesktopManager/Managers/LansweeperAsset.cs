/*
 * Holds one inventory asset as the API client fills it from a GraphQL response. Every string
 * starts empty rather than null, so readers need no null checks unless a caller assigns null.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Managers;

public class LansweeperAsset
{
    public string Description { get; set; } = string.Empty;
    public string Domain { get; set; } = string.Empty;
    public string Host { get; set; } = string.Empty;
    public string IP { get; set; } = string.Empty;
    public string Key { get; set; } = string.Empty;
    public string MAC { get; set; } = string.Empty;
    public string Manufacturer { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string OrderNumber { get; set; } = string.Empty;
    public string SerialNumber { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;

    /// <summary>
    /// These dates stay null when the response omits them.
    /// </summary>
    public DateTime? PurchaseDate { get; set; }
    public DateTime? WarrantyDate { get; set; }
}
