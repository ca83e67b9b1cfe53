using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A style sheet the data source's handbook pages can use.
    /// </summary>
    [Serializable]
    public class HandbookStyleSheet
    {
        public string Data { get; set; }
        public string ID { get; set; }
        public string Name { get; set; }
    }
}
