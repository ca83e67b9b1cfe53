/*
 * Key combination targets; NowSettings.KeyCombinations casts a native value into this type.
 */
namespace Daldevel.Wayk.Net
{
    public enum KeyCombination : uint
    {
        Local = 0,

        Remote,

        FullScreen
    }
}
