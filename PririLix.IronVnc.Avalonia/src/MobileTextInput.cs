/*
 * Keeps keyboard state for soft-keyboard and IME input on a VncSessionControl. Key handling
 * records the keysym sent on each press so the release can use the same one. It also flags
 * printable presses so the text-input event that follows can be dropped as a duplicate. It mirrors
 * the word typed since the last non-word character or caret move, and TryApplyCorrection turns an
 * autocorrect commit into backspaces plus the changed tail. IME deletions suppress the next
 * correction and one Delete key.
 */
using Avalonia.Input;
using Avalonia.Input.TextInput;
using Daldevel.IronVnc;

namespace PririLix.IronVnc.Avalonia;

internal sealed class MobileTextInput
{
    private readonly VncSessionControl _owner;
    private bool _imeDeletedSinceCommit;
    private bool _swallowImeDeleteKey;
    private bool _keyPathSentPrintable;
    /// <summary>
    /// Keyed by physical and logical key together; a second press of the same key before its
    /// release overwrites the stored keysym.
    /// </summary>
    private readonly Dictionary<(PhysicalKey, Key), uint> _keysymByKey = new();
    private readonly System.Text.StringBuilder _sentWord = new();

    internal MobileTextInput(VncSessionControl owner) => _owner = owner;

    internal string SentWord => _sentWord.ToString();

    /// <summary>
    /// True when no modifier other than Shift is held; for example, Shift+A qualifies but Ctrl+A
    /// does not.
    /// </summary>
    internal bool OwnsPrintableKey(KeyEventArgs e) =>
        (e.KeyModifiers & ~KeyModifiers.Shift) == KeyModifiers.None;

    internal void BeginKeyPress()
    {
        _keyPathSentPrintable = false;
    }

    internal void RecordPressedKeysym(KeyEventArgs e, uint keysym)
    {
        _keysymByKey[(e.PhysicalKey, e.Key)] = keysym;
        _keyPathSentPrintable = true;
    }

    internal bool TryTakePressedKeysym(KeyEventArgs e, out uint keysym) =>
        _keysymByKey.Remove((e.PhysicalKey, e.Key), out keysym);

    /// <summary>
    /// Returns true only once after a printable press, so only the first text-input event after it
    /// counts as the duplicate.
    /// </summary>
    internal bool ConsumeDuplicateTextInput()
    {
        if (!_keyPathSentPrintable)
        {
            return false;
        }

        _keyPathSentPrintable = false;
        return true;
    }

    /// <summary>
    /// One flag makes the next TryApplyCorrection give up, and the other swallows one following
    /// Delete key.
    /// </summary>
    internal void NoteImeDeletion()
    {
        _imeDeletedSinceCommit = true;
        _swallowImeDeleteKey = true;
    }

    /// <summary>
    /// Cancels a pending Delete swallow but leaves _imeDeletedSinceCommit alone; only
    /// TryApplyCorrection or Reset clears that flag.
    /// </summary>
    internal void BeginTextCommit()
    {
        _swallowImeDeleteKey = false;
    }

    internal bool ConsumeImeDeleteKey(Key key)
    {
        if (key != Key.Delete || !_swallowImeDeleteKey)
        {
            return false;
        }

        _swallowImeDeleteKey = false;
        return true;
    }

    internal void Reset()
    {
        _keysymByKey.Clear();
        _keyPathSentPrintable = false;
        _imeDeletedSinceCommit = false;
        _swallowImeDeleteKey = false;
        _sentWord.Clear();
    }

    /// <summary>
    /// Suggestions are on only while autocorrect support is enabled and the soft keyboard is
    /// visible.
    /// </summary>
    internal void ApplySuggestionPolicy() =>
        TextInputOptions.SetShowSuggestions(
            _owner, _owner.SupportSoftKeyboardAutocorrect && _owner.IsSoftKeyboardVisible);

