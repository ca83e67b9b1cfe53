/*
 * Passcode prompt outcome: the entered text, a cancel flag and a remember flag.
 */
namespace Core
{
    public interface IPasscodeResult
    {
        bool Canceled { get; set; }
        string Result { get; set; }
        bool Remember { get; set; }
    }
}
