using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum AssetHandbookPageFormat : int
    {
        /// <summary>
        /// Indeterminate handbook page content format.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Plain text.
        /// </summary>
        PlainText = 1,

        /// <summary>
        /// Markdown format.
        /// </summary>
        Markdown = 2
    }
}
