/*
 * Loads the pdfium native library and keeps it alive by reference count. Initialize installs a
 * DllImport resolver for this assembly once, initializes the library through NativeApi while it is
 * not loaded, and counts the call. Release removes one count and destroys the library when the
 * count reaches zero, so the next Initialize initializes it again. Acquire pairs the two calls as
 * a disposable scope. On the browser only the count changes, and every access to this state is
 * guarded by one lock.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

internal static class PdfiumLoader
{
    /// <summary>
    /// Guards the three fields below; every read and write of them happens under this lock.
    /// </summary>
    private static readonly object Sync = new();
    private static bool s_loaded;
    private static bool s_resolverSet;
    private static int s_refCount;

    public static void Initialize()
    {
        lock (Sync)
        {
            // In the browser only the count is kept: no resolver is installed, and the library is
            // never initialized or destroyed here.
            if (OperatingSystem.IsBrowser())
            {
                s_refCount++;
                return;
            }

            // The resolver stays installed across Release, because the runtime accepts only one
            // resolver per assembly and throws on a second call.
            if (!s_resolverSet)
            {
                NativeLibrary.SetDllImportResolver(typeof(PdfiumLoader).Assembly, Resolve);
                s_resolverSet = true;
            }

            if (!s_loaded)
            {
                NativeApi.Initialize();
                s_loaded = true;
            }

            s_refCount++;
        }
    }

    public static void Release()
    {
        lock (Sync)
        {
            // Extra Release calls are ignored, so the count never goes below zero.
            if (s_refCount <= 0)
            {
                return;
            }

            s_refCount--;
            if (s_refCount == 0 && s_loaded && !OperatingSystem.IsBrowser())
            {
                NativeApi.FPDF_DestroyLibrary();
                s_loaded = false;
            }
        }
    }

    public static Task GetCompletedTask()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Stays false in the browser even while the count is positive.
    /// </summary>
    public static bool IsInitialized
    {
        get
        {
            lock (Sync)
            {
                return s_loaded;
            }
        }
    }

    internal static int RefCount
    {
        get
        {
            lock (Sync)
            {
                return s_refCount;
            }
        }
    }

    public static IDisposable Acquire()
    {
        Initialize();
        return new LibraryScope();
    }

    private sealed class LibraryScope : IDisposable
    {
        private int _disposed;

        public void Dispose()
        {
            // Only the first Dispose releases a count; repeated or concurrent calls do nothing.
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                Release();
            }
        }
    }

    private static IntPtr Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
    {
        // Returning zero for other names leaves them to the runtime's default loading.
        if (!string.Equals(libraryName, "pdfium", StringComparison.OrdinalIgnoreCase))
        {
            return IntPtr.Zero;
        }

        if (OperatingSystem.IsIOS() && NativeLibrary.TryLoad("__Internal", out var iosInternal))
        {
            return iosInternal;
        }

        // Default probing comes first. Next is the per-runtime folder under the app base
        // directory, for example BaseDirectory/runtimes/osx-arm64/native/libpdfium.dylib on macOS
        // arm64. Last is the bare Android file name, and zero is returned when all of these fail.
        if (NativeLibrary.TryLoad(libraryName, assembly, searchPath, out var handle))
        {
            return handle;
        }

        var rid = GetRuntimeIdentifier();
        var platformNativePath = Path.Combine(
            AppContext.BaseDirectory,
            "runtimes",
            rid,
            "native",
            GetPlatformLibraryFileName());

        if (File.Exists(platformNativePath) && NativeLibrary.TryLoad(platformNativePath, out handle))
        {
            return handle;
        }

        if (OperatingSystem.IsAndroid() && NativeLibrary.TryLoad("libpdfium.so", out handle))
        {
            return handle;
        }

        return IntPtr.Zero;
    }

    private static string GetRuntimeIdentifier()
    {
        var os = OperatingSystem.IsWindows() ? "win"
            : OperatingSystem.IsMacOS() ? "osx"
            : OperatingSystem.IsLinux() ? "linux"
            : OperatingSystem.IsIOS() ? "ios"
            : OperatingSystem.IsAndroid() ? "android"
            : OperatingSystem.IsBrowser() ? "browser"
            : "unknown";

        // Unlisted architectures fall back to x64.
        var arch = RuntimeInformation.ProcessArchitecture switch
        {
            Architecture.X64 => "x64",
            Architecture.X86 => "x86",
            Architecture.Arm64 => "arm64",
            Architecture.Arm => "arm",
            Architecture.Wasm => "wasm",
            _ => "x64"
        };

        return $"{os}-{arch}";
    }

    private static string GetPlatformLibraryFileName()
    {
        if (OperatingSystem.IsWindows()) return "pdfium.dll";
        if (OperatingSystem.IsMacOS()) return "libpdfium.dylib";
        if (OperatingSystem.IsIOS()) return "libpdfium.a";
        if (OperatingSystem.IsAndroid()) return "libpdfium.so";
        if (OperatingSystem.IsBrowser()) return "pdfium.wasm";
        // Any other system, including Linux, uses the shared-object name.
        return "libpdfium.so";
    }
}
