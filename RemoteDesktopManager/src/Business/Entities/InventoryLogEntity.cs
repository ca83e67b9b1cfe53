/*
 * A single inventory log message with numeric priority, status and type codes and an optional
 * timestamp.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    using System;
    using System.ComponentModel;

    public class InventoryLogEntity
    {
        /// <summary>
        /// Gives a fresh ID and an empty message; the codes start at 0 and DateTime at null.
        /// </summary>
        public InventoryLogEntity()
        {
            this.ID = Guid.NewGuid();
            this.Message = string.Empty;
        }

        public DateTime? DateTime { get; set; }

        public Guid ID { get; set; }

        [DefaultValue("")]
        public string Message { get; set; }

        [DefaultValue(0)]
        public int PriorityLevel { get; set; }

        [DefaultValue(0)]
        public int Status { get; set; }

        [DefaultValue(0)]
        public int Type { get; set; }
    }
}
