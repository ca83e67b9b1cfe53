// Stand-in for PasswordManagerAccess.Duo (not served by NuGet): the Duo second-factor choices that the
// clients ask the user for.
namespace PasswordManagerAccess.Duo
{
    public enum DuoFactor
    {
        Push,
        Phone,
        Passcode,
        Sms,
    }

    public class DuoDevice
    {
        public DuoDevice(string id, string name, DuoFactor[] factors)
        {
            Id = id;
            Name = name;
            Factors = factors;
        }

        public string Id { get; }

        public string Name { get; }

        public DuoFactor[] Factors { get; }
    }

    /// <summary>The device and factor the user chose, and whether to remember it.</summary>
    public class DuoChoice
    {
        public DuoChoice(DuoDevice device, DuoFactor factor, bool rememberMe)
        {
            Device = device;
            Factor = factor;
            RememberMe = rememberMe;
        }

        public DuoDevice Device { get; }

        public DuoFactor Factor { get; }

        public bool RememberMe { get; }
    }

    /// <summary>Asks the user for the Duo factor (the client calls it; this stand-in fails before it
    /// would).</summary>
    public interface IDuoUi
    {
    }
}
