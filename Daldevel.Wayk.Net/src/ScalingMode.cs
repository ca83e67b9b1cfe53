/*
 * Display scaling choices, which NowSettings stores as uint through casts.
 */
namespace Daldevel.Wayk.Net
{
    public enum ScalingMode : uint
    {
        Auto = 0,

        Scaled,

        Full
    }
}
