namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// An inventory item stored in its own table, keyed by one column.
    /// </summary>
    public interface IInventoryGenericEntity
    {
        string IDFieldName { get; }

        string TableName { get; }
    }
}
