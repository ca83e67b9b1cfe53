/*
 * Clipboard service for copying connections with copy parameters, copying text or named properties
 * with sensitivity flags, pasting connections into a group, and reading or setting raw text.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    using Business;

    public interface IClipboardService : IService
    {
        bool CanPaste { get; }
        void Copy(Connection[] connections, Connection[] currentSelection, ConnectionCopyParameters copyParameters);

        /// <summary>
        /// CopySecure calls this overload with isSensitive true and forceMethod left at Auto, so
        /// only the sensitivity flag differs from a plain copy.
        /// </summary>
        bool Copy(string value, bool isSensitive = false, bool showEmptyMessage = false, ClipboardCopyMethod forceMethod = ClipboardCopyMethod.Auto);

        bool Copy((string name, bool isSensitive)[] properties, bool showEmptyMessage = false);

        /// <summary>
        /// Copies a value marked as sensitive.
        /// </summary>
        bool CopySecure(string value, bool showEmptyMessage = false) => Copy(value, true, showEmptyMessage);

        string GetText();

        Connection[] Paste(string currentGroup);

        bool SetText(string value);
    }
}
