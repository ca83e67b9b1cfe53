using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How an Active Directory synchronizer fills one value of its entries; it stands for the
    /// general SyncField of that value.
    /// </summary>
    [Serializable]
    public class ADSyncField
    {
        public ADSyncField()
        {
        }

        public ADSyncField(ADSyncFieldName field, SyncMatchingField matchingField, bool enabled, bool allowOverride, bool locked)
        {
            this.Field = field;
            this.MatchingField = matchingField;
            this.Enabled = enabled;
            this.AllowOverride = allowOverride;
            this.Locked = locked;
        }

        public bool AllowOverride { get; set; }

        public bool Enabled { get; set; }

        public ADSyncFieldName Field { get; set; }

        public bool Locked { get; set; }

        public SyncMatchingField MatchingField { get; set; }

        public Entities.SyncField ToSyncField()
        {
            var field = this.Field switch
            {
                ADSyncFieldName.SessionHost => SyncFieldName.Host,
                ADSyncFieldName.SessionGroup => SyncFieldName.Group,
                ADSyncFieldName.SessionDescription => SyncFieldName.Description,
                _ => SyncFieldName.Name,
            };

            return new Entities.SyncField(SyncConnectionType.ActiveDirectory, field, this.MatchingField, this.Enabled, this.AllowOverride, this.Locked);
        }
    }
}
