/*
 * Finds the RDP keyboard layout id that matches the Mac's current keyboard input source, and wraps
 * native FreeRDP keyboard helpers that convert between layout ids, layout names, layout lists and
 * scancode names. DetectKeyboardLayout gets the current input source from Text Input Sources and
 * reads its string ID property. It then searches KeyboardMappingTable for that ID, ignoring case,
 * and returns the paired RDP id. The table takes its values from the two private enums or from raw
 * numbers. Detection returns 0 both on failure and when the ID is not in the table. The other
 * helpers turn managed strings into C strings and back around single native calls.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using Foundation;
using Daldevel.Rdp.Native;
using ObjCRuntime;
using CoreFoundation;

namespace Daldevel.Rdp.Native;

public static class Input
{
    /// <summary>
    /// Passed as the source name to every error log call in this class, so all of its messages can
    /// be filtered together.
    /// </summary>
    private const string Tag = "Daldevel.Rdp.Native.Input";

    /// <summary>
    /// By the Core Foundation "Copy" naming rule, this returns a reference the caller owns.
    /// DetectKeyboardLayout therefore balances it with CFRelease in its finally block.
    /// </summary>
    [DllImport($"/System/Library/Frameworks/Cocoa.framework/Cocoa")]
    private static extern nint TISCopyCurrentKeyboardLayoutInputSource();

    /// <summary>
    /// By the "Get" naming rule, the returned property value is not owned by the caller. That is
    /// why idPtr is never released, while the input source it came from is.
    /// </summary>
    [DllImport($"/System/Library/Frameworks/Cocoa.framework/Cocoa")]
    private static extern nint TISGetInputSourceProperty(nint inputSource, nint propertyKey);

    /// <summary>
    /// Releases the input source obtained from TISCopyCurrentKeyboardLayoutInputSource. It must be
    /// called once for each successful copy.
    /// </summary>
    [DllImport($"/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl)]
    private static extern void CFRelease(nint cf);

    /// <summary>
    /// Returns an RDP layout id for the active macOS layout, or 0 when anything fails or the layout
    /// ID is unknown. For example, "com.apple.keylayout.German" matches the table entry for
    /// KBD_GERMAN and returns 0x00000407. Because the search ignores case,
    /// "COM.APPLE.KEYLAYOUT.GERMAN" gives the same result. Callers cannot tell a failure from an
    /// unmapped layout, since both produce 0.
    /// </summary>
    public static uint DetectKeyboardLayout()
    {
        // Starts at zero so the finally block can tell whether a source was actually obtained
        // before any return or exception.
        var inputSource = IntPtr.Zero;

        try
        {
            inputSource = TISCopyCurrentKeyboardLayoutInputSource();

            // With no source there is nothing to release. The finally block sees the zero handle
            // and skips CFRelease.
            if (inputSource == IntPtr.Zero)
            {
                NativeRdp.WLog_ERR(Tag, "failed to detect current keyboard layout input source");
                return 0;
            }

            // The key string is wrapped in an NSString so that its native handle can be passed as
            // the property key for the lookup.
            var idKey = new NSString("TISPropertyInputSourceID");
            var idPtr = TISGetInputSourceProperty(inputSource, idKey.Handle);
            // A zero result means the source has no ID property. The method returns 0, and the
            // finally block still releases inputSource.
            if (idPtr == IntPtr.Zero)
            {
                NativeRdp.WLog_ERR(Tag, "failed to get input source ID");
                return 0;
            }

            // Turns the Core Foundation string handle into a managed string for the table search.
            var inputSourceId = CFString.FromHandle(new NativeHandle(idPtr));

            // FirstOrDefault on an array of value tuples returns the default tuple (null, 0) when
            // nothing matches, so Item2 gives 0, the same value used for failure. The first
            // matching entry wins. A null inputSourceId matches no entry, because string.Equals
            // with a null argument returns false.
            return KeyboardMappingTable.FirstOrDefault(x => x.Item1.Equals(inputSourceId, StringComparison.OrdinalIgnoreCase)).Item2;
        }
        catch (Exception e)
        {
            // Catches any exception from the native calls or the string conversion, logs its full
            // text and maps it to the usual 0 result. The finally block still runs after this.
            NativeRdp.WLog_ERR(Tag, $"failed to detect keyboard layout: {e}");
            return 0;
        }
        finally
        {
            // Runs on every path, including the early returns and the catch. It releases only when
            // the copy succeeded, so the owned reference is freed exactly once.
            if (inputSource != IntPtr.Zero)
            {
                CFRelease(inputSource);
            }
        }
    }

    /// <summary>
    /// Asks FreeRDP for the display name of a layout id and converts the returned C string into a
    /// managed string. The null-forgiving operator marks the result as non-null, but no null check
    /// is made here.
    /// </summary>
    public static string GetKeyboardLayoutName(uint id)
    {
        return NativeRdp.Ffi.freerdp_keyboard_get_layout_name_from_id(id).FromCString()!;
    }

    /// <summary>
    /// The cast keeps only the low 16 bits of the id, so a variant id shares a culture with its
    /// base layout. For example, 0x00010409 (Dvorak) becomes 0x0409, the same as KBD_US. Any
    /// exception from the CultureInfo constructor, such as an unknown culture id, is swallowed and
    /// turned into null.
    /// </summary>
    public static CultureInfo? GetKeyboardCulture(uint id)
    {
        try
        {
            return new CultureInfo((ushort)id);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// The reverse of GetKeyboardLayoutName. The using declaration keeps the native copy of name
    /// alive until the FreeRDP call has returned, and then disposes it.
    /// </summary>
    public static uint GetKeyboardLayoutId(string name)
    {
        using var cname = new CString(name);
        return NativeRdp.Ffi.freerdp_keyboard_get_layout_id_from_name(cname);
    }

    /// <summary>
    /// Bit flags that can be combined with OR. For example, a press that carries pressure is Down |
    /// HasPressure = 0x0011.
    /// </summary>
    [Flags]
    public enum TouchEventType : uint
    {
        Down = 0x0001,
        Up = 0x0002,
        Motion = 0x0004,
        HasPressure = 0x0010,
    }

    /// <summary>
    /// Managed copy of one native layout entry. The setters are private, so the code and name can
    /// only be set through the constructor.
    /// </summary>
    public class RdpKeyboardLayout
    {
        public RdpKeyboardLayout(uint code, string name)
        {
            Code = code;
            Name = name;
        }

        public uint Code { get; private set; }

        public string Name { get; private set; }
    }

    /// <summary>
    /// Bit flags that can be combined to request several kinds of layout in one GetKeyboardLayouts
    /// call. For example, Standard | Variant = 0x00000003.
    /// </summary>
    [Flags]
    public enum RdpKeyboardLayoutType : uint
    {
        Standard = 0x00000001,
        Variant = 0x00000002,
        Ime = 0x00000004,
    }

    /// <summary>
    /// The native call returns a pointer to a contiguous array of RDP_KEYBOARD_LAYOUT structs and
    /// writes the element count through the ref parameter. Each element is read at its byte offset,
    /// its name is copied into a managed string, and the native array is freed in finally. A zero
    /// count gives an empty array. Exceptions from the native calls or the marshalling propagate to
    /// the caller after the array is freed.
    /// </summary>
    public static RdpKeyboardLayout[] GetKeyboardLayouts(RdpKeyboardLayoutType types)
    {
        // Filled in by the native call, then passed back unchanged to
        // freerdp_keyboard_layouts_free, so both calls see the same element count.
        var count = new UIntPtr(0);
        var pLayouts = IntPtr.Zero;
        var layouts = Array.Empty<RdpKeyboardLayout>();

        try
        {
            pLayouts = NativeRdp.Ffi.freerdp_keyboard_get_layouts((uint)types, ref count);
            // On a 64-bit process, UIntPtr.ToUInt32 throws OverflowException if the count does not
            // fit in 32 bits. The finally block still frees the native array in that case.
            var c = count.ToUInt32();

            layouts = new RdpKeyboardLayout[c];

            for (var i = 0; i < c; i++)
            {
                // Each element lives at the base pointer plus i times the marshalled struct size.
                // For example, with a 16-byte struct, element 2 is read at pLayouts + 32. This
                // assumes the managed struct declaration has the same size and layout as the
                // native one.
                var layout = Marshal.PtrToStructure<NativeRdp.Ffi.RDP_KEYBOARD_LAYOUT>(IntPtr.Add(pLayouts, i * Marshal.SizeOf<NativeRdp.Ffi.RDP_KEYBOARD_LAYOUT>()));
                // The name is copied into managed memory now, because the string it points to
                // belongs to the native array that the finally block frees.
                layouts[i] = new RdpKeyboardLayout(layout.code, layout.name.FromCString()!);
            }
        }
        finally
        {
            // Frees only when the native call returned an array. The same count is passed back so
            // the whole array is freed along with the data it points to.
            if (pLayouts != IntPtr.Zero)
            {
                NativeRdp.Ffi.freerdp_keyboard_layouts_free(pLayouts, count);
            }
        }

        return layouts;
    }

    /// <summary>
    /// Asks FreeRDP for the name of a scancode and converts the returned C string into a managed
    /// string.
    /// </summary>
    public static string GetScancodeName(uint scancode)
    {
        return NativeRdp.Ffi.freerdp_keyboard_scancode_name(scancode).FromCString()!;
    }

    /// <summary>
    /// Pairs macOS input source IDs with RDP layout ids. DetectKeyboardLayout searches it linearly,
    /// ignores case, and takes the first match. Many Apple IDs share one RDP id: every Kotoeri
    /// Japanese entry maps to KBD_JAPANESE 0x00000411, and several Latin layouts such as Colemak
    /// and Canadian map to KBD_US. Entries written as raw hex are ids with no member in either
    /// enum. An input source whose ID is absent here makes detection return 0.
    /// </summary>
    private static (string, uint)[] KeyboardMappingTable =
    [
        ("com.apple.inputmethod.Kotoeri.Japanese", (uint)RdpKbdLayoutId.KBD_JAPANESE),
        ("com.apple.inputmethod.Kotoeri.Japanese.FullWidthRoman", (uint)RdpKbdLayoutId.KBD_JAPANESE),
        ("com.apple.inputmethod.Kotoeri.Japanese.HalfWidthKana", (uint)RdpKbdLayoutId.KBD_JAPANESE),
        ("com.apple.inputmethod.Kotoeri.Japanese.Katakana", (uint)RdpKbdLayoutId.KBD_JAPANESE),
        ("com.apple.inputmethod.Kotoeri.Katakana", (uint)RdpKbdLayoutId.KBD_JAPANESE),
        ("com.apple.inputmethod.Kotoeri.Roman", (uint)RdpKbdLayoutId.KBD_JAPANESE),
        ("com.apple.inputmethod.kotoeri.Ainu", (uint)RdpKbdLayoutId.KBD_JAPANESE),
        ("com.apple.keylayout.2SetHangul", (uint)RdpKbdLayoutId.KBD_KOREAN),
        ("com.apple.keylayout.390Hangul", (uint)RdpKbdLayoutId.KBD_KOREAN),
        ("com.apple.keylayout.3SetHangul", (uint)RdpKbdLayoutId.KBD_KOREAN),
        ("com.apple.keylayout.AfghanDari", (uint)RdpKbdLayoutVariantId.KBD_PERSIAN),
        ("com.apple.keylayout.AfghanPashto", (uint)RdpKbdLayoutId.KBD_PASHTO),
        ("com.apple.keylayout.AfghanUzbek", 0x00000443u),
        ("com.apple.keylayout.Arabic", (uint)RdpKbdLayoutId.KBD_ARABIC_101),
        ("com.apple.keylayout.Arabic-QWERTY", 0x00000c01u),
        ("com.apple.keylayout.ArabicPC", 0x00000c01u),
        ("com.apple.keylayout.Armenian-HMQWERTY", (uint)RdpKbdLayoutId.KBD_ARMENIAN_EASTERN),
        ("com.apple.keylayout.Armenian-WesternQWERTY", (uint)RdpKbdLayoutId.KBD_ARMENIAN_EASTERN),
        ("com.apple.keylayout.Australian", 0x00000c09u),
        ("com.apple.keylayout.Austrian", (uint)RdpKbdLayoutId.KBD_GERMAN),
        ("com.apple.keylayout.Azeri", (uint)RdpKbdLayoutId.KBD_AZERI_LATIN),
        ("com.apple.keylayout.Bangla", (uint)RdpKbdLayoutVariantId.KBD_BANGLA),
        ("com.apple.keylayout.Bangla-QWERTY", (uint)RdpKbdLayoutVariantId.KBD_BANGLA),
        ("com.apple.keylayout.Belgian", (uint)RdpKbdLayoutId.KBD_BELGIAN_PERIOD),
        ("com.apple.keylayout.Brazilian", (uint)RdpKbdLayoutId.KBD_PORTUGUESE_BRAZILIAN_ABNT),
        ("com.apple.keylayout.British", (uint)RdpKbdLayoutId.KBD_UNITED_KINGDOM),
        ("com.apple.keylayout.British-PC", (uint)RdpKbdLayoutId.KBD_UNITED_KINGDOM),
        ("com.apple.keylayout.Bulgarian", (uint)RdpKbdLayoutId.KBD_BULGARIAN),
        ("com.apple.keylayout.Bulgarian-Phonetic", (uint)RdpKbdLayoutVariantId.KBD_BULGARIAN_PHONETIC),
        ("com.apple.keylayout.Byelorussian", (uint)RdpKbdLayoutId.KBD_BELARUSIAN),
        ("com.apple.keylayout.Canadian", (uint)RdpKbdLayoutId.KBD_US),
        ("com.apple.keylayout.Canadian-CSA", (uint)RdpKbdLayoutVariantId.KBD_CANADIAN_MULTILINGUAL_STANDARD),
        ("com.apple.keylayout.CangjieKeyboard", (uint)RdpKbdLayoutId.KBD_CHINESE_TRADITIONAL_US),
        ("com.apple.keylayout.Cherokee-Nation", 0x0000045cu),
        ("com.apple.keylayout.Cherokee-QWERTY", (uint)RdpKbdLayoutId.KBD_US),
        ("com.apple.keylayout.Colemak", (uint)RdpKbdLayoutId.KBD_US),
        ("com.apple.keylayout.Croatian", (uint)RdpKbdLayoutId.KBD_CROATIAN),
        ("com.apple.keylayout.Croatian-PC", (uint)RdpKbdLayoutId.KBD_CROATIAN),
        ("com.apple.keylayout.Czech", (uint)RdpKbdLayoutId.KBD_CZECH),
        ("com.apple.keylayout.Czech-QWERTY", (uint)RdpKbdLayoutVariantId.KBD_CZECH_QWERTY),
        ("com.apple.keylayout.DVORAK-QWERTYCMD", (uint)RdpKbdLayoutVariantId.KBD_UNITED_STATES_DVORAK),
        ("com.apple.keylayout.Danish", (uint)RdpKbdLayoutId.KBD_DANISH),
        ("com.apple.keylayout.Devanagari", (uint)RdpKbdLayoutId.KBD_DEVANAGARI_INSCRIPT),
        ("com.apple.keylayout.Devanagari-QWERTY", (uint)RdpKbdLayoutId.KBD_DEVANAGARI_INSCRIPT),
        ("com.apple.keylayout.Dutch", (uint)RdpKbdLayoutVariantId.KBD_UNITED_STATES_INTERNATIONAL),
        ("com.apple.keylayout.Dvorak", (uint)RdpKbdLayoutVariantId.KBD_UNITED_STATES_DVORAK),
        ("com.apple.keylayout.Dvorak-Left", (uint)RdpKbdLayoutVariantId.KBD_UNITED_STATES_DVORAK_FOR_LEFT_HAND),
        ("com.apple.keylayout.Dvorak-Right", (uint)RdpKbdLayoutVariantId.KBD_UNITED_STATES_DVORAK_FOR_RIGHT_HAND),
        ("com.apple.keylayout.Estonian", (uint)RdpKbdLayoutId.KBD_ESTONIAN),
        ("com.apple.keylayout.Faroese", (uint)RdpKbdLayoutId.KBD_FAEROESE),
        ("com.apple.keylayout.Finnish", (uint)RdpKbdLayoutId.KBD_FINNISH),
        ("com.apple.keylayout.FinnishExtended", (uint)RdpKbdLayoutVariantId.KBD_SAMI_EXTENDED_FINLAND_SWEDEN),
        ("com.apple.keylayout.FinnishSami-PC", (uint)RdpKbdLayoutVariantId.KBD_FINNISH_WITH_SAMI),
        ("com.apple.keylayout.French", (uint)RdpKbdLayoutId.KBD_BELGIAN_FRENCH),
        ("com.apple.keylayout.French-PC", (uint)RdpKbdLayoutId.KBD_FRENCH),
        ("com.apple.keylayout.French-numerical", (uint)RdpKbdLayoutId.KBD_BELGIAN_FRENCH),
        ("com.apple.keylayout.GJCRomaja", (uint)RdpKbdLayoutId.KBD_US),
        ("com.apple.keylayout.Georgian-QWERTY", (uint)RdpKbdLayoutVariantId.KBD_GEORGIAN_QUERTY),
        ("com.apple.keylayout.German", (uint)RdpKbdLayoutId.KBD_GERMAN),
        ("com.apple.keylayout.Greek", (uint)RdpKbdLayoutId.KBD_GREEK),
        ("com.apple.keylayout.GreekPolytonic", (uint)RdpKbdLayoutVariantId.KBD_GREEK_POLYTONIC),
        ("com.apple.keylayout.Gujarati", (uint)RdpKbdLayoutId.KBD_GUJARATI),
        ("com.apple.keylayout.Gujarati-QWERTY", (uint)RdpKbdLayoutId.KBD_GUJARATI),
        ("com.apple.keylayout.Gurmukhi", (uint)RdpKbdLayoutId.KBD_PUNJABI),
        ("com.apple.keylayout.Gurmukhi-QWERTY", (uint)RdpKbdLayoutId.KBD_PUNJABI),
        ("com.apple.keylayout.HNCRomaja", (uint)RdpKbdLayoutId.KBD_US),
        ("com.apple.keylayout.Hawaiian", 0x00000475u),
        ("com.apple.keylayout.Hebrew", (uint)RdpKbdLayoutId.KBD_HEBREW),
        ("com.apple.keylayout.Hebrew-PC", (uint)RdpKbdLayoutId.KBD_HEBREW),
        ("com.apple.keylayout.Hebrew-QWERTY", (uint)RdpKbdLayoutId.KBD_HEBREW),
        ("com.apple.keylayout.Hungarian", (uint)RdpKbdLayoutId.KBD_HUNGARIAN),
        ("com.apple.keylayout.Hungarian-QWERTY", (uint)RdpKbdLayoutId.KBD_HUNGARIAN),
        ("com.apple.keylayout.Icelandic", (uint)RdpKbdLayoutId.KBD_ICELANDIC),
        ("com.apple.keylayout.Inuktitut-Nunavut", 0x0000045du),
        ("com.apple.keylayout.Inuktitut-Nutaaq", 0x0000045du),
        ("com.apple.keylayout.Inuktitut-QWERTY", 0x0000045du),
        ("com.apple.keylayout.InuttitutNunavik", 0x0000045du),
        ("com.apple.keylayout.Irish", (uint)RdpKbdLayoutId.KBD_IRISH),
        ("com.apple.keylayout.IrishExtended", (uint)RdpKbdLayoutId.KBD_IRISH),
        ("com.apple.keylayout.Italian", (uint)RdpKbdLayoutId.KBD_ITALIAN),
        ("com.apple.keylayout.Italian-Pro", (uint)RdpKbdLayoutId.KBD_ITALIAN),
        ("com.apple.keylayout.Jawi-QWERTY", (uint)RdpKbdLayoutId.KBD_ARABIC_101),
        ("com.apple.keylayout.Kannada", (uint)RdpKbdLayoutId.KBD_KANNADA),
        ("com.apple.keylayout.Kannada-QWERTY", (uint)RdpKbdLayoutId.KBD_KANNADA),
        ("com.apple.keylayout.Kazakh", (uint)RdpKbdLayoutId.KBD_KAZAKH),
        ("com.apple.keylayout.Khmer", (uint)RdpKbdLayoutVariantId.KBD_KHMER),
        ("com.apple.keylayout.Latvian", (uint)RdpKbdLayoutId.KBD_LATVIAN),
        ("com.apple.keylayout.Lithuanian", (uint)RdpKbdLayoutId.KBD_LITHUANIAN_IBM),
        ("com.apple.keylayout.Macedonian", (uint)RdpKbdLayoutId.KBD_FYRO_MACEDONIAN),
        ("com.apple.keylayout.Malayalam", (uint)RdpKbdLayoutId.KBD_MALAYALAM),
        ("com.apple.keylayout.Malayalam-QWERTY", (uint)RdpKbdLayoutId.KBD_MALAYALAM),
        ("com.apple.keylayout.Maltese", (uint)RdpKbdLayoutId.KBD_MALTESE_47_KEY),
        ("com.apple.keylayout.Maori", (uint)RdpKbdLayoutId.KBD_MAORI),
        ("com.apple.keylayout.Myanmar-QWERTY", 0x00000455u),
        ("com.apple.keylayout.Nepali", (uint)RdpKbdLayoutId.KBD_NEPALI),
        ("com.apple.keylayout.NorthernSami", (uint)RdpKbdLayoutId.KBD_NORWEGIAN_WITH_SAMI),
        ("com.apple.keylayout.Norwegian", (uint)RdpKbdLayoutId.KBD_NORWEGIAN),
        ("com.apple.keylayout.NorwegianExtended", (uint)RdpKbdLayoutId.KBD_NORWEGIAN),
        ("com.apple.keylayout.NorwegianSami-PC", (uint)RdpKbdLayoutId.KBD_NORWEGIAN),
        ("com.apple.keylayout.Oriya", 0x00000448u),
        ("com.apple.keylayout.Persian", (uint)RdpKbdLayoutVariantId.KBD_PERSIAN),
        ("com.apple.keylayout.Persian-ISIRI2901", (uint)RdpKbdLayoutVariantId.KBD_PERSIAN),
        ("com.apple.keylayout.Polish", (uint)RdpKbdLayoutVariantId.KBD_POLISH_214),
        ("com.apple.keylayout.PolishPro", (uint)RdpKbdLayoutId.KBD_POLISH_PROGRAMMERS),
        ("com.apple.keylayout.Portuguese", (uint)RdpKbdLayoutId.KBD_PORTUGUESE),
        ("com.apple.keylayout.Romanian", (uint)RdpKbdLayoutId.KBD_ROMANIAN),
        ("com.apple.keylayout.Romanian-Standard", (uint)RdpKbdLayoutVariantId.KBD_ROMANIAN_STANDARD),
        ("com.apple.keylayout.Russian", (uint)RdpKbdLayoutId.KBD_RUSSIAN),
        ("com.apple.keylayout.Russian-Phonetic", (uint)RdpKbdLayoutVariantId.KBD_RUSSIAN_PHONETIC),
        ("com.apple.keylayout.RussianWin", (uint)RdpKbdLayoutId.KBD_RUSSIAN),
        ("com.apple.keylayout.Sami-PC", (uint)RdpKbdLayoutVariantId.KBD_SAMI_EXTENDED_FINLAND_SWEDEN),
        ("com.apple.keylayout.Serbian", (uint)RdpKbdLayoutId.KBD_SERBIAN_CYRILLIC),
        ("com.apple.keylayout.Serbian-Latin", (uint)RdpKbdLayoutId.KBD_SERBIAN_LATIN),
        ("com.apple.keylayout.Sinhala", 0x0000045bu),
        ("com.apple.keylayout.Sinhala-QWERTY", 0x0000045bu),
        ("com.apple.keylayout.Slovak", (uint)RdpKbdLayoutId.KBD_SLOVAK),
        ("com.apple.keylayout.Slovak-QWERTY", (uint)RdpKbdLayoutVariantId.KBD_SLOVAK_QWERTY),
        ("com.apple.keylayout.Slovenian", (uint)RdpKbdLayoutId.KBD_SLOVENIAN),
        ("com.apple.keylayout.Spanish", (uint)RdpKbdLayoutId.KBD_SPANISH),
        ("com.apple.keylayout.Spanish-ISO", (uint)RdpKbdLayoutId.KBD_SPANISH),
        ("com.apple.keylayout.Swedish", (uint)RdpKbdLayoutId.KBD_SWEDISH),
        ("com.apple.keylayout.Swedish-Pro", (uint)RdpKbdLayoutId.KBD_SWEDISH),
        ("com.apple.keylayout.SwedishSami-PC", (uint)RdpKbdLayoutId.KBD_SWEDISH),
        ("com.apple.keylayout.SwissFrench", (uint)RdpKbdLayoutId.KBD_SWISS_FRENCH),
        ("com.apple.keylayout.SwissGerman", (uint)RdpKbdLayoutId.KBD_SWISS_GERMAN),
        ("com.apple.keylayout.Telugu", (uint)RdpKbdLayoutId.KBD_TELUGU),
        ("com.apple.keylayout.Telugu-QWERTY", (uint)RdpKbdLayoutId.KBD_TELUGU),
        ("com.apple.keylayout.Thai", (uint)RdpKbdLayoutId.KBD_THAI_KEDMANEE),
        ("com.apple.keylayout.Thai-PattaChote", (uint)RdpKbdLayoutVariantId.KBD_THAI_PATTACHOTE),
        ("com.apple.keylayout.Tibetan-QWERTY", 0x00000451u),
        ("com.apple.keylayout.Tibetan-Wylie", 0x00000451u),
        ("com.apple.keylayout.TibetanOtaniUS", 0x00000451u),
        ("com.apple.keylayout.Turkish", (uint)RdpKbdLayoutVariantId.KBD_TURKISH_F),
        ("com.apple.keylayout.Turkish-QWERTY", (uint)RdpKbdLayoutId.KBD_TURKISH_Q),
        ("com.apple.keylayout.Turkish-QWERTY-PC", (uint)RdpKbdLayoutId.KBD_TURKISH_Q),
        ("com.apple.keylayout.US", (uint)RdpKbdLayoutId.KBD_US),
        ("com.apple.keylayout.USExtended", (uint)RdpKbdLayoutId.KBD_US),
        ("com.apple.keylayout.USInternational-PC", (uint)RdpKbdLayoutId.KBD_US),
        ("com.apple.keylayout.Ukrainian", (uint)RdpKbdLayoutId.KBD_UKRAINIAN),
        ("com.apple.keylayout.Ukrainian-PC", (uint)RdpKbdLayoutId.KBD_UKRAINIAN),
        ("com.apple.keylayout.UnicodeHexInput", (uint)RdpKbdLayoutId.KBD_US),
        ("com.apple.keylayout.Urdu", (uint)RdpKbdLayoutId.KBD_URDU),
        ("com.apple.keylayout.Uyghur", 0x00000480u),
        ("com.apple.keylayout.Vietnamese", (uint)RdpKbdLayoutId.KBD_VIETNAMESE),
        ("com.apple.keylayout.Welsh", (uint)RdpKbdLayoutId.KBD_UNITED_KINGDOM_EXTENDED)
    ];

    /// <summary>
    /// Base layout ids, all below 0x00010000. Their low 16 bits are the ids that GetKeyboardCulture
    /// passes to CultureInfo. Not every member appears in KeyboardMappingTable.
    /// </summary>
    private enum RdpKbdLayoutId : uint
    {
        KBD_ARABIC_101 = 0x00000401,
        KBD_BULGARIAN = 0x00000402,
        KBD_CHINESE_TRADITIONAL_US = 0x00000404,
        KBD_CZECH = 0x00000405,
        KBD_DANISH = 0x00000406,
        KBD_GERMAN = 0x00000407,
        KBD_GREEK = 0x00000408,
        KBD_US = 0x00000409,
        KBD_SPANISH = 0x0000040a,
        KBD_FINNISH = 0x0000040b,
        KBD_FRENCH = 0x0000040c,
        KBD_HEBREW = 0x0000040d,
        KBD_HUNGARIAN = 0x0000040e,
        KBD_ICELANDIC = 0x0000040f,
        KBD_ITALIAN = 0x00000410,
        KBD_JAPANESE = 0x00000411,
        KBD_KOREAN = 0x00000412,
        KBD_DUTCH = 0x00000413,
        KBD_NORWEGIAN = 0x00000414,
        KBD_POLISH_PROGRAMMERS = 0x00000415,
        KBD_PORTUGUESE_BRAZILIAN_ABNT = 0x00000416,
        KBD_ROMANIAN = 0x00000418,
        KBD_RUSSIAN = 0x00000419,
        KBD_CROATIAN = 0x0000041a,
        KBD_SLOVAK = 0x0000041b,
        KBD_ALBANIAN = 0x0000041c,
        KBD_SWEDISH = 0x0000041d,
        KBD_THAI_KEDMANEE = 0x0000041e,
        KBD_TURKISH_Q = 0x0000041f,
        KBD_URDU = 0x00000420,
        KBD_UKRAINIAN = 0x00000422,
        KBD_BELARUSIAN = 0x00000423,
        KBD_SLOVENIAN = 0x00000424,
        KBD_ESTONIAN = 0x00000425,
        KBD_LATVIAN = 0x00000426,
        KBD_LITHUANIAN_IBM = 0x00000427,
        KBD_FARSI = 0x00000429,
        KBD_VIETNAMESE = 0x0000042a,
        KBD_ARMENIAN_EASTERN = 0x0000042b,
        KBD_AZERI_LATIN = 0x0000042c,
        KBD_FYRO_MACEDONIAN = 0x0000042f,
        KBD_GEORGIAN = 0x00000437,
        KBD_FAEROESE = 0x00000438,
        KBD_DEVANAGARI_INSCRIPT = 0x00000439,
        KBD_MALTESE_47_KEY = 0x0000043a,
        KBD_NORWEGIAN_WITH_SAMI = 0x0000043b,
        KBD_KAZAKH = 0x0000043f,
        KBD_KYRGYZ_CYRILLIC = 0x00000440,
        KBD_TATAR = 0x00000444,
        KBD_BENGALI = 0x00000445,
        KBD_PUNJABI = 0x00000446,
        KBD_GUJARATI = 0x00000447,
        KBD_TAMIL = 0x00000449,
        KBD_TELUGU = 0x0000044a,
        KBD_KANNADA = 0x0000044b,
        KBD_MALAYALAM = 0x0000044c,
        KBD_MARATHI = 0x0000044e,
        KBD_MONGOLIAN_CYRILLIC = 0x00000450,
        KBD_UNITED_KINGDOM_EXTENDED = 0x00000452,
        KBD_SYRIAC = 0x0000045a,
        KBD_NEPALI = 0x00000461,
        KBD_PASHTO = 0x00000463,
        KBD_DIVEHI_PHONETIC = 0x00000465,
        KBD_LUXEMBOURGISH = 0x0000046e,
        KBD_MAORI = 0x00000481,
        KBD_CHINESE_SIMPLIFIED_US = 0x00000804,
        KBD_SWISS_GERMAN = 0x00000807,
        KBD_UNITED_KINGDOM = 0x00000809,
        KBD_LATIN_AMERICAN = 0x0000080a,
        KBD_BELGIAN_FRENCH = 0x0000080c,
        KBD_BELGIAN_PERIOD = 0x00000813,
        KBD_PORTUGUESE = 0x00000816,
        KBD_SERBIAN_LATIN = 0x0000081a,
        KBD_AZERI_CYRILLIC = 0x0000082c,
        KBD_SWEDISH_WITH_SAMI = 0x0000083b,
        KBD_UZBEK_CYRILLIC = 0x00000843,
        KBD_INUKTITUT_LATIN = 0x0000085d,
        KBD_CANADIAN_FRENCH_LEGACY = 0x00000c0c,
        KBD_SERBIAN_CYRILLIC = 0x00000c1a,
        KBD_CANADIAN_FRENCH = 0x00001009,
        KBD_SWISS_FRENCH = 0x0000100c,
        KBD_BOSNIAN = 0x0000141a,
        KBD_IRISH = 0x00001809,
        KBD_BOSNIAN_CYRILLIC = 0x0000201a,
    }

    /// <summary>
    /// Variant layout ids have a nonzero high 16 bits, and their low 16 bits repeat a language
    /// code. That code often matches a member of RdpKbdLayoutId: KBD_UNITED_STATES_DVORAK
    /// 0x00010409 shares 0x0409 with KBD_US, and KBD_PERSIAN 0x00050429 shares 0x0429 with
    /// KBD_FARSI. The underlying type must be uint because values such as 0xa000040c and 0xb0000407
    /// are larger than int.MaxValue.
    /// </summary>
    private enum RdpKbdLayoutVariantId : uint
    {
        KBD_ARABIC_102 = 0x00010401,
        KBD_BULGARIAN_LATIN = 0x00010402,
        KBD_CZECH_QWERTY = 0x00010405,
        KBD_GERMAN_IBM = 0x00010407,
        KBD_GREEK_220 = 0x00010408,
        KBD_UNITED_STATES_DVORAK = 0x00010409,
        KBD_SPANISH_VARIATION = 0x0001040a,
        KBD_HUNGARIAN_101_KEY = 0x0001040e,
        KBD_ITALIAN_142 = 0x00010410,
        KBD_POLISH_214 = 0x00010415,
        KBD_PORTUGUESE_BRAZILIAN_ABNT2 = 0x00010416,
        KBD_ROMANIAN_STANDARD = 0x00010418,
        KBD_RUSSIAN_TYPEWRITER = 0x00010419,
        KBD_SLOVAK_QWERTY = 0x0001041b,
        KBD_THAI_PATTACHOTE = 0x0001041e,
        KBD_TURKISH_F = 0x0001041f,
        KBD_LATVIAN_QWERTY = 0x00010426,
        KBD_LITHUANIAN = 0x00010427,
        KBD_ARMENIAN_WESTERN = 0x0001042b,
        KBD_GEORGIAN_QUERTY = 0x00010437,
        KBD_HINDI_TRADITIONAL = 0x00010439,
        KBD_MALTESE_48_KEY = 0x0001043a,
        KBD_SAMI_EXTENDED_NORWAY = 0x0001043b,
        KBD_BENGALI_INSCRIPT = 0x00010445,
        KBD_KHMER = 0x00010453,
        KBD_SYRIAC_PHONETIC = 0x0001045a,
        KBD_DIVEHI_TYPEWRITER = 0x00010465,
        KBD_BELGIAN_COMMA = 0x0001080c,
        KBD_FINNISH_WITH_SAMI = 0x0001083b,
        KBD_CANADIAN_MULTILINGUAL_STANDARD = 0x00011009,
        KBD_GAELIC = 0x00011809,
        KBD_ARABIC_102_AZERTY = 0x00020401,
        KBD_CZECH_PROGRAMMERS = 0x00020405,
        KBD_GREEK_319 = 0x00020408,
        KBD_UNITED_STATES_INTERNATIONAL = 0x00020409,
        KBD_HEBREW_STANDARD = 0x0002040d,
        KBD_RUSSIAN_PHONETIC = 0x00020419,
        KBD_THAI_KEDMANEE_NON_SHIFTLOCK = 0x0002041e,
        KBD_BANGLA = 0x00020445,
        KBD_SAMI_EXTENDED_FINLAND_SWEDEN = 0x0002083b,
        KBD_GREEK_220_LATIN = 0x00030408,
        KBD_UNITED_STATES_DVORAK_FOR_LEFT_HAND = 0x00030409,
        KBD_THAI_PATTACHOTE_NON_SHIFTLOCK = 0x0003041e,
        KBD_BULGARIAN_PHONETIC = 0x00040402,
        KBD_GREEK_319_LATIN = 0x00040408,
        KBD_UNITED_STATES_DVORAK_FOR_RIGHT_HAND = 0x00040409,
        KBD_UNITED_STATES_DVORAK_PROGRAMMER = 0x19360409,
        KBD_GREEK_LATIN = 0x00050408,
        KBD_PERSIAN = 0x00050429,
        KBD_US_ENGLISH_TABLE_FOR_IBM_ARABIC_238_L = 0x00050409,
        KBD_GREEK_POLYTONIC = 0x00060408,
        KBD_FRENCH_BEPO = 0xa000040c,
        KBD_GERMAN_NEO = 0xb0000407,
    }
}
