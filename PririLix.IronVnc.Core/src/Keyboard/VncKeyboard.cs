using PririLix.IronVnc.Core.Rfb;
using Daldevel.IronVnc;

namespace PririLix.IronVnc.Core.Keyboard;

public sealed class VncKeyboard
{
    private readonly VncSession _session;

    public VncKeyboard(VncSession session, IVncKeyboardVariant? variant = null)
    {
        _session = session ?? throw new ArgumentNullException(nameof(session));
        // Without a variant, the standard one supplies the Ctrl+Alt+Delete sequence.
        Variant = variant ?? new StandardVncKeyboardVariant();
    }

    public IVncKeyboardVariant Variant { get; }

    // Physical-key injection (QEMU extended key events with scan codes) is only used when
    // the endpoint is QEMU-backed and the extended key messages are available.
    public bool UsePhysicalKeys => _session.IsQemu && _session.QemuExtendedKeysAvailable;

    public void SendKeysym(uint keysym, bool isDown)                          => _session.SendKeyEvent(keysym, isDown);
    public void SendPhysicalKey(uint keysym, ushort pcScanCode, bool isDown)  => _session.SendKeyEvent(keysym, pcScanCode, isDown);
    public void SendNamedKey(NamedKey key, KeyLocation location, bool isDown) => _session.SendNamedKeyEvent(key, location, isDown);

    /// Types text by sending each character's X11 keysym as an atomic press+release in
    /// order.
    public void SendText(string text)
    {
        if (string.IsNullOrEmpty(text)) return;
        for (int index = 0; index < text.Length; index++)
        {
            // Each UTF-16 code unit is sent on its own, so a surrogate pair becomes two keysyms
            // rather than one for the whole code point.
            uint keysym = CharToKeysym(text[index]);
            SendKeysym(keysym, isDown: true);
            SendKeysym(keysym, isDown: false);
        }
    }

    /// <summary>
    /// Presses every key in order, then releases them in reverse, so modifiers listed first stay
    /// held until the last key is released; an empty array sends nothing.
    /// </summary>
    public void SendKeySequence(params uint[] keysyms)
    {
        for (int index = 0; index < keysyms.Length; index++)
            SendKeysym(keysyms[index], isDown: true);
        for (int index = keysyms.Length - 1; index >= 0; index--)
            SendKeysym(keysyms[index], isDown: false);
    }

    public void SendCtrlAltDelete() => SendKeySequence(Variant.CtrlAltDeleteSequence);

    internal static uint CharToKeysym(char c)
    {
        // Latin-1 characters (0x00–0xFF) map to keysyms of the same value; anything above uses the
        // Unicode keysym range, e.g. 'é' (0xE9) stays 0xE9 while 'Ω' (0x3A9) becomes 0x010003A9.
        if (c <= 0xFF) return c;
        return 0x01000000u | (uint)c;
    }
}
