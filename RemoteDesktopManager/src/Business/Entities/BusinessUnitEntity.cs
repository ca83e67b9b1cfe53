using System;
using System.Data;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A business unit: a named group of vaults.
    /// </summary>
    [Serializable]
    public class BusinessUnitEntity
    {
        public Guid ID { get; set; }

        public string IDString => ID.ToString();

        /// <summary>A copy of the business unit (its cached list stays unchanged by edits to the copy).</summary>
        public BusinessUnitEntity Clone() => (BusinessUnitEntity)this.MemberwiseClone();

        public string Name { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public BusinessUnitType Type { get; set; }

        /// <summary>The unit a row of the BusinessUnit table holds; null for no row.</summary>
        public static BusinessUnitEntity ToEntity(DataRow row)
        {
            if (row == null)
                return null;

            return new BusinessUnitEntity
            {
                ID = row.GetGuid("ID"),
                Name = row.GetString("Name") ?? string.Empty,
                Description = row.GetString("Description") ?? string.Empty,
                Type = (BusinessUnitType)row.GetInt("Type"),
            };
        }

        public override string ToString() => Name;
    }
}
