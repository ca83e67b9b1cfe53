using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A named set of terminal highlighting rules that settings and entries refer to by ID.
    /// </summary>
    [Serializable]
    public class SyntaxHighlightingProfile
    {
        public string ID { get; set; } = Guid.NewGuid().ToString();

        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Description { get; set; } = string.Empty;

        public SyntaxHighlightingItem[] SyntaxHighlightingItemArray { get; set; } = Array.Empty<SyntaxHighlightingItem>();
    }
}
