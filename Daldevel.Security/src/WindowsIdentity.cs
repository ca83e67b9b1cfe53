/*
 * Wraps the process's Windows identity, exposing only its authentication flag and name, and caches
 * the first wrapper in a static field that every later GetCurrent call returns.
 */
namespace Daldevel.Security;

public class WindowsIdentity
{
    private static WindowsIdentity currentIdentity;
    private readonly System.Security.Principal.WindowsIdentity realWindowsIdentity;

    private WindowsIdentity(System.Security.Principal.WindowsIdentity windowsIdentity)
    {
        realWindowsIdentity = windowsIdentity;
    }

    public bool IsAuthenticated
    {
        get
        {
            return realWindowsIdentity.IsAuthenticated;
        }
    }

    public string Name
    {
        get
        {
            return realWindowsIdentity.Name;
        }
    }

    public static WindowsIdentity GetCurrent()
    {
        System.Security.Principal.WindowsIdentity windowsIdentity = System.Security.Principal.WindowsIdentity.GetCurrent();
        if (windowsIdentity is null)
        {
            return null;
        }

        // The first non-null identity obtained is kept for good and owned by the cached wrapper.
        if (currentIdentity is null)
        {
            currentIdentity = new WindowsIdentity(windowsIdentity);
        }
        else
        {
            // Identities from later calls are disposed, because the cached wrapper is returned
            // instead.
            windowsIdentity.Dispose();
        }

        return currentIdentity;
    }
}
