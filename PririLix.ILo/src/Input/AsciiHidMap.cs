namespace PririLix.ILo.Input;

/// <summary>
/// Maps printable ASCII, Enter, Tab and Backspace to keyboard usages of a US layout, with whether
/// Shift must be held.
/// </summary>
public static class AsciiHidMap
{
    // Punctuation in usage order from 0x2D ('-') to 0x38 ('/'); 0x32 (non-US #) has no character.
    private const string Unshifted = "-=[]\\\0;'`,./";
    private const string Shifted = "_+{}|\0:\"~<>?";
    private const string ShiftedDigits = "!@#$%^&*()";

    public static bool TryMap(char character, out byte usage, out bool shift)
    {
        shift = false;
        int index;
        if (character is >= 'a' and <= 'z')
        {
            usage = (byte)(0x04 + character - 'a');
        }
        else if (character is >= 'A' and <= 'Z')
        {
            usage = (byte)(0x04 + character - 'A');
            shift = true;
        }
        else if (character is >= '1' and <= '9')
        {
            usage = (byte)(0x1E + character - '1');
        }
        else if (character == '0')
        {
            usage = 0x27;
        }
        else if ((index = ShiftedDigits.IndexOf(character)) >= 0)
        {
            usage = (byte)(0x1E + index);
            shift = true;
        }
        else if (character != '\0' && (index = Unshifted.IndexOf(character)) >= 0)
        {
            usage = (byte)(0x2D + index);
        }
        else if (character != '\0' && (index = Shifted.IndexOf(character)) >= 0)
        {
            usage = (byte)(0x2D + index);
            shift = true;
        }
        else
        {
            usage = character switch
            {
                '\n' or '\r' => 0x28,
                '\b' => 0x2A,
                '\t' => 0x2B,
                ' ' => 0x2C,
                _ => HidUsage.None,
            };
        }

        return usage != HidUsage.None;
    }
}
