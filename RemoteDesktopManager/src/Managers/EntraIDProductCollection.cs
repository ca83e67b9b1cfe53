/*
 * Describes Entra ID products, each with a display name, string identifier, Guid and a read-only
 * list of service plans, stored in a collection keyed by product Guid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// As a KeyedCollection, adding a second product with the same ID throws ArgumentException.
/// </summary>
public class EntraIDProductCollection : KeyedCollection<Guid, EntraIDProduct>
{
    protected override Guid GetKeyForItem(EntraIDProduct item)
    {
        return item.ID;
    }
}

public class EntraIDProduct
{
    public EntraIDProduct(string displayName, string stringID, Guid id, List<EntraIDServicePlan> servicePlans)
    {
        DisplayName = displayName;
        ID = id;
        // AsReadOnly wraps the given list, so later changes to that list stay visible through
        // ServicePlans.
        ServicePlans = servicePlans.AsReadOnly();
        StringID = stringID;
    }

    public string DisplayName { get; }
    public Guid ID { get; }
    public ReadOnlyCollection<EntraIDServicePlan> ServicePlans { get; }
    public string StringID { get; }
}

public record EntraIDServicePlan(string Name, Guid ID, string FriendlyName);
