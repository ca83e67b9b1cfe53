using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// An inventory record loaded from a row of its table.
    /// </summary>
    public interface IInventoryEntity
    {
        void FromDataRow(DataRow row);
    }
}