    /// <summary>
    /// A word character extends the tracked word, and anything else, including a code point above
    /// U+FFFF, starts a new one; either way the owner is told the surrounding text changed.
    /// </summary>
    internal void NoteCodePointSent(int codePoint)
    {
        if (codePoint <= char.MaxValue && IsWordCharacter((char)codePoint))
        {
            _sentWord.Append((char)codePoint);
            _owner.NoteSurroundingTextChanged();
            return;
        }

        _sentWord.Clear();
        _owner.NoteSurroundingTextChanged();
    }

    internal void NoteNamedKeySent(NamedKey key)
    {
        if (key == NamedKey.Backspace)
        {
            NoteBackspaceSent();
            return;
        }

        if (IsModifier(key))
        {
            return;
        }

        NoteCaretMoved();
    }

    /// <summary>
    /// Keysyms 0x20 to 0xFF equal their Latin-1 code points, and 0x010000E9 carries U+00E9; any
    /// other keysym ends the word as a caret move does.
    /// </summary>
    internal void NoteKeysymSent(uint keysym)
    {
        if (keysym is >= 0x20 and <= 0xff)
        {
            NoteCodePointSent((int)keysym);
            return;
        }

        // Unicode keysyms carry the code point in their low 24 bits.
        if ((keysym & 0xff000000) == 0x01000000)
        {
            NoteCodePointSent((int)(keysym & 0x00ffffff));
            return;
        }

        NoteCaretMoved();
    }

    internal void NoteCaretMoved()
    {
        _sentWord.Clear();
        _owner.NoteSurroundingTextChanged();
    }

    /// <summary>
    /// Example: with sent word "teh" and commit "the ", the trailing space is split off and the
    /// common prefix is "t" (1), so two Backspaces are sent and "he " is typed.
    /// </summary>
    internal bool TryApplyCorrection(string text)
    {
        var session = _owner.Session;

        // A commit that follows an IME deletion is not corrected, and clearing the flag limits the
        // skip to this one commit.
        if (_imeDeletedSinceCommit)
        {
            _imeDeletedSinceCommit = false;
            return false;
        }

        if (!_owner.SupportSoftKeyboardAutocorrect || session is null || _owner.ViewOnly
            || _sentWord.Length == 0)
        {
            return false;
        }

        var committed = text;
        var trailing = string.Empty;

        // At most one trailing space or newline is split off, and only when at least one character
        // precedes it.
        if (committed.Length > 1 && (committed[^1] == ' ' || committed[^1] == '\n'))
        {
            trailing = committed[^1..];
            committed = committed[..^1];
        }

        // Single-character commits, and commits that contain non-word characters, are refused with
        // false.
        if (committed.Length < 2 || !IsWordLike(committed))
        {
            return false;
        }

        var sent = _sentWord.ToString();
        var common = 0;

        while (common < sent.Length && common < committed.Length && sent[common] == committed[common])
        {
            common++;
        }

        // Each Backspace is a press and release pair that also trims _sentWord, so after the loop
        // the tracked word equals the common prefix.
        for (var i = sent.Length; i > common; i--)
        {
            session.SendNamedKeyEvent(NamedKey.Backspace, KeyLocation.Standard, true);
            session.SendNamedKeyEvent(NamedKey.Backspace, KeyLocation.Standard, false);
            NoteBackspaceSent();
        }

        _owner.SendText(committed[common..] + trailing);
        return true;
    }

    /// <summary>
    /// Does nothing on an empty word, so extra Backspaces never drive the length below zero.
    /// </summary>
    private void NoteBackspaceSent()
    {
        if (_sentWord.Length > 0)
        {
            _sentWord.Length -= 1;
            _owner.NoteSurroundingTextChanged();
        }
    }

    private static bool IsModifier(NamedKey key) =>
        key is NamedKey.Shift or NamedKey.Control or NamedKey.CapsLock or NamedKey.Alt or
            NamedKey.Meta or NamedKey.Super or NamedKey.Hyper;

    private static bool IsWordCharacter(char c) =>
        char.IsLetterOrDigit(c) || c == '\'' || c == '-';

    private static bool IsWordLike(string text)
    {
        if (text.Length == 0)
        {
            return false;
        }

        foreach (var c in text)
        {
            if (!IsWordCharacter(c))
            {
                return false;
            }
        }

        return true;
    }
}
