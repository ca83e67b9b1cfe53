using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A further contact of an entry: a contact entry (ContactLinkID) or, without one, a name typed in
    /// (ContactLinkCustom), with what the contact is for.
    /// </summary>
    [Serializable]
    public class ContactLinkItem
    {
        public string ContactLinkCustom { get; set; }

        public string ContactLinkID { get; set; }

        public string Description { get; set; }
    }
}
