/*
 * Serializable holder for attachment items. The constructor starts Items as an empty list rather
 * than null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class AttachmentConnection
    {
        #region Constructor

        public AttachmentConnection()
        {
            this.Items = new List<AttachmentItem>();
        }
        #endregion

        public List<AttachmentItem> Items { get; set; }
    }
}
