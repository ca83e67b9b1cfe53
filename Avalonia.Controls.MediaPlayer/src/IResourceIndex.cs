/*
 * Declares a name-keyed store of ResourceItem and ResourceGroup entries, with separate get, set,
 * remove and enumerate operations for items and for groups.
 */
using System.Collections.Generic;

internal interface IResourceIndex
{
    ResourceItem GetItem(string name);

    ResourceGroup GetGroup(string name);

    IReadOnlyCollection<ResourceItem> Items();

    IReadOnlyCollection<ResourceGroup> Groups();

    void SetItem(string name, ResourceItem item);

    void SetGroup(string name, ResourceGroup group);

    void RemoveItem(string name);

    void RemoveGroup(string name);
}
