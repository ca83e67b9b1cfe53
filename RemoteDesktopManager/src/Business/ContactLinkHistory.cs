using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A past owner of an asset: a contact entry (ContactLinkID) or a free-text name
    /// (ContactLinkCustom), and when that ownership ended.
    /// </summary>
    [Serializable]
    public class ContactLinkHistory
    {
        public string ContactLinkID { get; set; }

        public string ContactLinkCustom { get; set; }

        public string Description { get; set; }

        public DateTime EndDateTime { get; set; }
    }
}
