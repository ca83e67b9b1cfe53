/*
 * Abstract base for inventory entities: each subclass names the fields that identify a record and
 * fills itself from a source object.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities.Database
{
    using System.Collections.Generic;

    using RemoteDesktopManager.Business;

    [InventoryEntity(Includes = new[] { 0 })]
    public abstract class InventoryEntity
    {
        public abstract Dictionary<string, object> GetUniqueIdentifierFields();

        public abstract void FromSource(object source);
    }
}
