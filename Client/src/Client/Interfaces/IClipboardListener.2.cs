/*
 * Receives text to be pasted into the remote clipboard.
 */
namespace Client.Interfaces
{
    public interface IClipboardListener
    {
        void PasteToDistantClipboard(string text);
    }
}
