/*
 * Single-method contract that takes text to paste into the distant clipboard.
 */
namespace Client.Interfaces
{
    #region [SEC-701]

    public interface IClipboardListener
    {
        void PasteToDistantClipboard(string text);
    }

    #endregion
}
