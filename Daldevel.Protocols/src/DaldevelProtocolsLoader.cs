/*
 * Holds a settable IsLoaded flag; both load methods have empty bodies.
 */
namespace Daldevel.Protocols;

public class DaldevelProtocolsLoader
{
    public static bool IsLoaded { get; set; }

    public static void Absolute(string path)
    {
    }

    public static void LoadLibrary()
    {
    }
}
