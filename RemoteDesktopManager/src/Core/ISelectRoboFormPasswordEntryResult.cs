/*
 * RoboForm prompt outcome: result text plus cancel and remember flags, all settable.
 */
namespace Core
{
    public interface ISelectRoboFormPasswordEntryResult
    {
        bool Canceled { get; set; }
        string Result { get; set; }
        bool Remember { get; set; }
    }
}
