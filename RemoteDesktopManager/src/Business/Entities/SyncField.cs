using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// One field a synchronizer fills: whether it is synchronized, which entry property receives it and the
    /// source attribute that overrides it.
    /// </summary>
    [Serializable]
    public class SyncField
    {
        public SyncField()
        {
        }

        public SyncField(SyncConnectionType syncType, SyncFieldName field, SyncMatchingField matchingField = SyncMatchingField.None, bool enabled = true, bool allowOverride = false, bool locked = false)
        {
            SyncType = syncType;
            Field = field;
            MatchingField = matchingField;
            Enabled = enabled;
            AllowOverride = allowOverride;
            Locked = locked;
        }

        public SyncConnectionType SyncType { get; set; }
        public SyncFieldName Field { get; set; }
        public SyncMatchingField MatchingField { get; set; }
        public bool Enabled { get; set; }

        /// <summary>True when the source attribute read for this field can be chosen (FieldOverride).</summary>
        public bool AllowOverride { get; set; }

        /// <summary>True when the user can't change the field's settings.</summary>
        public bool Locked { get; set; }

        public string FieldOverride { get; set; }

        /// <summary>The value a synchronizer that can filter at its source (NetBox) keeps entries by; empty keeps all.</summary>
        public string FilterValue { get; set; }

        /// <summary>The entry property path of <see cref="MatchingField"/>: "Putty.LoginName" for Putty_LoginName.</summary>
        [XmlIgnore]
        public string MatchingFieldName => MatchingField switch
        {
            SyncMatchingField.None => null,
            SyncMatchingField.Putty_LoginName => "Putty.LoginName",
            SyncMatchingField.WebBrowser_Url => "WebBrowser.Url",
            SyncMatchingField.DataEntry_Url => "DataEntry.Url",
            _ => MatchingField.ToString(),
        };
    }
}
